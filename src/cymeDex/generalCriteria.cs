/*
 * Reads one project's data from an Excel takeoff sheet and applies it to the open Revit model:
 * ceiling level elevations, per-room ceilings, fridge size, light fixtures, floor-finish codes,
 * upper wall cabinet types and tub or shower settings. Execute asks which sections to run, starts
 * one transaction, and copies every needed cell into local strings, lists and dictionaries before
 * the workbook is closed. The enabled sections then run in order from those locals. Ceilings made
 * by the general section are stored by normalized room name so the lighting section can host
 * fixtures on them. Any failed check rolls everything back, and only the final step commits.
 */
#region NAMESPACES

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;
using Parameter = Autodesk.Revit.DB.Parameter;

#endregion NAMESPACES

namespace cymeDex
{
    /// <summary>
    /// Manual transaction mode means Execute opens, rolls back and commits its own Transaction.
    /// Each early return inside the using block calls RollBack first, so a failed run leaves the
    /// model as it was before the command started.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    internal class generalCriteria : IExternalCommand
    {
        /// <summary>
        /// Returns Cancelled when either dialog is dismissed, Failed after rolling back on any
        /// failed check, and Succeeded after the single Commit at the end. The steps run in a fixed
        /// order: section dialog, transaction start, level name checks, workbook read, general
        /// ceilings and fridge, lighting and flooring, kitchen cabinets, tub and shower finishes,
        /// then the summary dialog.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            #region main variables 

            UIDocument activeUiDocument = commandData.Application.ActiveUIDocument;
            Document activeDocument = activeUiDocument.Document;
            StringBuilder warningMessageBuilder = new StringBuilder();
            // One helper instance serves every cell read and every placement below. The cell
            // readers take a row, a column and the worksheet, so all reads happen inside the Excel
            // block, before the workbook is closed.
            utilities.quariTorUtilitiesG quariTorUtilities = new utilities.quariTorUtilitiesG();


            #endregion main variables
            
            #region form call

            // The section dialog is modal and runs before any transaction exists, so cancelling it
            // needs no rollback.
            generalCUI form = new generalCUI();
            form.ShowDialog();
            // Only an explicit false result cancels. The command then returns before touching the
            // model or opening Excel.
            if (form.DialogResult==false)
            {
                return Result.Cancelled;
            }
            // Each flag enables one later section: general ceilings and fridge size, floor-finish
            // codes, light fixtures, kitchen upper cabinets, and tub or shower finishes. The
            // workbook is read in full whatever the flags are.
            bool receiveGeneral=false; bool receiveFlooring=false; bool receiveLPack=false; bool receiveKitchen=false;
            bool receiveWallF=false;
            // Comparing with true means only a checked box turns a section on.
            if (form.gnrlMeasure.IsChecked == true)
            {
                receiveGeneral=true;
            }
            if (form.Flooring.IsChecked == true)
            {
                receiveFlooring = true;
            }
            if (form.LightPack.IsChecked == true)
            {
                receiveLPack = true;
            }
            if (form.Kitchen.IsChecked == true)
            {
                receiveKitchen = true;
            }
            if (form.WallFinish.IsChecked == true)
            {
                receiveWallF = true;
            }


            #endregion form call

            

            // A single transaction covers the file picker, the Excel read and all model edits. A
            // rollback in a late section therefore also undoes level moves, new ceilings,
            // duplicated types and placed fixtures from earlier sections.
            using (Transaction t = new Transaction(activeDocument,"general criteria"))
            {

                // The transaction starts before the file picker, so even a cancelled pick must
                // roll back before returning.
                t.Start();

                #region  date from excel file raw

                // The project number is the key searched for in row 3 of the sheet. Without a
                // whole-cell match the command fails before any model change.
                ProjectInfo activeProjInfo = activeDocument.ProjectInformation;
                string projNo = activeProjInfo.Number;
                // These three stay empty until the project column is found. levelType selects
                // which flooring rows are read, and upperExist and topExist only feed the warning
                // built after the read.
                string levelType = string.Empty;
                string upperExist = string.Empty;
                string topExist = string.Empty;
                // Floor levels are those whose name contains "Level" but not "Ceiling", so a name
                // like "Ceiling Level 1" lands only in the ceiling list. Both lists keep collector
                // order, and later code pairs them by index, so the i-th floor level is treated as
                // the one under the i-th ceiling level.
                List<Level> levels = new FilteredElementCollector(activeDocument).OfClass(typeof(Level)).OfCategory(BuiltInCategory.OST_Levels).Cast<Level>().Where(x => x.Name.Contains("Level") && !x.Name.Contains("Ceiling")).ToList();
                // A ceiling level needs "Ceiling Level" in its name. The first run of digits in
                // that name is later compared with room level names to decide which rooms get a
                // ceiling on it.
                List<Level> ceilingsLevels = new FilteredElementCollector(activeDocument).OfClass(typeof(Level)).OfCategory(BuiltInCategory.OST_Levels).Cast<Level>().Where(x => x.Name.Contains("Ceiling Level") ).ToList();

                // Both name checks run before the file picker, so a model with unexpected level
                // names fails without opening Excel.
                if (!levels.Any())
                {
                    TaskDialog.Show("TBR-01", "Verify level names follow the same convention \"Level 1\" ");
                    t.RollBack();
                    return Result.Failed;
                }
                if (!ceilingsLevels.Any())
                {
                    TaskDialog.Show("TBR-01", "Verify ceiling level names follow the same convention \"Ceiling Level 1\" ");
                    t.RollBack();
                    return Result.Failed;
                }


                #region lighting info 
                // Keyed by spreadsheet room name. Each value is a list of pairs: Item1 is a count
                // text later compared with "1" to "4", and Item2 is a fixture name compared with
                // lightBath and lightCeiling. The lighting section handles lists of length 1, 2 or
                // 3.
                Dictionary<string, List<Tuple<string, string>>> lightToRoomDict = new Dictionary<string, List<Tuple<string, string>>>();

                #endregion lighting info 


                #region flooring info 
                // isfloorFinished holds the flooring block's flag cell. "y" fills
                // generalFloorFinish, while empty or "n" fills flooringPerRoomDict, so at most one
                // of the two carries data after the read.
                string isfloorFinished = string.Empty;
                string generalFloorFinish = string.Empty;
                // Maps a room name to a finish key. The value must be one of the keys of
                // floorTypeDict ("LVT", "Carp", "Tile", "Hrwd", "Conc"), or the flooring step
                // throws KeyNotFoundException when it looks the value up.
                Dictionary<string, string> flooringPerRoomDict= new Dictionary<string, string>();

                #endregion flooring info 

                #region general info 
                // Fridge and ceiling sizes are kept as the raw cell text in inches. Each is tested
                // with ^\d+$ before double.Parse and divided by 12, because the model's internal
                // length unit is the foot.
                string fridgeHeight = string.Empty;
                string fridgeWidth = string.Empty;

                // The general height is the base for the level spacing and for every room drop.
                // The kitchen and bath heights are used only as differences from it.
                string generalCeilHeight = string.Empty;
                string kitchenCeilHeight = string.Empty;
                string bathHalfCeilHeight = string.Empty;
                string bathCeilHeight = string.Empty;
                string bath2CeilHeight = string.Empty;
                string bath3CeilHeight = string.Empty;

                #endregion general info 

                #region wall finisg Info 
                // Holds room names found next to a "Y" flag in rows 45 to 49. They choose the
                // vaulted ceiling type in the general section and are listed in the closing
                // notice.
                List<string> vaultedRooms = new List<string>();
                // Wanted upper cabinet heights in inches for the cabinets near the fridge, the
                // microwave or range hood, and the sink. Each is validated only when the kitchen
                // section runs.
                string fridgeUpperCab = string.Empty;
                string microwaveUpperCab = string.Empty;
                string sinkUpperCab = string.Empty;

                // When the project column is found, each of the ten lists below receives exactly
                // three entries, index 0 to 2, read from three ten-row groups. The wall-finish
                // section indexes them by bath number.
                List<string> bathTubWallFinishes = new List<string>();
                List<string> bathTubFinishDepths = new List<string>();
                List<string> bathTubFinishHeights = new List<string>();
                List<string> bathTubFinishWidths = new List<string>();
                List<string> showerWallFinishes = new List<string>();
                List<string> showerFinishTypes = new List<string>();
                List<string> showerFinishHeights = new List<string>();
                List<string> showerFinishWidths = new List<string>();
                List<string> showerFinishDepths = new List<string>();
                List<string> showerDoors = new List<string>();

                #endregion wall finisg Info 

                // The picker accepts .xlsx, .xls and .xlsm and allows one file, whose full path
                // goes straight to Workbooks.Open.
                OpenFileDialog indexSheet = new OpenFileDialog();
                indexSheet.Filter = "File XLSX|*.xlsx;*.xls;*.xlsm";
                indexSheet.Title = "QuariTor - INDEX SHEET";
                indexSheet.Multiselect = false;
                // Cancelling the picker returns Cancelled rather than Failed, after rolling back
                // the transaction started above.
                if (indexSheet.ShowDialog() == DialogResult.Cancel)
                {
                    t.RollBack();
                    return Result.Cancelled;
                }

                string file = indexSheet.FileName;

                // Starts a separate Excel instance through COM interop. Every path below quits it
                // and releases the wrappers with Marshal.ReleaseComObject, which drops this
                // command's COM references to the Excel process.
                Microsoft.Office.Interop.Excel.Application excelApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
                if (excelApp != null)
                {
                    // The workbook is never saved: both paths below close it with SaveChanges
                    // false, so the command only reads the sheet.
                    Workbook excelWorkbook = excelApp.Workbooks.Open(file);
                    excelApp.Visible = false;
                    // Only the sheet named "TAKEOFF AUX. MANUAL" is read. Every row and column
                    // number below refers to it.
                    Worksheet excelWorksheet = (Worksheet) excelWorkbook.Sheets["TAKEOFF AUX. MANUAL"];
                    // Row 3, columns 8 to 107, is searched for the project number, one hundred
                    // cells in all.
                    Microsoft.Office.Interop.Excel.Range projectNoFilter = excelWorksheet.Range[excelWorksheet.Cells[3, 8], excelWorksheet.Cells[3, 107]];
                    // Find looks in cell values rather than formulas, needs a whole-cell match
                    // (xlWhole) and ignores case (MatchCase false). A cell holding the number plus
                    // other text is not a match, and no match gives null.
                    Microsoft.Office.Interop.Excel.Range projectNoFind = projectNoFilter.Find(projNo,Type.Missing,XlFindLookIn.xlValues,XlLookAt.xlWhole,XlSearchOrder.xlByRows,XlSearchDirection.xlNext,false,Type.Missing,Type.Missing);
                    
                    // Only a found project number lets the read go on. The else branch below ends
                    // the command.
                    if (excelWorksheet != null && projectNoFind != null)
                    {
                        // The match's address is written in R1C1 form relative to cell (3, 8). A
                        // match in column 8 itself gives "RC", which has no digits, so both
                        // columns stay 8. A match three columns further right gives "RC[3]".
                        string projColumn = projectNoFind.get_AddressLocal(false, false, XlReferenceStyle.xlR1C1,Type.Missing, excelWorksheet.Cells[3,8]);
                        // Takes the first run of digits in the relative address. That run is the
                        // column offset, because the match lies in the same row as the reference
                        // cell.
                        string result = Regex.Match(projColumn, @"\d+").Value;
                        int globalColumn = 8;
                        int localColumn = 8;
                        if (result != String.Empty)
                        {
                            // With offset 3, globalColumn = 8 + 4 × 3 = 20 and localColumn = 8 + 3
                            // = 11. localColumn is the found column itself, while globalColumn
                            // moves four columns per project for the rows read with it.
                            globalColumn = 8 + 4 * int.Parse(result);
                            localColumn = 8 + int.Parse(result);
                        }

                        // This is the column just right of the project's global column. It is read
                        // only for the vaulted room names that sit beside a "Y" flag.
                        int globalColumn2 =globalColumn +1;
                        

                        #region  data from excel file 

                        // Rows 10 to 12 are read from the project's own column in the search area.
                        // All other reads below use globalColumn, globalColumn2 or, for the
                        // general floor finish, column 3.
                        levelType =quariTorUtilities.getStringAtCell(12,localColumn,excelWorksheet);
                        upperExist =quariTorUtilities.getStringAtCell(10,localColumn,excelWorksheet);
                        topExist =quariTorUtilities.getStringAtCell(11,localColumn,excelWorksheet);

                        #region  lighting info         

                        // Every listed row writes into the same dictionary, which the lighting
                        // section later looks up by room name. The rows are not contiguous: 151 to
                        // 156, 163 to 164 and 171 to 172 are not read, so a new row must be added
                        // here as its own call.
                        quariTorUtilities.getLightingAtCell(149,globalColumn,excelWorksheet,lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(150, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(157, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(158, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(159, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(160, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(161, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(162, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(165, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(166, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(167, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(168, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(169, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(170, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(173, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(174, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(175, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(176, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(177, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(178, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(179, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(180, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(181, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(182, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(183, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(184, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(185, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(186, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(187, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(188, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(189, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(190, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(191, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(192, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(193, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(194, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(195, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(196, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(197, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(198, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(199, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(200, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(201, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(202, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(203, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(204, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(205, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(206, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(207, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(208, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(209, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(210, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(211, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(212, globalColumn, excelWorksheet, lightToRoomDict);
                        quariTorUtilities.getLightingAtCell(213, globalColumn, excelWorksheet, lightToRoomDict);
                        #endregion lighting info 


                        #region flooring info 
                        // levelType chooses one flooring block: rows 53 to 97 for "Ground", rows
                        // 101 to 145 for "Upper" or "Top". The comparison is case-sensitive. Any
                        // other value reads no flooring at all, which later sends every room to
                        // the "no floor type" prompt when flooring is enabled.
                        if (levelType == "Ground")
                        {
                            isfloorFinished = quariTorUtilities.getStringAtCell(53, globalColumn, excelWorksheet);
                            // The flag is lower-cased before comparison, so "N" and "n" both
                            // select per-room flooring, as does an empty cell. Text other than y
                            // or n leaves both flooring results empty.
                            if (isfloorFinished == string.Empty || isfloorFinished.ToLower() =="n")
                            {
                                // Per-room rows start at 54 and skip 55 to 57 and 61. Each row is
                                // 48 rows above its counterpart in the Upper/Top block, e.g. 54
                                // pairs with 102.
                                quariTorUtilities.getFlooringAtCell(54, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(58, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(59, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(60, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(62, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(63, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(64, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(65, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(66, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(67, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(68, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(69, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(70, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(71, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(72, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(73, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(74, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(75, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(76, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(77, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(78, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(79, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(80, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(81, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(82, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(83, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(84, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(85, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(86, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(87, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(88, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(89, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(90, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(91, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(92, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(93, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(94, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(95, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(96, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(97, globalColumn, excelWorksheet, flooringPerRoomDict);
                                
                            }

                            else if (isfloorFinished.ToLower() == "y")
                            {
                                // With the flag "y" the single finish comes from column 3 of the
                                // flag row, which does not depend on the project column found
                                // above.
                                generalFloorFinish = quariTorUtilities.getStringAtCell(53, 3, excelWorksheet);

                            }
                            
                        }


                        else if (levelType =="Upper" || levelType =="Top" )
                        {
                            // Same flag rule as the Ground block, read from row 101 of the
                            // project's global column.
                            isfloorFinished = quariTorUtilities.getStringAtCell(101, globalColumn, excelWorksheet);
                            if (isfloorFinished == string.Empty || isfloorFinished.ToLower() =="n")
                            {
                                // Mirrors the Ground rows shifted down by 48: rows 102 to 145,
                                // skipping 103 to 105 and 109.
                                quariTorUtilities.getFlooringAtCell(102, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(106, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(107, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(108, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(110, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(111, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(112, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(113, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(114, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(115, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(116, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(117, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(118, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(119, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(120, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(121, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(122, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(123, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(124, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(125, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(126, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(127, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(128, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(129, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(130, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(131, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(132, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(133, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(134, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(135, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(136, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(137, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(138, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(139, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(140, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(141, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(142, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(143, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(144, globalColumn, excelWorksheet, flooringPerRoomDict);
                                quariTorUtilities.getFlooringAtCell(145, globalColumn, excelWorksheet, flooringPerRoomDict);
                            }

                            else if (isfloorFinished.ToLower() == "y")
                            {
                                // As in the Ground case, the general finish is read from column 3
                                // of the flag row.
                                generalFloorFinish = quariTorUtilities.getStringAtCell(101, 3, excelWorksheet);

                            }
                            
                        }

                        #endregion flooring info 
                        

                        #region building stone and walls finish 
                        // Rows 33 to 37 and 41 to 43 hold the fridge size and ceiling heights in
                        // inches. They are read for every level type and checked only by the
                        // sections that use them.
                        fridgeHeight = quariTorUtilities.getStringAtCell(33, globalColumn, excelWorksheet);
                        fridgeWidth = quariTorUtilities.getStringAtCell(34, globalColumn, excelWorksheet);
                        generalCeilHeight = quariTorUtilities.getStringAtCell(35, globalColumn, excelWorksheet);
                        kitchenCeilHeight = quariTorUtilities.getStringAtCell(36, globalColumn, excelWorksheet);
                        bathHalfCeilHeight = quariTorUtilities.getStringAtCell(37, globalColumn, excelWorksheet);
                        // Rows 38 to 40 are not read. Rows 41 to 43 feed the rooms named "BATH" or
                        // "BATH 1", "BATH 2" and "BATH 3" in the ceiling pass.
                        bathCeilHeight = quariTorUtilities.getStringAtCell(41, globalColumn, excelWorksheet);
                        bath2CeilHeight = quariTorUtilities.getStringAtCell(42, globalColumn, excelWorksheet);
                        bath3CeilHeight = quariTorUtilities.getStringAtCell(43, globalColumn, excelWorksheet);

                       


                        // A room counts as vaulted only when its flag is exactly "Y" and the next
                        // column holds a name. The flag test is upper case only, unlike the
                        // flooring flags, and rows 45 to 49 allow at most five such rooms.
                        if (quariTorUtilities.getStringAtCell(45, globalColumn, excelWorksheet) == "Y")
                        {
                            if (quariTorUtilities.getStringAtCell(45, globalColumn2, excelWorksheet) != string.Empty)
                            {
                                // Names are added in row order with no duplicate check. They are
                                // compared later with normalized room names such as "LIVING 1", so
                                // a plain "LIVING" in the sheet would match no room.
                                vaultedRooms.Add(quariTorUtilities.getStringAtCell(45, globalColumn2,excelWorksheet));
                            }
                        }
                        if (quariTorUtilities.getStringAtCell(46, globalColumn, excelWorksheet) == "Y")
                        {
                            if (quariTorUtilities.getStringAtCell(46, globalColumn2, excelWorksheet) != string.Empty)
                            {
                                vaultedRooms.Add(quariTorUtilities.getStringAtCell(46,globalColumn2, excelWorksheet));
                            }
                        }
                        if (quariTorUtilities.getStringAtCell(47, globalColumn, excelWorksheet) == "Y")
                        {
                            if (quariTorUtilities.getStringAtCell(47, globalColumn2, excelWorksheet) != string.Empty)
                            {
                                vaultedRooms.Add(quariTorUtilities.getStringAtCell(47,globalColumn2, excelWorksheet));
                            }
                        }
                        if (quariTorUtilities.getStringAtCell(48, globalColumn, excelWorksheet) == "Y")
                        {
                            if (quariTorUtilities.getStringAtCell(48, globalColumn2, excelWorksheet) != string.Empty)
                            {
                                vaultedRooms.Add(quariTorUtilities.getStringAtCell(48,globalColumn2, excelWorksheet));
                            }
                        }
                        if (quariTorUtilities.getStringAtCell(49, globalColumn, excelWorksheet) == "Y")
                        {
                            if (quariTorUtilities.getStringAtCell(49, globalColumn2, excelWorksheet) != string.Empty)
                            {
                                vaultedRooms.Add(quariTorUtilities.getStringAtCell(49,globalColumn2, excelWorksheet));
                            }
                        }

                        // These are read as text now. The kitchen section tests each for whole
                        // digits before using it, and an empty cell skips that appliance.
                        fridgeUpperCab =quariTorUtilities.getStringAtCell(243,globalColumn, excelWorksheet);
                        microwaveUpperCab = quariTorUtilities.getStringAtCell(244,globalColumn,excelWorksheet);
                        sinkUpperCab = quariTorUtilities.getStringAtCell(245,globalColumn,excelWorksheet);


                        // The tub and shower rows form three ten-row groups starting at 320, 330
                        // and 340, one per bath. Within a group the offset picks the field: 0 tub
                        // finish, 1 tub height, 2 tub width, 3 tub depth text, 4 shower finish, 5
                        // shower type, 6 height, 7 width, 8 depth, 9 door. For example, BATH 2's
                        // tub width is row 332.
                        bathTubWallFinishes.AddRange(new List<string>{quariTorUtilities.getStringAtCell(320,globalColumn,excelWorksheet),quariTorUtilities.getStringAtCell(330,globalColumn,excelWorksheet),
                            quariTorUtilities.getStringAtCell(340,globalColumn,excelWorksheet)});
                        bathTubFinishDepths.AddRange(new List<string>{quariTorUtilities.getStringAtCell(323,globalColumn,excelWorksheet),quariTorUtilities.getStringAtCell(333,globalColumn,excelWorksheet),
                            quariTorUtilities.getStringAtCell(343,globalColumn,excelWorksheet)});
                        bathTubFinishHeights.AddRange(new List<string>{quariTorUtilities.getStringAtCell(321,globalColumn,excelWorksheet),quariTorUtilities.getStringAtCell(331,globalColumn,excelWorksheet),
                            quariTorUtilities.getStringAtCell(341,globalColumn,excelWorksheet)});
                        bathTubFinishWidths.AddRange(new List<string>{quariTorUtilities.getStringAtCell(322,globalColumn,excelWorksheet),quariTorUtilities.getStringAtCell(332,globalColumn,excelWorksheet),
                            quariTorUtilities.getStringAtCell(342,globalColumn,excelWorksheet)});
                        showerWallFinishes.AddRange(new List<string>{quariTorUtilities.getStringAtCell(324,globalColumn,excelWorksheet),quariTorUtilities.getStringAtCell(334,globalColumn,excelWorksheet),
                            quariTorUtilities.getStringAtCell(344,globalColumn,excelWorksheet)});
                        showerFinishTypes.AddRange(new List<string>{quariTorUtilities.getStringAtCell(325,globalColumn,excelWorksheet),quariTorUtilities.getStringAtCell(335,globalColumn,excelWorksheet),
                            quariTorUtilities.getStringAtCell(345,globalColumn,excelWorksheet)});
                        showerFinishHeights.AddRange(new List<string>{quariTorUtilities.getStringAtCell(326,globalColumn,excelWorksheet),quariTorUtilities.getStringAtCell(336,globalColumn,excelWorksheet),
                            quariTorUtilities.getStringAtCell(346,globalColumn,excelWorksheet)});
                        showerFinishWidths.AddRange(new List<string>{quariTorUtilities.getStringAtCell(327,globalColumn,excelWorksheet),quariTorUtilities.getStringAtCell(337,globalColumn,excelWorksheet),
                            quariTorUtilities.getStringAtCell(347,globalColumn,excelWorksheet)});
                        showerFinishDepths.AddRange(new List<string>{quariTorUtilities.getStringAtCell(328,globalColumn,excelWorksheet),quariTorUtilities.getStringAtCell(338,globalColumn,excelWorksheet),
                            quariTorUtilities.getStringAtCell(348,globalColumn,excelWorksheet)});
                        showerDoors.AddRange(new List<string>{quariTorUtilities.getStringAtCell(329,globalColumn,excelWorksheet),quariTorUtilities.getStringAtCell(339,globalColumn,excelWorksheet),
                            quariTorUtilities.getStringAtCell(349,globalColumn,excelWorksheet)});
                        #endregion building stone and walls finish

                        #endregion data from excel file 

                        // Release order: the worksheet wrapper goes first, then the workbook is
                        // closed unsaved and released, then Excel quits before its own wrapper is
                        // released. All spreadsheet data is already in locals, so nothing below
                        // needs the workbook.
                        Marshal.ReleaseComObject(excelWorksheet);
                        excelWorkbook.Close(false, null, null);
                        Marshal.ReleaseComObject(excelWorkbook);
                        excelApp.Quit();
                        Marshal.ReleaseComObject(excelApp);
                    }
                    else
                    {
                        // A project number missing from row 3 is a hard failure. Excel is closed
                        // and quit, the transaction is rolled back, and Failed is returned before
                        // any model change.
                        TaskDialog.Show("TBE-01","Project number not found in excel sheet");
                        excelWorkbook.Close(false, null, null);
                        Marshal.ReleaseComObject(excelWorkbook);
                        excelApp.Quit();
                        Marshal.ReleaseComObject(excelApp);
                        t.RollBack();
                        return Result.Failed;
                    }

                }else
                {
                    excelApp.Quit();
                    Marshal.ReleaseComObject(excelApp);
                }


                #endregion data from excel file raw

               
                #region GENERAL CRITERIA SUBSCRIPTION

                // Collects non-fatal notes that are shown in the closing dialog. It never stops
                // the command.
                StringBuilder warningMessage = new StringBuilder();

                // Warns when one cell is "0" and the other is filled in, including both being "0",
                // e.g. upperExist "2" with topExist "0". Both empty, or neither "0", adds nothing.
                if (topExist != String.Empty || upperExist != String.Empty)
                {
                    if ((upperExist !=String.Empty && topExist == "0") || (topExist !=String.Empty && upperExist=="0"))
                    {
                        warningMessage.AppendLine("There are upper units of this floorplan present in the property.Please, check if the data imported matches the unit modeled");
                    }
                }
               
                // Keeps placed rooms only: the element's category name must be "Rooms" and its
                // location non-null. The same list drives the ceiling pass, the lighting and
                // flooring pass, and the wall-finish pass.
                List<SpatialElement> spaces = new FilteredElementCollector(activeDocument).OfClass(typeof(SpatialElement)).WhereElementIsNotElementType().Cast<SpatialElement>().Where(x => x.Category.Name == "Rooms" && x.Location != null).ToList();
                // Filled by the general section and keyed by normalized room name. A later room
                // with the same normalized name, such as "CL 3" after "CL 2", replaces the earlier
                // entry. The lighting section reads it to host ceiling fixtures and finds nothing
                // when the general section did not run.
                Dictionary<string, Ceiling> ceilingsPerRoomDict = new Dictionary<string, Ceiling>();
                // Boundaries are taken at the finish face, so each room solid, its top face and
                // its centroid follow the finish surfaces.
                SpatialElementBoundaryOptions spatialElemOptions = new SpatialElementBoundaryOptions();
                spatialElemOptions.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish;
                // The fridge is the first casework instance whose type name is "Refrigerator 2" or
                // whose family is "FRIDGE". Both the general and the kitchen sections fail when
                // none is found.
                FamilyInstance refrigerator = new FilteredElementCollector(activeDocument).OfCategory(BuiltInCategory.OST_Casework).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(x => x.Name == "Refrigerator 2" || x.Symbol.FamilyName == "FRIDGE").FirstOrDefault();

                #region general measures for ceilings 
                // Order inside this section: validate every ceiling height, move the levels, check
                // the ceiling types, create one ceiling per room, then size the fridge. A failure
                // at any step returns before the next one and rolls back the earlier ones.
                if (receiveGeneral)
                {
                   
                    #region choose cases for ceiling heights 

                    // The general height is required. It must be present and whole digits, because
                    // the level spacing and every room drop are computed from it.
                    if (generalCeilHeight != String.Empty)
                    {
                        // ^\d+$ accepts whole inches only, so text such as "96.5" or "8'" fails.
                        // This also guarantees that double.Parse below succeeds.
                        if (System.Text.RegularExpressions.Regex.IsMatch(generalCeilHeight, @"^\d+$"))
                        {
                            //entrada es entero
                        }
                        else
                        {
                            TaskDialog.Show("TBR-02.1", "¡generalCeilHeight must to be a number!");
                            t.RollBack();
                            return Result.Failed;
                        }
                    }
                    else
                    {
                        // The message names row 35, the row generalCeilHeight is read from. Moving
                        // that read means updating this text too.
                        TaskDialog.Show("TBR-02.2", "generalCeilHeight missing value in excel at row 35!");
                        t.RollBack();
                        return Result.Failed;
                    }
                    
                    // Room-specific heights are optional. Left empty, the room gets a ceiling with
                    // no drop; filled with anything but whole digits, the command stops.
                    if (kitchenCeilHeight != String.Empty)
                    {
                        if (System.Text.RegularExpressions.Regex.IsMatch(kitchenCeilHeight, @"^\d+$"))
                        {
                            //entrada es entero
                        }
                        else
                        {
                            TaskDialog.Show("TBR-02", "¡kitchenCeilHeight must to be a number!");
                            t.RollBack();
                            return Result.Failed;
                        }
                    }

                    if (bathHalfCeilHeight != String.Empty)
                    {
                        if (System.Text.RegularExpressions.Regex.IsMatch(bathHalfCeilHeight, @"^\d+$"))
                        {
                            //entrada es entero
                        }
                        else
                        {
                            TaskDialog.Show("TBR-02", "¡bathHalfCeilHeight must to be a number!");
                            t.RollBack();
                            return Result.Failed;
                        }
                    }

                    if (bathCeilHeight != String.Empty)
                    {
                        if (System.Text.RegularExpressions.Regex.IsMatch(bathCeilHeight, @"^\d+$"))
                        {
                            //entrada es entero
                        }
                        else
                        {
                            TaskDialog.Show("TBR-02", "¡bathCeilHeight must to be a number!");
                            t.RollBack();
                            return Result.Failed;
                        }
                    }

                    if (bath2CeilHeight != String.Empty)
                    {
                        if (System.Text.RegularExpressions.Regex.IsMatch(bath2CeilHeight, @"^\d+$"))
                        {
                            //entrada es entero
                        }
                        else
                        {
                            TaskDialog.Show("TBR-02", "¡bath2CeilHeight must to be a number!");
                            t.RollBack();
                            return Result.Failed;
                        }
                    }

                    if (bath3CeilHeight != String.Empty)
                    {
                        if (System.Text.RegularExpressions.Regex.IsMatch(bath3CeilHeight, @"^\d+$"))
                        {
                            //entrada es entero
                        }
                        else
                        {
                            TaskDialog.Show("TBR-02", "¡bath3CeilHeight must to be a number!");
                            t.RollBack();
                            return Result.Failed;
                        }
                    }

                    
                    #endregion choose cases for ceiling heights 


                    #region level - ceiling level height assignation

                    // j walks the ceiling levels in collector order and indexes levels with the
                    // same number, so levels must hold at least as many entries as ceilingsLevels.
                    int j = 0;
                    double elevationValue = 0;
                    foreach (Level levelCeil in ceilingsLevels)
                    {
                        if (j == 0)
                        {
                            // Example with levels[0] at 0 ft and generalCeilHeight "108": ceiling
                            // level 1 is set to 0 + 108 / 12 = 9 ft. levels[0] itself keeps its
                            // elevation.
                            elevationValue = levels[j].Elevation + double.Parse(generalCeilHeight) / 12;
                            levelCeil.Elevation = elevationValue;

                        }
                        else if (j >=1)
                        {

                            // Every later floor level is forced 1 ft above the previous ceiling
                            // level, and its ceiling level one ceiling height above that.
                            // Continuing the example, levels[1] moves to 10 ft and the second
                            // ceiling level to 10 + 9 = 19 ft.
                            levels[j].Elevation = elevationValue + 1;
                            elevationValue = elevationValue + 1 + double.Parse(generalCeilHeight) / 12;
                            levelCeil.Elevation = elevationValue;
                        }
                        j++;
                    }
                    // Regenerating after the moves lets the room solids computed below reflect the
                    // new level elevations.
                    activeDocument.Regenerate();

                    #endregion level - ceiling level height assignation

                    #region ceiling types calculated

                    // All three ceiling types must exist before any ceiling is made, and a missing
                    // one fails the command. Each is the first match in collector order.
                    CeilingType basicCeiling = new FilteredElementCollector(activeDocument).OfClass(typeof(CeilingType)).Cast<CeilingType>().Where(x => x.FamilyName == "Basic Ceiling" && x.Name == "Generic").FirstOrDefault();
                    if (basicCeiling == null)
                    {
                        TaskDialog.Show("TBR-03", "Ceiling family type not found: \"Basic Ceiling - Generic\" ");
                        t.RollBack();
                        return Result.Failed;
                    }
                    // The stock 12-inch kitchen soffit. It is used as is for a 12-inch difference
                    // and as the template duplicated for any other difference.
                    CeilingType compoundCeilingSA12 = new FilteredElementCollector(activeDocument).OfClass(typeof(CeilingType)).Cast<CeilingType>().Where(x => x.FamilyName == "Compound Ceiling" && x.Name == "Soffit Above Entire Kitchen - H12\"").FirstOrDefault();
                    if (compoundCeilingSA12 == null)
                    {
                        TaskDialog.Show("TBR-03", "Ceiling family type not found: \"Compound Ceiling - Soffit Above Entire Kitchen - H12\" ");
                        t.RollBack();
                        return Result.Failed;
                    }
                    // Any compound ceiling type whose name contains "Vaulted Ceiling" qualifies.
                    // The first one found is used for every vaulted room.
                    CeilingType compoundCeilingVault = new FilteredElementCollector(activeDocument).OfClass(typeof(CeilingType)).Cast<CeilingType>().Where(x => x.FamilyName == "Compound Ceiling" && x.Name.Contains("Vaulted Ceiling")).FirstOrDefault();
                    if (compoundCeilingVault == null)
                    {
                        TaskDialog.Show("TBR-03", "Ceiling family type not found: \"Compound Ceiling - Vaulted Ceiling");
                        t.RollBack();
                        return Result.Failed;
                    }

                    #endregion ceiling types calculated

                    #region first option for creating kithen soffit 

                    // Every non-vaulted ceiling made below is also recorded here with its
                    // normalized room name.
                    List<Tuple<string, Ceiling>> sasCeilings = new List<Tuple<string, Ceiling>>();
                    if (spaces.Any())
                    {
                        // Ceiling levels form the outer loop and rooms the inner one. A room is
                        // therefore tested once per ceiling level and gets a ceiling on each
                        // ceiling level whose number its own level name contains.
                        foreach (Level ceilLevel in ceilingsLevels)
                        {
                            // The first digit run of the ceiling level name, e.g. "2" from
                            // "Ceiling Level 2", is the text looked for in room level names.
                            string ceilingWord = Regex.Match(ceilLevel.Name, @"\d+").Value;
                            foreach (SpatialElement space in spaces)
                            {
                                // A calculator with finish boundaries is made for each room. Its
                                // result supplies the solid whose top face is passed to
                                // createCeiling.
                                SpatialElementGeometryCalculator geomCalculator = new SpatialElementGeometryCalculator(activeDocument, spatialElemOptions);
                                Autodesk.Revit.DB.Architecture.Room room = space as Autodesk.Revit.DB.Architecture.Room;
                                if (room != null)
                                {

                                    // This is a substring test on the room's level name: "2"
                                    // matches "Level 2" and also "Level 12".
                                    if (!room.Level.Name.Contains(ceilingWord))
                                    {
                                        continue;
                                    }
                                    SpatialElementGeometryResults geomResults = geomCalculator.CalculateSpatialElementGeometry(room);
                                    Solid geomSolid = geomResults.GetGeometry();
                                    // Only the first planar face whose normal points up (Z at
                                    // least 0.95) is used, which is the top of the room solid. The
                                    // break after the ceiling is made stops the face loop, so each
                                    // room gets one ceiling per matching ceiling level.
                                    foreach (Face face in geomSolid.Faces)
                                    {
                                        PlanarFace pFace = face as PlanarFace;
                                        if (pFace != null)
                                        {
                                            if (pFace.FaceNormal.Z >= 0.95)
                                            {
                                                // The room name is normalized to the spreadsheet's
                                                // keys. "CL 2" to "CL 4" all become "CL 1", and
                                                // unnumbered KITCHEN, ENTRY HALL, DINING, LIVING,
                                                // HALL, DESK, LAUNDRY and BEDROOM gain " 1". The
                                                // same rules are repeated in the lighting pass, so
                                                // both must change together.
                                                Parameter roomNameParam = room.get_Parameter(BuiltInParameter.ROOM_NAME);
                                                string roomString = string.Empty;
                                                if (roomNameParam != null)
                                                {
                                                    roomString = roomNameParam.AsString();
                                                }
                                                if (roomString == "CL 2" || roomString == "CL 3" || roomString == "CL 4" )
                                                {
                                                    roomString = "CL 1";
                                                }

                                                if (roomString == "KITCHEN")
                                                {
                                                    roomString = "KITCHEN 1";
                                                }

                                                if (roomString == "ENTRY HALL")
                                                {
                                                    roomString = "ENTRY HALL 1";
                                                }

                                                if (roomString == "DINING")
                                                {
                                                    roomString = "DINING 1";
                                                }

                                                if (roomString == "LIVING")
                                                {
                                                    roomString = "LIVING 1";
                                                }
                                                if (roomString == "HALL")
                                                {
                                                    roomString = "HALL 1";
                                                }
                                                if (roomString == "DESK")
                                                {
                                                    roomString = "DESK 1";
                                                }
                                                if (roomString == "LAUNDRY")
                                                {
                                                    roomString = "LAUNDRY 1";
                                                }
                                                if (roomString == "BEDROOM")
                                                {
                                                    roomString = "BEDROOM 1";
                                                }

                                                // Vaulted rooms are checked first. A kitchen or bath
                                                // listed as vaulted therefore gets the vaulted type
                                                // at offset 0 and is not added to sasCeilings.
                                                if (vaultedRooms.Contains(roomString))
                                                {

                                                    Ceiling ceiling = quariTorUtilities.createCeiling(activeDocument, face, compoundCeilingVault, ceilLevel, 0);
                                                    ceilingsPerRoomDict[roomString] = ceiling;
                                                    break;
                                                }
                                                else if (roomString.Contains("KITCHEN"))
                                                {
                                                    // Without a kitchen height the kitchen gets the
                                                    // generic flat ceiling at offset 0.
                                                    if (kitchenCeilHeight == string.Empty)
                                                    {
                                                        Ceiling ceiling = quariTorUtilities.createCeiling(activeDocument, face, basicCeiling, ceilLevel, 0);
                                                        sasCeilings.Add(new Tuple<string, Ceiling>(roomString, ceiling));
                                                        ceilingsPerRoomDict[roomString] = ceiling;
                                                    }
                                                    else
                                                    {
                                                        // Both values are whole digits here, because
                                                        // generalCeilHeight and kitchenCeilHeight passed the
                                                        // digits-only test above.
                                                        double d1 = double.Parse(generalCeilHeight);
                                                        double d2 = double.Parse(kitchenCeilHeight);
                                                        // The drop is the absolute difference, so a kitchen
                                                        // height above or below the general one gives the
                                                        // same soffit: 108 and 96, or 96 and 108, both give
                                                        // 12.
                                                        double heightDif = Math.Abs(d1 - d2);

                                                        // A 12-inch difference uses the stock H12 type with
                                                        // offset −12 / 12 = −1 ft.
                                                        if (heightDif == 12)
                                                        {
                                                            heightDif = heightDif / 12.0;
                                                            Ceiling ceiling = quariTorUtilities.createCeiling(activeDocument, face, compoundCeilingSA12, ceilLevel, -heightDif);
                                                            sasCeilings.Add(new Tuple<string, Ceiling>(roomString, ceiling));
                                                            ceilingsPerRoomDict[roomString] = ceiling;

                                                        }
                                                        else
                                                        {
                                                            // Other differences look for a type named after the
                                                            // inch value: a 6-inch difference gives "Soffit
                                                            // Above Entire Kitchen - H6\"" and an offset of −0.5
                                                            // ft. Whole inches print without decimals, so the
                                                            // name matches one made by an earlier run.
                                                            string newTypeName = $"Soffit Above Entire Kitchen - H{heightDif}\"";
                                                            CeilingType findCeilingType = new FilteredElementCollector(activeDocument).OfClass(typeof(CeilingType)).Cast<CeilingType>().Where(x => x.FamilyName == "Compound Ceiling" && x.Name == newTypeName).FirstOrDefault();
                                                            if (findCeilingType != null)
                                                            {
                                                                heightDif = heightDif / 12.0;
                                                                Ceiling ceiling = quariTorUtilities.createCeiling(activeDocument, face, findCeilingType, ceilLevel, -heightDif);
                                                                sasCeilings.Add(new Tuple<string, Ceiling>(roomString, ceiling));
                                                                ceilingsPerRoomDict[roomString] = ceiling;
                                                            }
                                                            else
                                                            {
                                                                // A missing type is duplicated from the H12 type
                                                                // under the new name. Its first core layer width is
                                                                // set to the drop in feet, the same value used as
                                                                // the negative offset, so the next run with the same
                                                                // difference finds this type instead of duplicating
                                                                // again.
                                                                CeilingType duplicateCeilingType = compoundCeilingSA12.Duplicate(newTypeName) as CeilingType;
                                                                CompoundStructure duplicateCompoundStructure= duplicateCeilingType.GetCompoundStructure();
                                                                var structureLayerIndex = duplicateCompoundStructure.GetFirstCoreLayerIndex();
                                                                heightDif = heightDif / 12.0;
                                                                duplicateCompoundStructure.SetLayerWidth(structureLayerIndex,heightDif);
                                                                // The edited structure is written back to the
                                                                // duplicated type before that type is used for the
                                                                // ceiling.
                                                                duplicateCeilingType.SetCompoundStructure(duplicateCompoundStructure);
                                                                Ceiling ceiling = quariTorUtilities.createCeiling(activeDocument, face, duplicateCeilingType, ceilLevel, -heightDif);
                                                                sasCeilings.Add(new Tuple<string, Ceiling>(roomString, ceiling));
                                                                ceilingsPerRoomDict[roomString] = ceiling;

                                                            }
                                                        }
                                                    }
                                                }
                                                else if (roomString.Contains("BATH"))
                                                {
                                                    // Bath rooms pick their height by exact name.
                                                    // Example: general 108 and half-bath 96 give −|108 −
                                                    // 96| / 12 = −1 ft, while an empty half-bath height
                                                    // keeps offset 0. The minus sign before Math.Abs
                                                    // makes every bath drop downward. A name containing
                                                    // "BATH" that matches none of the four cases gets no
                                                    // ceiling.
                                                    if (roomString == "1/2 BATH")
                                                    {
                                                        double ceilingH = double.Parse(generalCeilHeight);
                                                        double halfBath2Ceil=0;
                                                        if (bathHalfCeilHeight  == string.Empty)
                                                        {

                                                        }
                                                        else
                                                        {
                                                            double halfBath = double.Parse(bathHalfCeilHeight);
                                                            halfBath2Ceil = -Math.Abs(ceilingH - halfBath)/12;
                                                        }
                                                        // The half bath always gets the generic type; only
                                                        // its offset varies.
                                                        Ceiling ceiling = quariTorUtilities.createCeiling(activeDocument, face, basicCeiling, ceilLevel, halfBath2Ceil);
                                                        sasCeilings.Add(new Tuple<string, Ceiling>(roomString, ceiling));
                                                        ceilingsPerRoomDict[roomString] = ceiling;
                                                    }
                                                    else if (roomString == "BATH" || roomString == "BATH 1")
                                                    {
                                                        
                                                        // "BATH" is accepted alongside "BATH 1" because the
                                                        // normalization above leaves an unnumbered bath name
                                                        // unchanged. Both use the row 41 height.
                                                        double ceilingH = double.Parse(generalCeilHeight);
                                                        double firstBath2Ceil = 0;
                                                        if (bathCeilHeight == string.Empty)
                                                        {

                                                        }
                                                        else
                                                        {
                                                            double firstBath = double.Parse(bathCeilHeight);
                                                            firstBath2Ceil = -Math.Abs(ceilingH - firstBath)/12;
                                                        }
                                                        Ceiling ceiling = quariTorUtilities.createCeiling(activeDocument, face, basicCeiling, ceilLevel, firstBath2Ceil);
                                                        sasCeilings.Add(new Tuple<string, Ceiling>(roomString, ceiling));
                                                        ceilingsPerRoomDict[roomString] = ceiling;
                                                    }
                                                    else if (roomString == "BATH 2")
                                                    {
                                                        // "BATH 2" uses the row 42 height, e.g. general 108
                                                        // and bath 2 at 102 give −0.5 ft.
                                                        double ceilingH = Double.Parse(generalCeilHeight);
                                                        double secondBath2Ceil = 0;
                                                        if (bath2CeilHeight == string.Empty)
                                                        {

                                                        }
                                                        else
                                                        {
                                                            double secondBath = Double.Parse(bath2CeilHeight);
                                                            secondBath2Ceil = -Math.Abs(ceilingH - secondBath)/12;
                                                        }
                                                        Ceiling ceiling = quariTorUtilities.createCeiling(activeDocument, face, basicCeiling, ceilLevel, secondBath2Ceil);
                                                        sasCeilings.Add(new Tuple<string, Ceiling>(roomString, ceiling));
                                                        ceilingsPerRoomDict[roomString] = ceiling;
                                                    }
                                                    else if (roomString == "BATH 3")
                                                    {
                                                        // "BATH 3" uses the row 43 height with the same
                                                        // rule.
                                                        double ceilingH = Double.Parse(generalCeilHeight);
                                                        double thirdBath2Ceil = 0;
                                                        if (bath3CeilHeight == string.Empty)
                                                        {

                                                        }
                                                        else
                                                        {
                                                            double thirdBath = double.Parse(bath3CeilHeight);
                                                            thirdBath2Ceil = -Math.Abs(ceilingH - thirdBath)/12;
                                                        }
                                                        Ceiling ceiling = quariTorUtilities.createCeiling(activeDocument, face, basicCeiling, ceilLevel, thirdBath2Ceil);
                                                        sasCeilings.Add(new Tuple<string, Ceiling>(roomString, ceiling));
                                                        ceilingsPerRoomDict[roomString] = ceiling;
                                                    } 
                                                }
                                                else
                                                {
                                                    // Every other room gets the generic type at the
                                                    // ceiling level with no offset.
                                                    Ceiling ceiling = quariTorUtilities.createCeiling(activeDocument, face, basicCeiling, ceilLevel, 0);
                                                    sasCeilings.Add(new Tuple<string, Ceiling>(roomString, ceiling));
                                                    ceilingsPerRoomDict[roomString] = ceiling;
                                                }
                                                // Stops the face loop once the top face has produced
                                                // a ceiling. The vaulted case breaks on its own.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    #endregion first option for creating kithen soffit 

                    // This check runs after all ceilings exist, so failing here rolls them back
                    // together with the level moves.
                    if (refrigerator == null)
                    {
                        TaskDialog.Show("TBR-05", "There is no fridge in the kitchen");
                        t.RollBack();
                        return Result.Failed;

                    }
                    if (refrigerator != null)
                    {
                        #region constrain fridge heigths  

                        // Fridge size cells are optional. When given they must be whole inches,
                        // e.g. "70" sets "Height O/A" to 70 / 12 ≈ 5.83 ft. An instance without
                        // the parameter is left unchanged without a message.
                        if (fridgeHeight != string.Empty)
                        {
                            if (System.Text.RegularExpressions.Regex.IsMatch(fridgeHeight, @"^\d+$"))
                            {
                                //entrada es entero
                                Parameter heightCasework = refrigerator.LookupParameter("Height O/A");
                                if (heightCasework != null)
                                {
                                    heightCasework.Set(double.Parse(fridgeHeight)/12);
                                }
                            }
                            else
                            {
                                TaskDialog.Show("TBR-02.1", "¡fridgeHeight must to be a number!");
                                t.RollBack();
                                return Result.Failed;
                            }
                        }

                        // Width follows the same rule on "Width O/A", e.g. "36" becomes 3 ft.
                        if (fridgeWidth != string.Empty)
                        {
                            if (System.Text.RegularExpressions.Regex.IsMatch(fridgeWidth, @"^\d+$"))
                            {
                                //entrada es entero
                                Parameter widthCasework = refrigerator.LookupParameter("Width O/A");
                                if (widthCasework != null)
                                {
                                    widthCasework.Set(double.Parse(fridgeWidth)/12);
                                }
                            }
                            else
                            {
                                TaskDialog.Show("TBR-02.1", "¡fridgeWidth must to be a number!");
                                t.RollBack();
                                return Result.Failed;
                            }
                        }

                        #endregion constrain fridge heigths 
                    }
                    

                }
                #endregion general measures for ceilings

                #endregion GENERAL CRITERIA SUBSCRIPTION

                
                #region lighting knots

                // Built whatever sections are enabled, because vaultedRooms comes from the
                // workbook read rather than from the general section.
                StringBuilder vaultedCeilingMessage = new StringBuilder();
                if (vaultedRooms.Any())
                {
                    vaultedCeilingMessage.AppendLine("Exist vaulted ceilings over the following room spaces:");
                    foreach (string roomName in vaultedRooms)
                    {
                        vaultedCeilingMessage.AppendLine(roomName);
                    }
                }

                // Fixture names in lightBath are placed on walls and those in lightCeiling at the
                // ceiling. A name in neither list is skipped without a message.
                List<string> lightBath = new List<string>{ "Wall Sconce", "Under Cabinet Light", "Above Cabinet Light","Vanity Light"};
                List<string> lightCeiling = new List<string> { "Ceiling Blank Plate", "Ceiling Fan Light", "Can Light", "Flash Mounted Light", "Pendant Light", "Track Light" };
                // Integer codes written into a room's "Floor Finish Takeoff" parameter. The keys
                // are the exact finish texts the sheet may hold, and the lookup is case-sensitive.
                Dictionary<string, int> floorTypeDict = new Dictionary<string, int> { { "LVT", 1 }, { "Carp", 2 }, { "Tile", 3 }, { "Hrwd", 4 }, { "Conc", 5 } };

              
                // Lighting and flooring share one walk over levels and rooms, so either section
                // alone still visits every floor level paired with a ceiling level.
                if (spaces.Any())
                {
                    // Ceiling level i is paired with floor level i in the same index order used
                    // for the elevation pass above. Floor levels past the last ceiling level are
                    // not processed.
                    int i = 0;
                    foreach (Level pLevel in levels)
                    {
                        if (i >= ceilingsLevels.Count)
                        {
                            break;
                        }
                        Level cLevel = ceilingsLevels[i];
                        i++;
                        foreach (SpatialElement space in spaces)
                        {
                            // The geometry is computed for every room before the level test below;
                            // only rooms on pLevel use it.
                            SpatialElementGeometryCalculator geomCalculator = new SpatialElementGeometryCalculator(activeDocument, spatialElemOptions);
                            Autodesk.Revit.DB.Architecture.Room room = space as Autodesk.Revit.DB.Architecture.Room;
                            if (room != null)
                            {
                                SpatialElementGeometryResults geomResults = geomCalculator.CalculateSpatialElementGeometry(room);
                                Solid geomSolid = geomResults.GetGeometry();
                                // The centroid of the room's finish solid is the base point for
                                // every ceiling fixture in this room. Offsets from it are in feet.
                                XYZ centroidV = geomSolid.ComputeCentroid();
                                // Rooms are matched to the floor level by element Id here, unlike
                                // the name match used in the ceiling pass.
                                if (room.LevelId != pLevel.Id)
                                {
                                    continue;
                                }
                                Parameter roomNameParam = room.get_Parameter(BuiltInParameter.ROOM_NAME);
                                // Same normalization as the ceiling pass, so the key matches those
                                // used for ceilingsPerRoomDict, lightToRoomDict and
                                // flooringPerRoomDict.
                                string roomString = null;
                                if (roomNameParam != null)
                                {
                                    roomString = roomNameParam.AsString();
                                }
                                if (roomString == "CL 2" || roomString == "CL 3" || roomString == "CL 4" )
                                {
                                    roomString = "CL 1";
                                }
                                if (roomString == "KITCHEN")
                                {
                                    roomString = "KITCHEN 1";
                                }

                                if (roomString == "ENTRY HALL")
                                {
                                    roomString = "ENTRY HALL 1";
                                }

                                if (roomString == "DINING")
                                {
                                    roomString = "DINING 1";
                                }

                                if (roomString == "LIVING")
                                {
                                    roomString = "LIVING 1";
                                }
                                if (roomString == "HALL")
                                {
                                    roomString = "HALL 1";
                                }
                                if (roomString == "DESK")
                                {
                                    roomString = "DESK 1";
                                }
                                if (roomString == "LAUNDRY")
                                {
                                    roomString = "LAUNDRY 1";
                                }
                                if (roomString == "BEDROOM")
                                {
                                    roomString = "BEDROOM 1";
                                }
                                // The lighting step runs only when the light section is checked.
                                // Flooring below does not depend on it.
                                if (receiveLPack)
                                {
                                    // Looping over the keys with a break acts as one lookup, since
                                    // at most one key equals roomString. The length of its list,
                                    // 1, 2 or 3, picks the branch; other lengths place nothing.
                                    foreach (string keyValue in lightToRoomDict.Keys)
                                    {
                                        if (roomString == keyValue)
                                        {
                                            // With one fixture entry, wall types are placed
                                            // through the wall helpers and ceiling types at one to
                                            // three centroid slots.
                                            if (lightToRoomDict[roomString].Count == 1)
                                            {
                                                // Item2 is the fixture name and Item1 the count text
                                                // that decides how many copies are placed.
                                                string lightName = lightToRoomDict[roomString][0].Item2;
                                                string lightFace = lightToRoomDict[roomString][0].Item1;

                                                // Wall fixtures never use a ceiling. Under- and
                                                // above-cabinet lights go to
                                                // placeWallUnderAboveCabinets with the room
                                                // geometry, and other wall lights go to
                                                // placeWallLightingFixtureForBathroom together with
                                                // the count text.
                                                if (lightBath.Contains(lightName))
                                                {
                                                    if (lightName == "Under Cabinet Light" || lightName == "Above Cabinet Light")
                                                    {
                                                        quariTorUtilities.placeWallUnderAboveCabinets(lightName, room, geomSolid, geomResults, activeDocument);
                                                    }
                                                    else
                                                    {
                                                        quariTorUtilities.placeWallLightingFixtureForBathroom(lightName, lightFace, room, geomSolid, geomResults, activeDocument);
                                                    }
                                                }
                                                else if (lightCeiling.Contains(lightName))
                                                {
                                                    // A room that received no ceiling in the general
                                                    // pass gets a null ceiling, and no fixture is placed.
                                                    Ceiling ceiling = ceilingsPerRoomDict.ContainsKey(roomString) ? ceilingsPerRoomDict[roomString] : null;
                                                    // Ceiling slots lie on a 2 ft line through the
                                                    // centroid: "1" places at the centroid, "2" at the
                                                    // centroid and 2 ft toward −X, and "3" adds 2 ft
                                                    // toward +X. Each call gets the paired ceiling level
                                                    // and the room's ceiling. Any other count fails and
                                                    // rolls back.
                                                    if (lightFace == "1")
                                                    {
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName, centroidV, cLevel, ceiling, activeDocument);
                                                    }
                                                    else if (lightFace == "2")
                                                    {
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName, centroidV - new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName, centroidV, cLevel, ceiling, activeDocument);
                                                    }
                                                    else if (lightFace == "3")
                                                    {
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName, centroidV - new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName, centroidV, cLevel, ceiling, activeDocument);
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName, centroidV + new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                    }
                                                    else
                                                    {
                                                        // The count must be "1", "2" or "3". Any other text,
                                                        // including "4", fails the whole command.
                                                        TaskDialog.Show("TBR-09", "We do not support more than 3 ceiling lights per room");
                                                        t.RollBack();
                                                        return Result.Failed;
                                                    }
                                                }

                                            }
                                            else if (lightToRoomDict[roomString].Count == 2)
                                            {
                                                // With two entries, the first keeps the single-entry
                                                // slots and the second fills the slots the first
                                                // left free.
                                                string lightName = lightToRoomDict[roomString][0].Item2;
                                                string lightFace = lightToRoomDict[roomString][0].Item1;
                                                string lightName1 = lightToRoomDict[roomString][1].Item2;
                                                string lightFace1 = lightToRoomDict[roomString][1].Item1;

                                                // The first entry is handled exactly as in the
                                                // single-entry branch.
                                                if (lightBath.Contains(lightName))
                                                {
                                                    if (lightName == "Under Cabinet Light" || lightName == "Above Cabinet Light")
                                                    {
                                                        quariTorUtilities.placeWallUnderAboveCabinets(lightName, room, geomSolid, geomResults, activeDocument);
                                                    }
                                                    else
                                                    {

                                                        quariTorUtilities.placeWallLightingFixtureForBathroom(lightName, lightFace, room, geomSolid, geomResults, activeDocument);
                                                    }
                                                }
                                                else if (lightCeiling.Contains(lightName))
                                                {
                                                    // Each entry looks up the room's ceiling on its own
                                                    // and gets null when the room has none.
                                                    Ceiling ceiling = ceilingsPerRoomDict.ContainsKey(roomString) ? ceilingsPerRoomDict[roomString] : null;
                                                    if (lightFace == "1")
                                                    {
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName, centroidV, cLevel, ceiling, activeDocument);
                                                    }
                                                    else if (lightFace == "2")
                                                    {
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName, centroidV - new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName, centroidV, cLevel, ceiling, activeDocument);
                                                    }
                                                    else if (lightFace == "3")
                                                    {
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName, centroidV - new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName, centroidV, cLevel, ceiling, activeDocument);
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName, centroidV + new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                    }
                                                    else
                                                    {
                                                        TaskDialog.Show("TBR-09", "We do not support more than 3 ceiling lights per room if there are 2 types for ceilings");
                                                        t.RollBack();
                                                        return Result.Failed;
                                                    }
                                                }

                                                // The second entry is handled whether the first was
                                                // a wall or a ceiling fixture.
                                                if (lightBath.Contains(lightName1))
                                                {
                                                    if (lightName1 == "Under Cabinet Light" || lightName1 == "Above Cabinet Light")
                                                    {
                                                        quariTorUtilities.placeWallUnderAboveCabinets(lightName1, room, geomSolid, geomResults, activeDocument);
                                                    }
                                                    else
                                                    {

                                                        quariTorUtilities.placeWallLightingFixtureForBathroom(lightName1, lightFace1, room, geomSolid, geomResults, activeDocument);

                                                    }
                                                }
                                                else if (lightCeiling.Contains(lightName1))
                                                {

                                                    Ceiling ceiling = ceilingsPerRoomDict.ContainsKey(roomString) ? ceilingsPerRoomDict[roomString] : null;
                                                    // Four slots exist: centroid C, C − (2,0,0), C +
                                                    // (2,0,0) and C + (2,2,0). The second entry starts
                                                    // after the slots the first entry's count took.
                                                    // Count "1" took C, so the second uses −X, +X, then
                                                    // the diagonal. "2" took −X and C, so it starts at
                                                    // +X. "3" took three, leaving only the diagonal.
                                                    // Going past four slots fails.
                                                    if (lightFace == "1")
                                                    {
                                                        if (lightFace1 == "1")
                                                        {
                                                            // E.g. counts "1" then "1" place the first fixture
                                                            // at C and the second at C − 2 ft in X.
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV - new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                        }
                                                        else if (lightFace1 == "2")
                                                        {
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV - new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV + new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                        }
                                                        else if (lightFace1 == "3")
                                                        {
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV - new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV + new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                            // The fourth slot is diagonal, 2 ft along both X and
                                                            // Y from the centroid.
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV + new XYZ(2, 2, 0), cLevel, ceiling, activeDocument);
                                                        }
                                                        else
                                                        {
                                                            TaskDialog.Show("TBR-09", "We do not support more than 4 ceiling lights per room if there are 2 types for ceilings");
                                                            t.RollBack();
                                                            return Result.Failed;
                                                        }
                                                    }
                                                    else if (lightFace == "2")
                                                    {
                                                        // After a first count of "2", at most two slots
                                                        // remain, so a second count above "2" fails.
                                                        if (lightFace1 == "1")
                                                        {
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV + new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                        }
                                                        else if (lightFace1 == "2")
                                                        {
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV + new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV + new XYZ(2, 2, 0), cLevel, ceiling, activeDocument);
                                                        }
                                                        else
                                                        {
                                                            TaskDialog.Show("TBR-09", "We do not support more than 4 ceiling lights per room if there are 2 types for ceilings");
                                                            t.RollBack();
                                                            return Result.Failed;
                                                        }
                                                    }
                                                    else if (lightFace == "3")
                                                    {
                                                        // After a first count of "3", only the diagonal
                                                        // remains, so any second count but "1" fails.
                                                        if (lightFace1 == "1")
                                                        {
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV + new XYZ(2, 2, 0), cLevel, ceiling, activeDocument);
                                                        }
                                                        else
                                                        {
                                                            TaskDialog.Show("TBR-09", "We do not support more than 4 ceiling lights per room if there are 2 types for ceilings");
                                                            t.RollBack();
                                                            return Result.Failed;
                                                        }
                                                    }
                                                    else if (lightFace1 == "4")
                                                    {
                                                        // The second entry takes all four slots only when
                                                        // the first entry's count is none of "1" to "3" and
                                                        // its name is not a ceiling fixture, so nothing else
                                                        // sits on the ceiling.
                                                        if (!lightCeiling.Contains(lightName))
                                                        {

                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV, cLevel, ceiling, activeDocument);
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV - new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV + new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV + new XYZ(2, 2, 0), cLevel, ceiling, activeDocument);
                                                        }
                                                    }
                                                    
                                                    

                                                }
                                            }

                                            else if (lightToRoomDict[roomString].Count == 3)
                                            {
                                                // With three entries, the first two use the same
                                                // slot rules as the two-entry branch, and the third
                                                // uses the slots left after both.
                                                string lightName = lightToRoomDict[roomString][0].Item2;
                                                string lightFace = lightToRoomDict[roomString][0].Item1;

                                                string lightName1 = lightToRoomDict[roomString][1].Item2;
                                                string lightFace1 = lightToRoomDict[roomString][1].Item1;

                                                string lightName2 = lightToRoomDict[roomString][2].Item2;
                                                string lightFace2 = lightToRoomDict[roomString][2].Item1;



                                                // The first of three entries is placed with the
                                                // single-entry rules, up to three ceiling slots
                                                // around the centroid.
                                                if (lightBath.Contains(lightName))
                                                {
                                                    if (lightName == "Under Cabinet Light" || lightName == "Above Cabinet Light")
                                                    {
                                                        quariTorUtilities.placeWallUnderAboveCabinets(lightName, room, geomSolid, geomResults, activeDocument);
                                                    }
                                                    else
                                                    {
                                                        quariTorUtilities.placeWallLightingFixtureForBathroom(lightName, lightFace, room, geomSolid, geomResults, activeDocument);
                                                    }
                                                }
                                                else if (lightCeiling.Contains(lightName))
                                                {
                                                    Ceiling ceiling = ceilingsPerRoomDict.ContainsKey(roomString) ? ceilingsPerRoomDict[roomString] : null;
                                                    if (lightFace == "1")
                                                    {
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName, centroidV, cLevel, ceiling, activeDocument);
                                                    }
                                                    else if (lightFace == "2")
                                                    {
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName, centroidV - new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName, centroidV, cLevel, ceiling, activeDocument);
                                                    }
                                                    else if (lightFace == "3")
                                                    {
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName, centroidV - new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName, centroidV, cLevel, ceiling, activeDocument);
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName, centroidV + new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                    }
                                                    else
                                                    {
                                                        TaskDialog.Show("TBR-09", "We do not support more than 3 ceiling lights per room if there are 3 types for a lights");
                                                        t.RollBack();
                                                        return Result.Failed;
                                                    }
                                                }


                                                // The second of three entries follows the two-entry
                                                // rules, including the four-slot case when the first
                                                // is not a ceiling fixture.
                                                if (lightBath.Contains(lightName1))
                                                {
                                                    if (lightName1 == "Under Cabinet Light" || lightName1== "Above Cabinet Light")
                                                    {
                                                        quariTorUtilities.placeWallUnderAboveCabinets(lightName1, room, geomSolid, geomResults, activeDocument);
                                                    }
                                                    else
                                                    {

                                                        quariTorUtilities.placeWallLightingFixtureForBathroom(lightName1, lightFace1, room, geomSolid, geomResults, activeDocument);

                                                    }
                                                }
                                                else if (lightCeiling.Contains(lightName1))
                                                {
                                                    Ceiling ceiling = ceilingsPerRoomDict.ContainsKey(roomString) ? ceilingsPerRoomDict[roomString] : null;
                                                    // As in the two-entry branch, the second entry's
                                                    // slots depend only on the first entry's count text.
                                                    if (lightFace == "1")
                                                    {
                                                        if (lightFace1 == "1")
                                                        {
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV - new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                        }
                                                        else if (lightFace1 == "2")
                                                        {
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV - new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV + new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                        }
                                                        else if (lightFace1 == "3")
                                                        {
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV - new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV + new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV + new XYZ(2, 2, 0), cLevel, ceiling, activeDocument);
                                                        }
                                                        else
                                                        {
                                                            TaskDialog.Show("TBR-09", "We do not support more than 4 ceiling lights per room if there are 3 types light per room");
                                                            t.RollBack();
                                                            return Result.Failed;
                                                        }

                                                    }
                                                    else if (lightFace == "2")
                                                    {
                                                        if (lightFace1 == "1")
                                                        {
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV + new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                        }
                                                        else if (lightFace1 == "2")
                                                        {
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV + new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV + new XYZ(2, 2, 0), cLevel, ceiling, activeDocument);
                                                        }
                                                        else
                                                        {
                                                            TaskDialog.Show("TBR-09", "We do not support more than 4 ceiling lights per room if there are 3 types of lights per room");
                                                            t.RollBack();
                                                            return Result.Failed;
                                                        }
                                                    }
                                                    else if (lightFace == "3")
                                                    {
                                                        if (lightFace1 == "1")
                                                        {
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV + new XYZ(2, 2, 0), cLevel, ceiling, activeDocument);
                                                        }
                                                        else
                                                        {
                                                            TaskDialog.Show("TBR-09", "We do not support more than 4 ceiling lights per room if there are 2 types of lights per room");
                                                            t.RollBack();
                                                            return Result.Failed;
                                                        }
                                                    }
                                                    else if (lightFace1 == "4"  && !lightCeiling.Contains(lightName))
                                                    {

                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV, cLevel, ceiling, activeDocument);
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV - new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV + new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName1, centroidV + new XYZ(2, 2, 0), cLevel, ceiling, activeDocument);
                                                    }

                                                }

                                                // The third entry is handled whether the first two
                                                // were wall or ceiling fixtures.
                                                if (lightBath.Contains(lightName2))
                                                {
                                                    if (lightName2 == "Under Cabinet Light" || lightName2 == "Above Cabinet Light")
                                                    {
                                                        quariTorUtilities.placeWallUnderAboveCabinets(lightName2, room, geomSolid, geomResults, activeDocument);
                                                    }
                                                    else
                                                    {
                                                        quariTorUtilities.placeWallLightingFixtureForBathroom(lightName2, lightFace2, room, geomSolid, geomResults, activeDocument);
                                                    }
                                                }
                                                else if (lightCeiling.Contains(lightName2))
                                                {
                                                    Ceiling ceiling = ceilingsPerRoomDict.ContainsKey(roomString) ? ceilingsPerRoomDict[roomString] : null;
                                                    // The third entry's free slots come from the sum of
                                                    // the first two counts. These are parsed with
                                                    // int.Parse, so non-numeric count text throws
                                                    // FormatException. Sum 1 starts at −X, sum 2 at +X,
                                                    // sum 3 leaves only the diagonal, sum 0 allows all
                                                    // four, and larger sums place nothing. E.g. counts
                                                    // "1" and "1" sum to 2, so a third "1" goes to +X.
                                                    if (int.Parse(lightFace) + int.Parse(lightFace1) == 1)
                                                    {
                                                        if (lightFace2 == "1")
                                                        {
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName2, centroidV - new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                        }
                                                        else if (lightFace2 == "2")
                                                        {
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName2, centroidV - new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName2, centroidV + new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                        }
                                                        else if (lightFace2 == "3")
                                                        {
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName2, centroidV - new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName2, centroidV + new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName2, centroidV + new XYZ(2, 2, 0), cLevel, ceiling, activeDocument);
                                                        }
                                                        else
                                                        {
                                                            TaskDialog.Show("TBR-09", "We do not support more than 4 ceiling lights per room if there are 3 types light per room");
                                                            t.RollBack();
                                                            return Result.Failed;
                                                        }

                                                    }
                                                    else if (int.Parse(lightFace) + int.Parse(lightFace1) == 2)
                                                    {
                                                        // Sum 2 leaves +X and the diagonal, so only counts
                                                        // "1" and "2" fit.
                                                        if (lightFace2 == "1")
                                                        {
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName2, centroidV + new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                        }
                                                        else if (lightFace2 == "2")
                                                        {
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName2, centroidV + new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName2, centroidV + new XYZ(2, 2, 0), cLevel, ceiling, activeDocument);
                                                        }
                                                        else
                                                        {
                                                            TaskDialog.Show("TBR-09", "We do not support more than 4 ceiling lights per room if there are 3 types of lights per room");
                                                            t.RollBack();
                                                            return Result.Failed;
                                                        }
                                                    }
                                                    else if (int.Parse(lightFace) + int.Parse(lightFace1) == 3)
                                                    {
                                                        // Sum 3 leaves only the diagonal slot.
                                                        if (lightFace2 == "1")
                                                        {
                                                            quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName2, centroidV + new XYZ(2, 2, 0), cLevel, ceiling, activeDocument);
                                                        }
                                                        else
                                                        {
                                                            TaskDialog.Show("TBR-09", "We do not support more than 4 ceiling lights per room if there are 3 types of lights per room");
                                                            t.RollBack();
                                                            return Result.Failed;
                                                        }
                                                    }
                                                    else if (int.Parse(lightFace) + int.Parse(lightFace1) == 0)
                                                    {
                                                        // Sum 0 means neither earlier entry took a slot, so
                                                        // all four are used.
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName2, centroidV, cLevel, ceiling, activeDocument);
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName2, centroidV - new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName2, centroidV + new XYZ(2, 0, 0), cLevel, ceiling, activeDocument);
                                                        quariTorUtilities.placeCeilingLightingFixtureFromLFname(lightName2, centroidV + new XYZ(2, 2, 0), cLevel, ceiling, activeDocument);
                                                    }
                                                }
                                            }
                                            // Leaves the key loop once the room's entry has been
                                            // handled.
                                            break;
                                        }
                                    }
                                }

                                // Flooring runs for every room on a paired floor level, whether or
                                // not lighting is enabled. It applies only to rooms with a "Floor
                                // Finish Takeoff" parameter.
                                if (receiveFlooring)
                                {
                                    Parameter flooringFinish = room.LookupParameter("Floor Finish Takeoff");
                                    if (flooringFinish != null)
                                    {
                                        // A general finish overrides per-room data for every room:
                                        // "Tile" writes code 3 to each room.
                                        if (generalFloorFinish != String.Empty)
                                        {
                                            // Text outside floorTypeDict's keys, such as "tile" in
                                            // lower case, throws KeyNotFoundException here.
                                            flooringFinish.Set(floorTypeDict[generalFloorFinish]);
                                        }
                                        else
                                        {
                                            // Per-room data is looked up by normalized name, e.g.
                                            // a room named "KITCHEN" uses the sheet's "KITCHEN 1"
                                            // entry.
                                            if (flooringPerRoomDict.ContainsKey(roomString))
                                            {
                                                flooringFinish.Set(floorTypeDict[flooringPerRoomDict[roomString]]);
                                            }
                                            else
                                            {
                                                // A room without per-room data asks whether to go
                                                // on. Yes leaves its parameter unchanged and
                                                // continues; No rolls back every change made so far.
                                                if (MessageBox.Show($"The following room name : \"{roomString}\", doesnt have a floor type assigned in excel.\n Do you wish to continue?", "TBR-10", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                                {
                                                    //do nothing
                                                }
                                                else
                                                {
                                                    t.RollBack();
                                                    return Result.Failed;
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                        
                    }
                
                }

                #endregion lighting knots

             
                #region Kitchen measures and upper cabinets positions

                // Collects the appliances that have no wall cabinet within 2.5 ft. The list is
                // shown in the closing dialog.
                StringBuilder noUpperCabinetsMessage = new StringBuilder();
                if (receiveKitchen)
                {
                    // The fridge cabinet height is validated before any cabinet lookup, so bad
                    // text fails before the kitchen is touched.
                    if (fridgeUpperCab != string.Empty)
                    {
                        if (System.Text.RegularExpressions.Regex.IsMatch(fridgeUpperCab, @"^\d+$"))
                        {
                            //entrada es entero
                        }
                        else
                        {
                            TaskDialog.Show("TBR-4.1", "¡fridgeUpperCab must to be a number!");
                            t.RollBack();
                            return Result.Failed;
                        }
                    }
                    // A furniture instance whose family contains "Fridge Cabinet" takes
                    // precedence. When one exists, the nearest-wall-cabinet search is not used for
                    // the fridge.
                    FamilyInstance fridgeCabinet = new FilteredElementCollector(activeDocument).OfCategory(BuiltInCategory.OST_Furniture).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(x => x.Symbol.FamilyName.Contains("Fridge Cabinet")).FirstOrDefault();
                    // Every double-door wall cabinet instance. The fridge (when there is no fridge
                    // cabinet), the microwave, the range hood and the sink each look for the
                    // nearest one in this list.
                    List<FamilyInstance> wallCabinets = new FilteredElementCollector(activeDocument).OfCategory(BuiltInCategory.OST_Furniture).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(x => x.Symbol.FamilyName.Contains("Wall Cabinet - Double Doors")).ToList();
                    

                    // Repeats the fridge check because the kitchen section can run without the
                    // general section.
                    if (refrigerator == null)
                    {
                        TaskDialog.Show("TBR-05", "There is no fridge in the kitchen");
                        t.RollBack();
                        return Result.Failed;

                    }else{

                        // An empty fridge height skips the fridge cabinet entirely and adds
                        // nothing to the no-cabinet list.
                        if (fridgeUpperCab != string.Empty)
                        { 
                            if (fridgeCabinet != null)
                            {
                                // Type names encode size by position: characters 1–2 are the width
                                // and 3–4 the height, in inches. A type built below from "W", 30,
                                // 15, 12 and "(EH)" is "W301512(EH)", read back as width "30" and
                                // height "15". A name shorter than five characters makes Substring
                                // throw.
                                if (fridgeCabinet.Name.Substring(3, 2) == fridgeUpperCab){
                                          
                                }else{
                                   
                                    // If the parameter is missing, the width text stays empty and
                                    // no existing type can match. The branch below then finds no
                                    // width either, so the cabinet keeps its type.
                                    Parameter fridgeCabWidthParam = fridgeCabinet.Symbol.LookupParameter("Shared Width");
                                    string widthfridgeCab = string.Empty;
                                    if (fridgeCabWidthParam != null)
                                    {
                                        // Feet are turned into inch text: 2.5 ft gives "30". A
                                        // non-whole result such as "30.5" can never equal a
                                        // two-character slice, so it always leads to a new type.
                                        widthfridgeCab = (fridgeCabWidthParam.AsDouble()*12).ToString();
                                    }

                                    // Candidate types come only from the family named exactly
                                    // "R17_Fridge Cabinet - Double Doors", unlike the Contains
                                    // test used to find the instance.
                                    List<FamilySymbol> wallCabinetTypes = new FilteredElementCollector(activeDocument).OfCategory(BuiltInCategory.OST_Furniture).WhereElementIsElementType().Cast<FamilySymbol>().Where(x => x.FamilyName == "R17_Fridge Cabinet - Double Doors").ToList();
                                    // An existing type with the same width and the wanted height
                                    // is reused before anything is duplicated. The loop below
                                    // takes the first such type.
                                    if (wallCabinetTypes.Any(x => x.Name.Substring(3, 2) == fridgeUpperCab && x.Name.Substring(1, 2) == widthfridgeCab))
                                    {
                                        foreach (FamilySymbol type in wallCabinetTypes)
                                        {
                                            if (type.Name.Substring(3, 2) == fridgeUpperCab && type.Name.Substring(1, 2) == widthfridgeCab){
                                                fridgeCabinet.ChangeTypeId(type.Id);
                                                break;
                                            }
                                        }
                                    }else{

                                        // The new type needs both "Shared Width" and "Shared
                                        // Depth" on the current type. Without either, the cabinet
                                        // keeps its type and no message is added.
                                        Parameter paramChecker = fridgeCabinet.Symbol.LookupParameter("Shared Width");
                                        Parameter depthParam = fridgeCabinet.Symbol.LookupParameter("Shared Depth");
                                        if (paramChecker != null && depthParam !=null) 
                                        {
                                            string cabWidth = (paramChecker.AsDouble()*12).ToString();
                                            string cabDepth = (depthParam.AsDouble() * 12).ToString();
                                            // E.g. width 30, wanted height 15 and depth 12 give
                                            // "W301512(EH)", which the Substring tests above will
                                            // recognize on a later run.
                                            string newElementName = $"W{cabWidth}{fridgeUpperCab}{cabDepth}(EH)";
                                            // The duplicate starts from the current type, and only
                                            // its "Shared Height" is set here, e.g. 15 becomes
                                            // 1.25 ft.
                                            ElementType createNew = fridgeCabinet.Symbol.Duplicate(newElementName);
                                            Parameter paramChecker2 = createNew.LookupParameter("Shared Height");
                                            if (paramChecker2 != null)
                                            {
                                                double cabinetHeight = double.Parse(fridgeUpperCab);
                                                paramChecker2.Set(cabinetHeight/12);
                                            }
                                            // The model is regenerated after the height change and
                                            // before the instance switches type. The new type's
                                            // "CASK SKU Number" is then set to the same name.
                                            activeDocument.Regenerate();
                                            fridgeCabinet.ChangeTypeId(createNew.Id);
                                            Parameter paramChecker3 = createNew.LookupParameter("CASK SKU Number");
                                            if (paramChecker3 != null)
                                            {
                                                paramChecker3.Set(newElementName);
                                            }

                                        }
                                    }

                                }
                            }
                            else if (wallCabinets.Any())
                            {
                                //assume fridge here 
                                LocationPoint fridgeLocPoint = refrigerator.Location as LocationPoint;
                                // With no fridge cabinet, the nearest wall cabinet to the fridge
                                // is found in plan. Both points have Z set to 0, so mounting
                                // height does not add to the distance.
                                XYZ fridgeSimPoint = null;
                                if (fridgeLocPoint != null)
                                {
                                    fridgeSimPoint = new XYZ(fridgeLocPoint.Point.X, fridgeLocPoint.Point.Y, 0);
                                }

                                List<Tuple<double, FamilyInstance>> cabinetDistance = new List<Tuple<double, FamilyInstance>>();
                                // Only cabinets placed by a single point are measured. The
                                // distance is in feet between plan points.
                                foreach (FamilyInstance cabinet in wallCabinets)
                                {
                                    LocationPoint cabinetLocPoint = cabinet.Location as LocationPoint;
                                    if (cabinetLocPoint != null)
                                    {
                                        XYZ cabinetSimPoint = new XYZ(cabinetLocPoint.Point.X, cabinetLocPoint.Point.Y, 0);
                                        cabinetDistance.Add(new Tuple<double, FamilyInstance>(fridgeSimPoint.DistanceTo(cabinetSimPoint), cabinet));
                                    }
                                }
                                // Sorting by distance puts the nearest cabinet first. Only a
                                // cabinet closer than 2.5 ft (30 inches) is changed; otherwise
                                // "Fridge" goes to the no-cabinet list.
                                cabinetDistance = cabinetDistance.OrderBy(x => x.Item1).ToList();
                                FamilyInstance closeCabinet = cabinetDistance[0].Item2;
                                if (cabinetDistance[0].Item1 < 2.5)
                                {
                                    // The height text is compared with characters 3–4 of the
                                    // cabinet's type name. A match means the cabinet already has
                                    // the wanted height and stays as it is.
                                    if (closeCabinet.Name.Substring(3, 2) == fridgeUpperCab)
                                    {

                                    }
                                    else
                                    {


                                        // Wall cabinets use the "Width" and "Height" parameters
                                        // rather than the "Shared" ones used for the fridge
                                        // cabinet.
                                        Parameter fridgeCabWidthParam = closeCabinet.Symbol.LookupParameter("Width");
                                        string cabWidth = string.Empty;
                                        if (fridgeCabWidthParam != null)
                                        {
                                            cabWidth = (fridgeCabWidthParam.AsDouble() * 12d).ToString();
                                        }

                                        // Candidate types come from any family whose name contains
                                        // "Wall Cabinet - Double Doors", so a match may switch the
                                        // cabinet to a type of another such family.
                                        List<FamilySymbol> wallCabinetTypes = new FilteredElementCollector(activeDocument).OfCategory(BuiltInCategory.OST_Furniture).WhereElementIsElementType().Cast<FamilySymbol>().Where(x => x.FamilyName.Contains("Wall Cabinet - Double Doors")).ToList();
                                        if (wallCabinetTypes.Any(x => x.Name.Substring(3, 2) == fridgeUpperCab && x.Name.Substring(1,2) == cabWidth))
                                        {
                                            foreach (FamilySymbol type in wallCabinetTypes)
                                            {
                                                if (type.Name.Substring(3, 2) == fridgeUpperCab && type.Name.Substring(1,2) == cabWidth)
                                                {
                                                    closeCabinet.ChangeTypeId(type.Id);
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {

                                            Parameter paramChecker = closeCabinet.Symbol.LookupParameter("Width");
                                            if (paramChecker != null)
                                            {
                                                string cabWidth2 = (paramChecker.AsDouble() * 12).ToString();
                                                // Wall cabinet names carry no depth: width 30 and
                                                // height 15 give "W3015(EH)", which still puts the
                                                // width at characters 1–2 and the height at 3–4.
                                                string newElementName = $"W{cabWidth2}{fridgeUpperCab}(EH)";
                                                ElementType createNew = closeCabinet.Symbol.Duplicate(newElementName);
                                                Parameter paramChecker2 = createNew.LookupParameter("Height");
                                                if (paramChecker2 != null)
                                                {
                                                    double cabinetHeight = double.Parse(fridgeUpperCab);
                                                    paramChecker2.Set(cabinetHeight / 12);
                                                }
                                                // Same order as the fridge cabinet: set the copy's
                                                // height, regenerate, switch the instance, then
                                                // stamp "CASK SKU Number" with the new name.
                                                activeDocument.Regenerate();
                                                closeCabinet.ChangeTypeId(createNew.Id);
                                                Parameter paramChecker3 = createNew.LookupParameter("CASK SKU Number");
                                                if (paramChecker3 != null)
                                                {
                                                    paramChecker3.Set(newElementName);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Reached when the nearest wall cabinet is 2.5 ft or more from
                                    // the fridge.
                                    noUpperCabinetsMessage.AppendLine("Fridge");
                                }

                            }
                            else
                            {
                                // Reached when there is no fridge cabinet and no wall cabinets at
                                // all.
                                noUpperCabinetsMessage.AppendLine("Fridge");
                            }
                        }

                        // Validated after the fridge work, so bad microwave text still rolls back
                        // any fridge cabinet change made above.
                        if (microwaveUpperCab != string.Empty)
                        {
                            if (System.Text.RegularExpressions.Regex.IsMatch(microwaveUpperCab, @"^\d+$"))
                            {
                                //entrada es entero
                            }
                            else
                            {
                                TaskDialog.Show("TBR-4.1", "¡microwaveUpperCab must to be a number!");
                                t.RollBack();
                                return Result.Failed;
                            }
                        }

                        // Takes the first casework instance whose family contains "MICROWAVE", and
                        // the same for "RANGE HOOD". Both name tests are case-sensitive.
                        FamilyInstance microwave = new FilteredElementCollector(activeDocument).OfCategory(BuiltInCategory.OST_Casework).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(x => x.Symbol.FamilyName.Contains("MICROWAVE")).FirstOrDefault();
                        FamilyInstance rangeHood = new FilteredElementCollector(activeDocument).OfCategory(BuiltInCategory.OST_Casework).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(x => x.Symbol.FamilyName.Contains("RANGE HOOD")).FirstOrDefault();
                        

                        // The microwave height goes to the cabinet nearest the microwave. Only
                        // when there is no microwave is it applied near the range hood instead.
                        // With neither, a notice is shown and the command goes on. With an
                        // appliance but no wall cabinets, nothing happens and nothing is reported.
                        if (microwaveUpperCab != string.Empty)
                        {
                            if (microwave != null)
                            {
                                //existe microwave
                                if (wallCabinets.Any())
                                {
                                    LocationPoint microloLocPoint = microwave.Location as LocationPoint;
                                    XYZ microSimPoint = null;
                                    if (microloLocPoint != null)
                                    {
                                        microSimPoint = new XYZ(microloLocPoint.Point.X, microloLocPoint.Point.Y, 0);
                                    }

                                    List<Tuple<double, FamilyInstance>> cabinetDistance = new List<Tuple<double, FamilyInstance>>();
                                    foreach (FamilyInstance cabinet in wallCabinets)
                                    {
                                        LocationPoint loLocPoint = cabinet.Location as LocationPoint;
                                        // Cabinets are measured only when both the cabinet and the
                                        // microwave have a point location. Distances are between
                                        // plan points with Z set to 0.
                                        if (loLocPoint != null && microSimPoint != null)
                                        {
                                            XYZ cabinetSimPoint = new XYZ(loLocPoint.Point.X, loLocPoint.Point.Y, 0);
                                            cabinetDistance.Add(new Tuple<double, FamilyInstance>(microSimPoint.DistanceTo(cabinetSimPoint), cabinet));
                                        }
                                    }
                                    cabinetDistance = cabinetDistance.OrderBy(x => x.Item1).ToList();
                                    FamilyInstance closeCabinet = cabinetDistance[0].Item2;

                                    // The same 2.5 ft limit as the fridge applies. A farther
                                    // nearest cabinet adds "Microwave" to the no-cabinet list.
                                    if (cabinetDistance[0].Item1 < 2.5 )
                                    {
                                        // A matching height code at characters 3–4 means the
                                        // cabinet needs no change.
                                        if (closeCabinet.Name.Substring(3, 2) == microwaveUpperCab)
                                        {
                                        }
                                        else
                                        {
                                            
                                            Parameter cabinetWidthParam = closeCabinet.Symbol.LookupParameter("Width");
                                            string cabWidth = string.Empty;
                                            if (cabinetWidthParam != null)
                                            {
                                                cabWidth = (cabinetWidthParam.AsDouble() * 12).ToString();
                                            }

                                            // Same candidate search as the fridge's wall cabinet:
                                            // the width at characters 1–2 must equal the current
                                            // width in inches, and the height at 3–4 must equal
                                            // the wanted height.
                                            List<FamilySymbol> wallCabinetTypes = new FilteredElementCollector(activeDocument).OfCategory(BuiltInCategory.OST_Furniture).WhereElementIsElementType().Cast<FamilySymbol>().Where(x => x.FamilyName.Contains("Wall Cabinet - Double Doors")).ToList();
                                            if (wallCabinetTypes.Any(x => x.Name.Substring(3, 2) == microwaveUpperCab && x.Name.Substring(1, 2) == cabWidth))
                                            {
                                                foreach (FamilySymbol type in wallCabinetTypes)
                                                {
                                                    if (type.Name.Substring(3, 2) == microwaveUpperCab && type.Name.Substring(1, 2) == cabWidth)
                                                    {
                                                        closeCabinet.ChangeTypeId(type.Id);
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {

                                                Parameter paramChecker = closeCabinet.Symbol.LookupParameter("Width");
                                                if (paramChecker != null)
                                                {
                                                    string cabWidth2 = (paramChecker.AsDouble() * 12).ToString();
                                                    // E.g. a 30-inch-wide cabinet with microwave height
                                                    // 18 gets type "W3018(EH)".
                                                    string newElementName = $"W{cabWidth2}{microwaveUpperCab}(EH)";
                                                    ElementType createNew = closeCabinet.Symbol.Duplicate(newElementName);
                                                    Parameter paramChecker2 = createNew.LookupParameter("Height");
                                                    if (paramChecker2 != null)
                                                    {
                                                        double cabinetHeight = double.Parse(microwaveUpperCab);
                                                        paramChecker2.Set(cabinetHeight / 12);
                                                    }
                                                    activeDocument.Regenerate();
                                                    closeCabinet.ChangeTypeId(createNew.Id);
                                                    Parameter paramChecker3 = createNew.LookupParameter("CASK SKU Number");
                                                    if (paramChecker3 != null)
                                                    {
                                                        paramChecker3.Set(newElementName);
                                                    }
                                                }
                                            }
                                        }


                                    }
                                    else
                                    {
                                        // Reached when the nearest cabinet is too far from the
                                        // microwave.
                                        noUpperCabinetsMessage.AppendLine("Microwave");
                                    }




                                }
                            }
                            else if (rangeHood != null)
                            {
                                // Fallback: with no microwave modelled, the cabinet nearest the
                                // range hood takes the height from the microwave row (244).
                                if (wallCabinets.Any())
                                {
                                    LocationPoint rangeHoodLocPoint = rangeHood.Location as LocationPoint;
                                    XYZ rangeHoodSimPoint = null;
                                    if (rangeHoodLocPoint != null)
                                    {
                                        rangeHoodSimPoint = new XYZ(rangeHoodLocPoint.Point.X, rangeHoodLocPoint.Point.Y, 0);
                                    }

                                    List<Tuple<double, FamilyInstance>> cabinetDistance = new List<Tuple<double, FamilyInstance>>();
                                    foreach (FamilyInstance cabinet in wallCabinets)
                                    {
                                        LocationPoint loLocPoint = cabinet.Location as LocationPoint;
                                        if (loLocPoint != null && rangeHoodSimPoint != null)
                                        {
                                            XYZ cabinetSimPoint = new XYZ(loLocPoint.Point.X, loLocPoint.Point.Y, 0);
                                            cabinetDistance.Add(new Tuple<double, FamilyInstance>(rangeHoodSimPoint.DistanceTo(cabinetSimPoint), cabinet));
                                        }
                                    }
                                    cabinetDistance = cabinetDistance.OrderBy(x => x.Item1).ToList();
                                    FamilyInstance closeCabinet = cabinetDistance[0].Item2;

                                    if (cabinetDistance[0].Item1 < 2.5)
                                    {
                                        // Compared with microwaveUpperCab, since the range hood
                                        // has no height row of its own.
                                        if (closeCabinet.Name.Substring(3, 2) == microwaveUpperCab)
                                        {
                                        }
                                        else
                                        {

                                            Parameter cabinetWidthParam = closeCabinet.Symbol.LookupParameter("Width");
                                            string cabWidth = string.Empty;
                                            if (cabinetWidthParam != null)
                                            {
                                                cabWidth = (cabinetWidthParam.AsDouble() * 12).ToString();
                                            }

                                            List<FamilySymbol> wallCabinetTypes = new FilteredElementCollector(activeDocument).OfCategory(BuiltInCategory.OST_Furniture).WhereElementIsElementType().Cast<FamilySymbol>().Where(x => x.FamilyName.Contains("Wall Cabinet - Double Doors")).ToList();
                                            if (wallCabinetTypes.Any(x => x.Name.Substring(3, 2) == microwaveUpperCab && x.Name.Substring(1, 2) == cabWidth))
                                            {
                                                foreach (FamilySymbol type in wallCabinetTypes)
                                                {
                                                    if (type.Name.Substring(3, 2) == microwaveUpperCab && type.Name.Substring(1, 2) == cabWidth)
                                                    {
                                                        closeCabinet.ChangeTypeId(type.Id);
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {

                                                Parameter paramChecker = closeCabinet.Symbol.LookupParameter("Width");
                                                if (paramChecker != null)
                                                {
                                                    string cabWidth2 = (paramChecker.AsDouble() * 12).ToString();
                                                    // Also named from the microwave height, e.g.
                                                    // "W3018(EH)" for a 30-inch cabinet and height 18.
                                                    string newElementName = $"W{cabWidth2}{microwaveUpperCab}(EH)";
                                                    ElementType createNew = closeCabinet.Symbol.Duplicate(newElementName);
                                                    Parameter paramChecker2 = createNew.LookupParameter("Height");
                                                    if (paramChecker2 != null)
                                                    {
                                                        double cabinetHeight = double.Parse(microwaveUpperCab);
                                                        paramChecker2.Set(cabinetHeight / 12);
                                                    }
                                                    activeDocument.Regenerate();
                                                    closeCabinet.ChangeTypeId(createNew.Id);
                                                    Parameter paramChecker3 = createNew.LookupParameter("CASK SKU Number");
                                                    if (paramChecker3 != null)
                                                    {
                                                        paramChecker3.Set(newElementName);
                                                    }
                                                }
                                            }
                                        }


                                    }
                                    else
                                    {
                                        // Reached when the nearest cabinet is too far from the
                                        // range hood.
                                        noUpperCabinetsMessage.AppendLine("Rangehood");
                                    }




                                }
                            } else
                            {
                                // This is only a notice: nothing is rolled back and the sink step
                                // still runs.
                                TaskDialog.Show("TBR-11", "There is not modelled a microwave nor a rangehood");
                            }
                        }

                        // Validated after the microwave work, so bad sink text also rolls back the
                        // fridge and microwave changes.
                        if (sinkUpperCab != string.Empty)
                        {
                            if (System.Text.RegularExpressions.Regex.IsMatch(sinkUpperCab, @"^\d+$"))
                            {
                                //entrada es entero
                            }
                            else
                            {
                                TaskDialog.Show("TBR-4.1", "¡sinkUpperCab must to be a number!");
                                t.RollBack();
                                return Result.Failed;
                            }
                        }

                        // The kitchen sink is the first plumbing fixture whose family is exactly
                        // "F01" or "F02".
                        FamilyInstance kitchenSink = new FilteredElementCollector(activeDocument).OfCategory(BuiltInCategory.OST_PlumbingFixtures).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(x => x.Symbol.FamilyName == "F01" || x.Symbol.FamilyName == "F02").FirstOrDefault();
                        if (sinkUpperCab != string.Empty)
                        {
                            if (kitchenSink != null)
                            {
                                //existe lavaplatos
                                if (wallCabinets.Any())
                                {
                                    // Same nearest-cabinet search as the microwave, measured from
                                    // the sink's plan point.
                                    LocationPoint sinkLocPoint = kitchenSink.Location as LocationPoint;
                                    XYZ sinkSimPoint = null;
                                    if (sinkLocPoint != null)
                                    {
                                        sinkSimPoint = new XYZ(sinkLocPoint.Point.X, sinkLocPoint.Point.Y, 0);
                                    }

                                    List<Tuple<double, FamilyInstance>> cabinetDistance = new List<Tuple<double, FamilyInstance>>();
                                    foreach (FamilyInstance cabinet in wallCabinets)
                                    {
                                        LocationPoint loLocPoint = cabinet.Location as LocationPoint;
                                        if (loLocPoint != null && sinkSimPoint != null)
                                        {
                                            XYZ cabinetSimPoint = new XYZ(loLocPoint.Point.X, loLocPoint.Point.Y, 0);
                                            cabinetDistance.Add(new Tuple<double, FamilyInstance>(sinkSimPoint.DistanceTo(cabinetSimPoint), cabinet));
                                        }
                                    }
                                    cabinetDistance = cabinetDistance.OrderBy(x => x.Item1).ToList();
                                    FamilyInstance closeCabinet = cabinetDistance[0].Item2;

                                    // The same 2.5 ft limit applies. A farther nearest cabinet
                                    // adds "Faucet/Sink" to the no-cabinet list.
                                    if (cabinetDistance[0].Item1 < 2.5)
                                    {
                                        if (closeCabinet.Name.Substring(3, 2) == sinkUpperCab)
                                        {
                                        }
                                        else
                                        {
                                            Parameter cabinetWidthParam = closeCabinet.Symbol.LookupParameter("Width");
                                            string cabWidth = string.Empty;
                                            if (cabinetWidthParam != null)
                                            {
                                                cabWidth = (cabinetWidthParam.AsDouble() * 12).ToString();
                                            }

                                            List<FamilySymbol> wallCabinetTypes = new FilteredElementCollector(activeDocument).OfCategory(BuiltInCategory.OST_Furniture).WhereElementIsElementType().Cast<FamilySymbol>().Where(x => x.FamilyName.Contains("Wall Cabinet - Double Doors")).ToList();
                                            if (wallCabinetTypes.Any(x => x.Name.Substring(3, 2) == sinkUpperCab && x.Name.Substring(1, 2) == cabWidth))
                                            {
                                                foreach (FamilySymbol type in wallCabinetTypes)
                                                {
                                                    if (type.Name.Substring(3, 2) == sinkUpperCab && type.Name.Substring(1, 2) == cabWidth)
                                                    {
                                                        closeCabinet.ChangeTypeId(type.Id);
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {

                                                Parameter paramChecker = closeCabinet.Symbol.LookupParameter("Width");
                                                if (paramChecker != null)
                                                {
                                                    string cabWidth2 = (paramChecker.AsDouble() * 12).ToString();
                                                    // E.g. a 36-inch-wide cabinet with sink height 12
                                                    // gets type "W3612(EH)".
                                                    string newElementName = $"W{cabWidth2}{sinkUpperCab}(EH)";
                                                    ElementType createNew = closeCabinet.Symbol.Duplicate(newElementName);

                                                    Parameter paramChecker2 = createNew.LookupParameter("Height");
                                                    if (paramChecker2 != null)
                                                    {
                                                        double cabinetHeight = double.Parse(sinkUpperCab);
                                                        paramChecker2.Set(cabinetHeight / 12);
                                                    }
                                                    activeDocument.Regenerate();
                                                    closeCabinet.ChangeTypeId(createNew.Id);
                                                    Parameter paramChecker3 = createNew.LookupParameter("CASK SKU Number");
                                                    if (paramChecker3 != null)
                                                    {
                                                        paramChecker3.Set(newElementName);
                                                    }
                                                }
                                            }
                                        }


                                    }
                                    else
                                    {
                                        noUpperCabinetsMessage.AppendLine("Faucet/Sink");
                                    }




                                }
                            } else
                            {
                                // This is only a notice, and the kitchen section ends without
                                // rolling back.
                                TaskDialog.Show("TBR-11", "There is not modelled a Faucet/sink");
                            }
                        }

                    }

                }
                #endregion Kitchen measures and upper cabinets positions


                #region Wall Finish for showers placements
                // Works per bath room, using the three-entry lists read from rows 320 to 349.
                if (receiveWallF)
                {
                    // Tub and shower instances are told apart by exact family name. Other plumbing
                    // fixtures are ignored here.
                    List<FamilyInstance> tubFamilys = new FilteredElementCollector(activeDocument).OfCategory(BuiltInCategory.OST_PlumbingFixtures).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(x => x.Symbol.FamilyName == "TB-PLUM-Tub").ToList();
                    List<FamilyInstance> showerFamilys = new FilteredElementCollector(activeDocument).OfCategory(BuiltInCategory.OST_PlumbingFixtures).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(x => x.Symbol.FamilyName == "TB-PLUM-Shower").ToList();
                    // Every located room is checked, not only rooms on paired levels.
                    foreach (SpatialElement space in spaces)
                    {
                        Autodesk.Revit.DB.Architecture.Room room = space as Autodesk.Revit.DB.Architecture.Room;
                        if (room != null)
                        {
                            Parameter roomNameParam = room.get_Parameter(BuiltInParameter.ROOM_NAME);
                            if (roomNameParam != null)
                            {
                                string roomString = roomNameParam.AsString();

                                // Only the exact names "BATH 1", "BATH 2" and "BATH 3" are
                                // handled; an unnumbered "BATH" is not normalized here. The number
                                // picks index 0, 1 or 2 into the per-bath lists, e.g. "BATH 3"
                                // reads rows 340 to 349.
                                if (roomString == "BATH 1" || roomString == "BATH 2" || roomString == "BATH 3")
                                {
                                    int index = 0;
                                    if (roomString == "BATH 1")
                                    {
                                        index = 0;
                                    }
                                    else if (roomString =="BATH 2")
                                    {
                                        index = 1;
                                    }
                                    else if (roomString =="BATH 3")
                                    {
                                        index = 2;
                                    }

                                    

                                    // At most one tub and one shower are taken per room: the first
                                    // of each whose solid centroid isElementInsideRoom accepts for
                                    // this room. Fixtures without a solid are skipped.
                                    FamilyInstance bathTub = null;
                                    FamilyInstance showerTub = null;
                                    if (tubFamilys.Any())
                                    {
                                        foreach (FamilyInstance bath in tubFamilys)
                                        {
                                            Solid solid = quariTorUtilities.getSolidFromElement(bath);
                                            if (solid != null)
                                            {
                                                if (quariTorUtilities.isElementInsideRoom(room, solid.ComputeCentroid()))
                                                {
                                                    bathTub = bath;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    if (showerFamilys.Any())
                                    {
                                        foreach (FamilyInstance shower in showerFamilys)
                                        {
                                            // The same first-match search, this time for a shower.
                                            Solid solid = quariTorUtilities.getSolidFromElement(shower);
                                            if (solid != null)
                                            {
                                                if (quariTorUtilities.isElementInsideRoom(room, solid.ComputeCentroid()))
                                                {
                                                    showerTub = shower;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    if (bathTub != null)
                                    {
                                        // A tub with no tub data but some shower data is switched
                                        // to the first shower type. It is then re-read as the
                                        // shower and dropped as the tub, so the shower branch
                                        // below treats it as the shower.
                                        if (bathTubWallFinishes[index] == string.Empty && bathTubFinishDepths[index] == string.Empty && bathTubFinishHeights[index] == string.Empty && bathTubFinishWidths[index] == string.Empty)
                                        {
                                            if (showerWallFinishes[index] != string.Empty || showerFinishTypes[index] != string.Empty || showerFinishHeights[index] != string.Empty || showerFinishWidths[index] != string.Empty || showerFinishDepths[index] != string.Empty || showerDoors[index] != string.Empty)
                                            {
                                                // The first type of family "TB-PLUM-Shower" is used.
                                                // If that family has no type loaded, the tub is left
                                                // as it is and stays the tub.
                                                FamilySymbol finalShowerFamily = new FilteredElementCollector(activeDocument).OfCategory(BuiltInCategory.OST_PlumbingFixtures).WhereElementIsElementType().Cast<FamilySymbol>().Where(x => x.FamilyName == "TB-PLUM-Shower").FirstOrDefault();
                                                if (finalShowerFamily != null)
                                                {
                                                    bathTub.ChangeTypeId(finalShowerFamily.Id);
                                                    // Re-reading the element by Id after the type change
                                                    // gives the reference used as the shower from here
                                                    // on.
                                                    showerTub = activeDocument.GetElement(bathTub.Id) as FamilyInstance;
                                                    bathTub = null;
                                                }
                                            }
                                        }
                                    }

                                    // This is the reverse swap. A shower with no shower data but
                                    // some tub data is switched to the first "TB-PLUM-Tub" type
                                    // and re-read as the tub. showerTub keeps its reference, but
                                    // the tub branch below runs first, so the shower branch is
                                    // skipped for this room.
                                    if (showerTub != null)
                                    {
                                        if (showerWallFinishes[index] == string.Empty && showerFinishTypes[index] == string.Empty && showerFinishHeights[index] == string.Empty && showerFinishWidths[index] == string.Empty && showerFinishDepths[index] == string.Empty && showerDoors[index] == string.Empty)
                                        {
                                            if (bathTubWallFinishes[index] != string.Empty || bathTubFinishDepths[index] != string.Empty || bathTubFinishHeights[index] != string.Empty ||  bathTubFinishWidths[index] != string.Empty)
                                            {
                                                FamilySymbol finalTubFamily = new FilteredElementCollector(activeDocument).OfCategory(BuiltInCategory.OST_PlumbingFixtures).WhereElementIsElementType().Cast<FamilySymbol>().Where(x => x.FamilyName == "TB-PLUM-Tub").FirstOrDefault();
                                                if (finalTubFamily != null)
                                                {
                                                    showerTub.ChangeTypeId(finalTubFamily.Id);
                                                    bathTub = activeDocument.GetElement(showerTub.Id) as FamilyInstance;
                                                }
                                            }
                                        }
                                    }

                                    // When a room has both a tub and a shower, only the tub is
                                    // handled, because the shower branch is an else.
                                    if (bathTub != null)
                                    {
                                        // A tub whose type name already contains both the finish
                                        // text and the depth text keeps its type.
                                        if (bathTub.Name.Contains(bathTubWallFinishes[index]) && bathTub.Name.Contains(bathTubFinishDepths[index]))
                                        {

                                        }
                                        else
                                        {
                                            // Otherwise the first plumbing fixture type of any
                                            // family whose name contains both texts is used, and
                                            // the model is regenerated before the tub's parameters
                                            // are read. With no such type, the tub keeps its own.
                                            FamilySymbol finalBathTypeFamily = new FilteredElementCollector(activeDocument).OfCategory(BuiltInCategory.OST_PlumbingFixtures).WhereElementIsElementType().Cast<FamilySymbol>().Where(x => x.Name.Contains(bathTubWallFinishes[index]) && x.Name.Contains(bathTubFinishDepths[index])).FirstOrDefault();
                                            if (finalBathTypeFamily != null)
                                            {
                                                bathTub.ChangeTypeId(finalBathTypeFamily.Id);
                                                activeDocument.Regenerate();

                                            }
                                        }


                                        // Height is an instance parameter ("Surround Height"), so
                                        // it is set in place, e.g. "60" gives 5 ft. Width is a
                                        // type parameter and needs a type of its own below.
                                        if (bathTubFinishHeights[index] != string.Empty)
                                        {
                                            if (System.Text.RegularExpressions.Regex.IsMatch(bathTubFinishHeights[index], @"^\d+$"))
                                            {
                                                //entrada es entero
                                                Parameter bathHeight = bathTub.LookupParameter("Surround Height");
                                                if (bathHeight != null)
                                                {
                                                    // Converts inches to feet, as for every other size
                                                    // read from the sheet.
                                                    bathHeight.Set(double.Parse(bathTubFinishHeights[index])/12);
                                                }
                                            }
                                            else
                                            {
                                                TaskDialog.Show("TBR-07", "¡bath tub height must be a number value!");
                                                t.RollBack();
                                                return Result.Failed;
                                            }
                                        }
                                        if (bathTubFinishWidths[index] != string.Empty)
                                        {
                                            if (System.Text.RegularExpressions.Regex.IsMatch(bathTubFinishWidths[index], @"^\d+$"))
                                            {
                                                //entrada es entero
                                                Parameter widthParam = bathTub.Symbol.LookupParameter("Width");
                                                // Both the width and the depth must exist on the
                                                // tub's type. The depth is used only in the new type
                                                // name.
                                                Parameter depthParam = bathTub.Symbol.LookupParameter("Depth");
                                                if (widthParam != null && depthParam != null)
                                                {
                                                    double currentWidth= widthParam.AsDouble()*12;
                                                    double currentDepth = depthParam.AsDouble()*12;
                                                    // If the type's width already equals the requested
                                                    // inches, continue moves to the next room. This also
                                                    // ends this room's work, since nothing follows in
                                                    // its branch.
                                                    if (currentWidth == double.Parse(bathTubFinishWidths[index]))
                                                    {
                                                        continue;
                                                    }

                                                    // The name joins the depth text, the finish text,
                                                    // the current depth in inches and the requested
                                                    // width, e.g. ending "- 30\" x 60\"" for a 30-inch
                                                    // depth and 60-inch width. Because the type is
                                                    // duplicated, other tubs of the old type keep their
                                                    // width.
                                                    string newTypeName = $"{bathTubFinishDepths[index]} - {bathTubWallFinishes[index]} - {currentDepth}\" x {bathTubFinishWidths[index]}\"";
                                                    ElementType duplicateBathType = bathTub.Symbol.Duplicate(newTypeName);
                                                    bathTub.ChangeTypeId(duplicateBathType.Id);
                                                    // Regenerating after the type change lets
                                                    // bathTub.Symbol return the new type before its
                                                    // width is set.
                                                    activeDocument.Regenerate();
                                                    Parameter widthParam2 = bathTub.Symbol.LookupParameter("Width");
                                                    if (widthParam2 != null)
                                                    {
                                                        widthParam2.Set(double.Parse(bathTubFinishWidths[index]) / 12);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                TaskDialog.Show("TBR-07", "¡bath tub width must be a number value!");
                                                t.RollBack();
                                                return Result.Failed;
                                            }
                                        }
                                    }else if (showerTub !=null)
                                    {
                                        // Shower options are yes/no parameters written as 1 or 0.
                                        // "Surround" sets "Shower Surround" to 1, "Tile" sets it
                                        // to 0, and other text leaves it unchanged.
                                        if (showerWallFinishes[index] != string.Empty)
                                        {
                                            Parameter showerFinish = showerTub.LookupParameter("Shower Surround");
                                            if (showerWallFinishes[index] == "Surround")
                                            {
                                                if (showerFinish != null)
                                                {
                                                    showerFinish.Set(1);
                                                }
                                            }else if (showerWallFinishes[index] == "Tile")
                                            {
                                                if (showerFinish != null)
                                                {
                                                    showerFinish.Set(0);
                                                }
                                            }
                                        }
                                        // Same rule for "Shower Pan": "Shower Pan" gives 1 and
                                        // "Tile" gives 0.
                                        if (showerFinishTypes[index] != string.Empty)
                                        {
                                            Parameter showerPan = showerTub.LookupParameter("Shower Pan");
                                            if (showerFinishTypes[index] == "Shower Pan")
                                            {
                                                if (showerPan != null)
                                                {
                                                    showerPan.Set(1);
                                                }
                                            }
                                            else if (showerFinishTypes[index] == "Tile")
                                            {
                                                if (showerPan != null)
                                                {
                                                    showerPan.Set(0);
                                                }
                                            }
                                        }
                                        // Height, width and depth must be whole inches, and the
                                        // parameter must exist on the shower instance. Either
                                        // failure shows the same message and rolls back.
                                        if (showerFinishHeights[index] != string.Empty)
                                        {
                                            Parameter showerHeight = showerTub.LookupParameter("Surround Height");
                                            if (System.Text.RegularExpressions.Regex.IsMatch(showerFinishHeights[index], @"^\d+$") && showerHeight != null)
                                            {
                                                showerHeight.Set(double.Parse(showerFinishHeights[index])/12);
                                            }
                                            else
                                            {
                                                TaskDialog.Show("TBR-08", "showerFinishHeights must to be a number!");
                                                t.RollBack();
                                                return Result.Failed;
                                            }
                                        }
                                        if (showerFinishWidths[index] != string.Empty)
                                        {
                                            // Unlike the tub, the shower's width and depth are set
                                            // on the instance, so no type is duplicated; e.g. "36"
                                            // sets 3 ft.
                                            Parameter showerWidth = showerTub.LookupParameter("Width");
                                            if (System.Text.RegularExpressions.Regex.IsMatch(showerFinishWidths[index], @"^\d+$") && showerWidth != null)
                                            {
                                                showerWidth.Set(double.Parse(showerFinishWidths[index])/12);
                                            }
                                            else
                                            {
                                                TaskDialog.Show("TBR-08", "showerFinishWidths must to be a number!");
                                                t.RollBack();
                                                return Result.Failed;
                                            }

                                        }
                                        if (showerFinishDepths[index] != string.Empty)
                                        {
                                            // Same rule for depth, e.g. "48" sets 4 ft.
                                            Parameter showerDepth = showerTub.LookupParameter("Depth");
                                            if (System.Text.RegularExpressions.Regex.IsMatch(showerFinishDepths[index], @"^\d+$") && showerDepth != null)
                                            {
                                                showerDepth.Set(double.Parse(showerFinishDepths[index])/12);
                                            }
                                            else
                                            {
                                                TaskDialog.Show("TBR-08", "showerFinishDepths must to be a number!");
                                                t.RollBack();
                                                return Result.Failed;
                                            }
                                        }

                                        // The door flag is exact: "Y" sets 1, "N" sets 0, and
                                        // lower case or other text leaves it unchanged.
                                        if (showerDoors[index] != string.Empty)
                                        {
                                            Parameter showerDoor = showerTub.LookupParameter("Shower Door");
                                            if (showerDoors[index] == "Y")
                                            {
                                                if (showerDoor != null)
                                                {
                                                    showerDoor.Set(1);
                                                }
                                            }
                                            else if (showerDoors[index] == "N")
                                            {
                                                if (showerDoor != null)
                                                {
                                                    showerDoor.Set(0);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                #endregion Wall Finish for showers placements
                
               

                #region final messages 

                // The summary appears only when at least one of the three builders has text. The
                // no-cabinet list gets its heading only when it has entries.
                if (warningMessage.Length !=0 || vaultedCeilingMessage.Length !=0 || noUpperCabinetsMessage.Length != 0)
                {
                    StringBuilder message1 = new StringBuilder();
                    if (noUpperCabinetsMessage.Length != 0)
                    {
                        // The three texts are joined with line breaks, so an empty part leaves a
                        // blank line.
                        TaskDialog.Show("TB-Notifications", warningMessage + "\n"+ vaultedCeilingMessage +"\nThere are no upper cabinets above: \n" +noUpperCabinetsMessage);

                    }
                    else
                    {
                        TaskDialog.Show("TB-Notifications", warningMessage + "\n" + vaultedCeilingMessage + "\n");
                    }
                }

                #endregion final messages 

                // Reached only when no step returned early. Committing here makes every change of
                // the run permanent at once.
                t.Commit();
                return Result.Succeeded;
            }
        }
    }
}
