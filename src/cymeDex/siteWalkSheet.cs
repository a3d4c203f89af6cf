/*
 * Rebuilds a site walk sheet on the active Revit view inside a single transaction named
 * "SiteWalkSheet". It removes any earlier title block and its family, loads a title-block family
 * file from a folder derived from the add-in's location, places it at the origin, and resets the
 * view's and the title block's parameters to zero or empty. It deletes unplaced rooms and old
 * checkbox annotations, then places a generated checkbox family beside the room schedule shown on
 * the view. Next it reads the project's column from an Excel workbook the user picks and copies
 * marks, counts and labels into those parameters. Finally, helper methods populate the checkbox
 * and room data, and the view's viewports get walk-sheet view templates chosen by view kind and
 * name. Every early exit rolls the transaction back, except cancelling the file dialog, which
 * commits what was done so far.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using utilities;

namespace cymeDex
{
    /// <summary>
    /// Manual transaction mode leaves opening and closing the transaction to the command itself,
    /// which it does with the Transaction started below.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class siteWalkSheet : IExternalCommand
    {
        /// <summary>
        /// Entry point Revit calls for the command. Every return statement gives Succeeded,
        /// including the ones taken after an error dialog and a rollback. An exception inside the
        /// Excel block is rethrown after cleanup and rollback, so Revit sees it instead of a
        /// result.
        /// </summary>
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData,
          ref string message, Autodesk.Revit.DB.ElementSet elements)
        {

            #region preparing globals
            // The document, UI document and active view are captured once. The title-block cleanup
            // and placement, the checkbox cleanup, the schedule instance search and the viewport
            // loop all work on this one view.
            Autodesk.Revit.DB.Document doc = commandData.Application.ActiveUIDocument.Document;
            Autodesk.Revit.UI.UIDocument aUIdoc = commandData.Application.ActiveUIDocument;
            Autodesk.Revit.DB.View activeView = doc.ActiveView;

            // The project number is the value searched for in row 2 of the workbook. It selects
            // which block of columns holds this project's data.
            ProjectInfo projInfo = doc.ProjectInformation;
            string projNumber = projInfo.Number;

            // Starts from the folder of the running add-in assembly to find the title-block file
            // relative to it.
            string path = Assembly.GetExecutingAssembly().Location;
            string folderPath = System.IO.Path.GetDirectoryName(path);

            // IndexOf("Sources", 7) looks for "Sources" from the eighth character on, and Remove
            // cuts everything from that point. For example, X\Sources\bin becomes X\, so the file
            // is looked for under X\Utilities\SiteWalkSheetUtils. If "Sources" does not occur
            // there, IndexOf gives -1 and Remove throws before the transaction starts.
            folderPath = folderPath.Remove(folderPath.IndexOf("Sources", "Sources".Length));

            // Built by plain concatenation, so folderPath must still end with a separator after
            // the cut above. It does when "Sources" follows a backslash.
            string titleBlockLocationPath = folderPath + @"Utilities\SiteWalkSheetUtils\QuariTorWalkSheetTitleBlock.rfa";


            // utility methods class
            quariTorUtilitiesS util = new quariTorUtilitiesS();
            // Handed to LoadFamily below as its load-options object.
            FamilyLoadSettings loadOpts = new FamilyLoadSettings();


            #endregion

            // All model changes below belong to this transaction. Each exit path either commits it
            // or rolls it back, so a failed run leaves the document as it was.
            Transaction t = new Transaction(doc, "SiteWalkSheet");
            t.Start();

            #region GENERAL PARAMETER CHECK
            //stand alone method to find or create Parameters
            util.createShareParameters(doc);
            #endregion

            #region TITLE BLOCK CHECK

            // deleting old titleBlock if exist
            List<Element> oldTitleBlocks = new FilteredElementCollector(doc, doc.ActiveView.Id).OfClass(typeof(FamilyInstance)).Where(x => x.Category.Name == "Title Blocks").ToList();
            // Removes every title-block instance placed in the active view, matched by category
            // name. Only the instance created below then sits on the view.
            if (oldTitleBlocks.Any<Element>())
            {
                foreach (Element fInst in oldTitleBlocks)
                {
                    doc.Delete(fInst.Id);
                }
            }

            // Finds family types named like the walk-sheet title block anywhere in the document.
            // Only the family of the first match is deleted. Deleting a family also removes its
            // types and all of its instances, so the load below starts from the file on disk.
            List<Element> xfamily = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Where(x => x.Name == "QuariTorWalkSheetTitleBlock").ToList();
            if (xfamily.Any<Element>())
            {
                FamilySymbol Fs = xfamily[0] as FamilySymbol;
                if (Fs != null)
                {
                    // Fs can only be null here if the first match is not a FamilySymbol, in which
                    // case nothing is deleted.
                    doc.Delete(Fs.Family.Id);
                }
            }



            // Loading the family to the doc
            #region loading family
            Family xFam = null;
            FamilySymbol FSfor = null;

            // A missing or unreadable file throws here. The catch shows a warning, rolls back the
            // parameter creation and deletions made so far, and returns. If LoadFamily returns
            // without a family, xFam stays null and the run ends in the final else branch with a
            // rollback.
            try
            {
                doc.LoadFamily(titleBlockLocationPath, loadOpts, out xFam);
            }
            catch { Autodesk.Revit.UI.TaskDialog.Show("QuariTor Warning", "Not found QuariTorWalkSheetTitleBlock.rfa file, make sure it's in the right location path");  t.RollBack(); return Autodesk.Revit.UI.Result.Succeeded; }

            if (xFam != null)
            {
                // Only the first type of the loaded family is used. FirstOrDefault gives null for
                // a family with no types, which leaves FSfor null.
                ElementId FamilySymbolID = xFam.GetFamilySymbolIds().FirstOrDefault<ElementId>();
                if (FamilySymbolID != null)
                {
                    FSfor = doc.GetElement(FamilySymbolID) as FamilySymbol;
                    // A type must be active before Revit lets an instance of it be placed. The
                    // Regenerate after it brings the document up to date before placement.
                    FSfor.Activate();
                }
            }

            doc.Regenerate();


            #endregion

            #region load family instance
            FamilyInstance fTitleBlockInst = null;
            // The title block goes at the sheet origin as a view-specific instance of the active
            // view. If no type was found, fTitleBlockInst stays null and the whole body below is
            // skipped in favour of a rollback.
            if (FSfor != null)
            {
                fTitleBlockInst = doc.Create.NewFamilyInstance(new XYZ(0, 0, 0), FSfor, activeView);
            }

            #endregion
            #endregion

            #region preparing secondary parameters
            // Parameters on the active view itself, looked up by name. LookupParameter gives null
            // when the view has no parameter of that name. Each family of items comes in three
            // slots: the plain name, then suffix 1, then suffix 2.
            Autodesk.Revit.DB.Parameter param_O1 = activeView.LookupParameter("Outlet (H) Bath");
            Autodesk.Revit.DB.Parameter param_O2 = activeView.LookupParameter("Outlet (H) Bath1");
            Autodesk.Revit.DB.Parameter param_O3 = activeView.LookupParameter("Outlet (H) Bath2");

            Autodesk.Revit.DB.Parameter param_M1 = activeView.LookupParameter("Mirror (H) Bath");
            Autodesk.Revit.DB.Parameter param_M2 = activeView.LookupParameter("Mirror (H) Bath1");
            Autodesk.Revit.DB.Parameter param_M3 = activeView.LookupParameter("Mirror (H) Bath2");

            Autodesk.Revit.DB.Parameter param_TBTile_1 = activeView.LookupParameter("Tub Tile (H) Bath");
            Autodesk.Revit.DB.Parameter param_TBTile_2 = activeView.LookupParameter("Tub Tile (H) Bath1");
            Autodesk.Revit.DB.Parameter param_TBTile_3 = activeView.LookupParameter("Tub Tile (H) Bath2");

            Autodesk.Revit.DB.Parameter param_SHTile_1 = activeView.LookupParameter("Shower Tile (H) Bath");
            Autodesk.Revit.DB.Parameter param_SHTile_2 = activeView.LookupParameter("Shower Tile (H) Bath1");
            Autodesk.Revit.DB.Parameter param_SHTile_3 = activeView.LookupParameter("Shower Tile (H) Bath2");

            Autodesk.Revit.DB.Parameter param_TBar18_1 = activeView.LookupParameter("Towel Bar 18 (QTY) Bath");
            Autodesk.Revit.DB.Parameter param_TBar18_2 = activeView.LookupParameter("Towel Bar 18 (QTY) Bath1");
            Autodesk.Revit.DB.Parameter param_TBar18_3 = activeView.LookupParameter("Towel Bar 18 (QTY) Bath2");

            Autodesk.Revit.DB.Parameter param_TBar24_1 = activeView.LookupParameter("Towel Bar 24 (QTY) Bath");
            Autodesk.Revit.DB.Parameter param_TBar24_2 = activeView.LookupParameter("Towel Bar 24 (QTY) Bath1");
            Autodesk.Revit.DB.Parameter param_TBar24_3 = activeView.LookupParameter("Towel Bar 24 (QTY) Bath2");

            Autodesk.Revit.DB.Parameter param_TR_1 = activeView.LookupParameter("Towel Ring (QTY) Bath");
            Autodesk.Revit.DB.Parameter param_TR_2 = activeView.LookupParameter("Towel Ring (QTY) Bath1");
            Autodesk.Revit.DB.Parameter param_TR_3 = activeView.LookupParameter("Towel Ring (QTY) Bath2");

            Autodesk.Revit.DB.Parameter param_RH_1 = activeView.LookupParameter("Robe Hook (QTY) Bath");
            Autodesk.Revit.DB.Parameter param_RH_2 = activeView.LookupParameter("Robe Hook (QTY) Bath1");
            Autodesk.Revit.DB.Parameter param_RH_3 = activeView.LookupParameter("Robe Hook (QTY) Bath2");

            // Text parameter that later receives the third bathroom's row 53 value from the
            // workbook.
            Autodesk.Revit.DB.Parameter param_BM = activeView.LookupParameter("bath3");
            #endregion
            #region kitchen secondary
            // Kitchen values on the view. These three are only reset, as a group, further down.
            Autodesk.Revit.DB.Parameter param_KR_W = activeView.LookupParameter("Refrigerator W");
            Autodesk.Revit.DB.Parameter param_KR_H = activeView.LookupParameter("Refrigerator H");
            Autodesk.Revit.DB.Parameter param_KSDrop = activeView.LookupParameter("Soffit Drop (H)");
            #endregion
            #region general secondary
            // General electrical and finish counts on the view. Most are reset to 0 below and then
            // overwritten with integer counts read from the workbook.
            Autodesk.Revit.DB.Parameter param_gOl_Single = activeView.LookupParameter("Single Gang Outlet");
            Autodesk.Revit.DB.Parameter param_gOl_Double = activeView.LookupParameter("Double Gang Outlet");
            Autodesk.Revit.DB.Parameter param_gOl_Triple = activeView.LookupParameter("Triple Gang Outlet");
            Autodesk.Revit.DB.Parameter param_gGFCI = activeView.LookupParameter("GFCI");
            Autodesk.Revit.DB.Parameter param_gUSBOl = activeView.LookupParameter("USB Outlet");
            Autodesk.Revit.DB.Parameter param_gSwitch_1 = activeView.LookupParameter("1 Gang Switch");
            Autodesk.Revit.DB.Parameter param_gSwitch_2 = activeView.LookupParameter("2 Gang Switch");
            Autodesk.Revit.DB.Parameter param_gSwitch_3 = activeView.LookupParameter("3 Gang Switch");
            Autodesk.Revit.DB.Parameter param_gCable_Jack = activeView.LookupParameter("Cable Jack");
            Autodesk.Revit.DB.Parameter param_gTel_Jack = activeView.LookupParameter("Phone Jack");
            Autodesk.Revit.DB.Parameter param_gData_Jack = activeView.LookupParameter("Data Jack");
            Autodesk.Revit.DB.Parameter param_gBlank_Wall = activeView.LookupParameter("Blk. Plate (Wall)");
            Autodesk.Revit.DB.Parameter param_gCombo_Sw_Ol = activeView.LookupParameter("Combo Sw-Outl.");
            Autodesk.Revit.DB.Parameter param_gCombo_Sw_Ol_Dimm = activeView.LookupParameter("Combo Sw-Dimm.");
            Autodesk.Revit.DB.Parameter param_gTel_Jack_Wallhung = activeView.LookupParameter("Wall Hung Ph. Jack");
            Autodesk.Revit.DB.Parameter param_gElecOption1 = activeView.LookupParameter("elecOption1");
            Autodesk.Revit.DB.Parameter param_gElecOption2 = activeView.LookupParameter("elecOption2");
            Autodesk.Revit.DB.Parameter param_gElecOption3 = activeView.LookupParameter("elecOption3");
            Autodesk.Revit.DB.Parameter param_gOp1Val = activeView.LookupParameter("option1Value");
            Autodesk.Revit.DB.Parameter param_gOp2Val = activeView.LookupParameter("option2Value");
            Autodesk.Revit.DB.Parameter param_gOp3Val = activeView.LookupParameter("option3Value");
            Autodesk.Revit.DB.Parameter param_gSmokeD = activeView.LookupParameter("smokeDQt");
            Autodesk.Revit.DB.Parameter param_gBH = activeView.LookupParameter("Blinds (Horizontal)");
            Autodesk.Revit.DB.Parameter param_gBV = activeView.LookupParameter("Blinds (Vertical)");
            Autodesk.Revit.DB.Parameter param_gHVAC = activeView.LookupParameter("HVAC Grilles");

            // Free-text labels for the two dynamic checkbox rows. They are filled from column C of
            // rows 16 and 17 when those rows are marked.
            Autodesk.Revit.DB.Parameter param_gText_Gen1 = activeView.LookupParameter("generalDina1");
            Autodesk.Revit.DB.Parameter param_gText_Gen2 = activeView.LookupParameter("generalDina2");
            #endregion
            #region fixing new family instances

            // Everything from here to the end of this block needs the placed title block. When it
            // is missing, control goes to the else branch near the end, which rolls back.
            if (fTitleBlockInst != null)
            {
                #region bathrooms parameters
                // Parameters on the placed title-block instance. As with the view, the plain name,
                // B1 and B2 are the three bathroom slots. These are set to 0 here and to 1 when
                // the workbook marks the item.
                Autodesk.Revit.DB.Parameter param_fGM1 = fTitleBlockInst.LookupParameter("Mirror Glued B");
                Autodesk.Revit.DB.Parameter param_fGM2 = fTitleBlockInst.LookupParameter("Mirror Glued B1");
                Autodesk.Revit.DB.Parameter param_fGM3 = fTitleBlockInst.LookupParameter("Mirror Glued B2");

                Autodesk.Revit.DB.Parameter param_fBF1 = fTitleBlockInst.LookupParameter("Bath Fan B");
                Autodesk.Revit.DB.Parameter param_fBF2 = fTitleBlockInst.LookupParameter("Bath Fan B1");
                Autodesk.Revit.DB.Parameter param_fBF3 = fTitleBlockInst.LookupParameter("Bath Fan B2");

                Autodesk.Revit.DB.Parameter param_fMRec1 = fTitleBlockInst.LookupParameter("Med. Cab. Recessed B");
                Autodesk.Revit.DB.Parameter param_fMRec2 = fTitleBlockInst.LookupParameter("Med. Cab. Recessed B1");
                Autodesk.Revit.DB.Parameter param_fMRec3 = fTitleBlockInst.LookupParameter("Med. Cab. Recessed B2");

                Autodesk.Revit.DB.Parameter param_fMSM1 = fTitleBlockInst.LookupParameter("Med. Cab. Surf. Mount. B");
                Autodesk.Revit.DB.Parameter param_fMSM2 = fTitleBlockInst.LookupParameter("Med. Cab. Surf. Mount. B1");
                Autodesk.Revit.DB.Parameter param_fMSM3 = fTitleBlockInst.LookupParameter("Med. Cab. Surf. Mount. B2");

                Autodesk.Revit.DB.Parameter param_fTB1 = fTitleBlockInst.LookupParameter("Standard Tub B");
                Autodesk.Revit.DB.Parameter param_fTB2 = fTitleBlockInst.LookupParameter("Standard Tub B1");
                Autodesk.Revit.DB.Parameter param_fTB3 = fTitleBlockInst.LookupParameter("Standard Tub B2");

                Autodesk.Revit.DB.Parameter param_fGT1 = fTitleBlockInst.LookupParameter("Garden Tub B");
                Autodesk.Revit.DB.Parameter param_fGT2 = fTitleBlockInst.LookupParameter("Garden Tub B1");
                Autodesk.Revit.DB.Parameter param_fGT3 = fTitleBlockInst.LookupParameter("Garden Tub B2");

                Autodesk.Revit.DB.Parameter param_fBS1 = fTitleBlockInst.LookupParameter("Bath Surround B");
                Autodesk.Revit.DB.Parameter param_fBS2 = fTitleBlockInst.LookupParameter("Bath Surround B1");
                Autodesk.Revit.DB.Parameter param_fBS3 = fTitleBlockInst.LookupParameter("Bath Surround B2");
                Autodesk.Revit.DB.Parameter param_fShS1 = fTitleBlockInst.LookupParameter("Shower Surround B");
                Autodesk.Revit.DB.Parameter param_fShS2 = fTitleBlockInst.LookupParameter("Shower Surround B1");
                Autodesk.Revit.DB.Parameter param_fShS3 = fTitleBlockInst.LookupParameter("Shower Surround B2");

                Autodesk.Revit.DB.Parameter param_fShDo1 = fTitleBlockInst.LookupParameter("Shower Door B");
                Autodesk.Revit.DB.Parameter param_fShDo2 = fTitleBlockInst.LookupParameter("Shower Door B1");
                Autodesk.Revit.DB.Parameter param_fShDo3 = fTitleBlockInst.LookupParameter("Shower Door B2");
                #endregion
                #region kitchen parameters
                // Kitchen parameters on the title block. Disposal, gas range and air gap can later
                // be switched to 1 from rows 47 to 49.
                Autodesk.Revit.DB.Parameter param_fVHood = fTitleBlockInst.LookupParameter("Vent Hood");
                Autodesk.Revit.DB.Parameter param_fMWave = fTitleBlockInst.LookupParameter("Microwave");

                Autodesk.Revit.DB.Parameter param_fGDisp = fTitleBlockInst.LookupParameter("Garbage Disposal");
                Autodesk.Revit.DB.Parameter param_fGrRange = fTitleBlockInst.LookupParameter("Gas Range");

                Autodesk.Revit.DB.Parameter param_fSoffitalCab = fTitleBlockInst.LookupParameter("Soffit Above Entire Kitchen");
                Autodesk.Revit.DB.Parameter param_fSoffit = fTitleBlockInst.LookupParameter("Soffit Above Cabinets Only");
                Autodesk.Revit.DB.Parameter param_fRisedKatch = fTitleBlockInst.LookupParameter("Raised Ceiling in Kitchen");
                Autodesk.Revit.DB.Parameter param_fAirGap = fTitleBlockInst.LookupParameter("Air Gap");
                Autodesk.Revit.DB.Parameter param_fKatchFan = fTitleBlockInst.LookupParameter("Kitchen Fan");


                #endregion
                #region general parameters
                // General parameters on the title block. genDina1Box and genDina2Box are the tick
                // boxes that go with the two dynamic text labels on the view.
                Autodesk.Revit.DB.Parameter param_fFirep = fTitleBlockInst.LookupParameter("Fireplace");
                Autodesk.Revit.DB.Parameter param_fTextW = fTitleBlockInst.LookupParameter("Textured Walls");
                Autodesk.Revit.DB.Parameter param_fTextC = fTitleBlockInst.LookupParameter("Textured Ceiling");
                Autodesk.Revit.DB.Parameter param_fTextP = fTitleBlockInst.LookupParameter("Pop Corn Ceiling");
                Autodesk.Revit.DB.Parameter param_fTextV = fTitleBlockInst.LookupParameter("Vaulted Ceiling");
                Autodesk.Revit.DB.Parameter param_fSeb = fTitleBlockInst.LookupParameter("Side by Side");
                Autodesk.Revit.DB.Parameter param_fWDS = fTitleBlockInst.LookupParameter("WD Staked");
                Autodesk.Revit.DB.Parameter param_fSmart = fTitleBlockInst.LookupParameter("Smart");
                Autodesk.Revit.DB.Parameter param_fTProg = fTitleBlockInst.LookupParameter("Thermostat Programmable");
                Autodesk.Revit.DB.Parameter param_fBaseb = fTitleBlockInst.LookupParameter("Baseboard");
                Autodesk.Revit.DB.Parameter param_fDynNum1 = fTitleBlockInst.LookupParameter("genDina1Box");
                Autodesk.Revit.DB.Parameter param_fDynNum2 = fTitleBlockInst.LookupParameter("genDina2Box");
                Autodesk.Revit.DB.Parameter param_fWarn = fTitleBlockInst.LookupParameter("Warning Sign");
                #endregion


                #region Assignament of Parmeters values
                #region bathroom params

                #region mirror

                // View parameters in this region are reset with the string "0", while title-block
                // ones further down get the integer 0. Each group is reset only when all of its
                // members were found, so one missing name leaves the whole group untouched.
                if ((param_O1 != null) && (param_O2 != null) && (param_O3 != null))
                {
                    param_O1.Set("0"); param_O2.Set("0"); param_O3.Set("0");
                }

                if ((param_M1 != null) && (param_M2 != null) && (param_M3 != null))
                {
                    param_M1.Set("0"); param_M2.Set("0"); param_M3.Set("0");
                }

                #endregion

                #region tille

                if ((param_TBTile_1 != null) && (param_TBTile_2 != null) && (param_TBTile_3 != null))
                {
                    param_TBTile_1.Set("0"); param_TBTile_2.Set("0"); param_TBTile_3.Set("0");
                }

                if ((param_SHTile_1 != null) && (param_SHTile_2 != null) && (param_SHTile_3 != null))
                {
                    param_SHTile_1.Set("0"); param_SHTile_2.Set("0"); param_SHTile_3.Set("0");
                }

                #endregion

                #region towel bars
                if ((param_TBar18_1 != null) && (param_TBar18_2 != null) && (param_TBar18_3 != null))
                {
                    param_TBar18_1.Set("0"); param_TBar18_2.Set("0"); param_TBar18_3.Set("0");
                }

                if ((param_TBar24_1 != null) && (param_TBar24_2 != null) && (param_TBar24_3 != null))
                {
                    param_TBar24_1.Set("0"); param_TBar24_2.Set("0"); param_TBar24_3.Set("0");
                }

                if ((param_TR_1 != null) && (param_TR_2 != null) && (param_TR_3 != null))
                {
                    param_TR_1.Set("0"); param_TR_2.Set("0"); param_TR_3.Set("0");
                }

                if ((param_RH_1 != null) && (param_RH_2 != null) && (param_RH_3 != null))
                {
                    param_RH_1.Set("0"); param_RH_2.Set("0"); param_RH_3.Set("0");
                }

                // The bath3 text is cleared to empty, not "0". A third bathroom then only shows up
                // if the workbook fills row 53 again.
                if (param_BM != null)
                {
                    param_BM.Set("");
                }
                #endregion

                #region bath fixture family bahtroom
                // Title-block bathroom symbols are cleared to integer 0 for all three slots. Only
                // items marked in the workbook are turned back to 1 later.
                if ((param_fGM2 != null) && (param_fGM3 != null) && (param_fGM1 != null))
                {
                    param_fGM1.Set(0); param_fGM2.Set(0); param_fGM3.Set(0);
                }

                if ((param_fBF2 != null) && (param_fBF3 != null) && (param_fBF1 != null))
                {
                    param_fBF1.Set(0); param_fBF2.Set(0); param_fBF3.Set(0);
                }

                if ((param_fMRec2 != null) && (param_fMRec3 != null) && (param_fMRec1 != null))
                {
                    param_fMRec1.Set(0); param_fMRec2.Set(0); param_fMRec3.Set(0);
                }

                if ((param_fMSM2 != null) && (param_fMSM3 != null) && (param_fMSM1 != null))
                {
                    param_fMSM1.Set(0); param_fMSM2.Set(0); param_fMSM3.Set(0);
                }
                if ((param_fTB2 != null) && (param_fTB3 != null) && (param_fTB1 != null))
                {
                    param_fTB1.Set(0); param_fTB2.Set(0); param_fTB3.Set(0);
                }

                if ((param_fGT2 != null) && (param_fGT3 != null) && (param_fGT1 != null))
                {
                    param_fGT1.Set(0); param_fGT2.Set(0); param_fGT3.Set(0);
                }

                if ((param_fBS2 != null) && (param_fBS3 != null) && (param_fBS1 != null))
                {
                    param_fBS1.Set(0); param_fBS2.Set(0); param_fBS3.Set(0);
                }
                if ((param_fShS2 != null) && (param_fShS3 != null) && (param_fShS1 != null))
                {
                    param_fShS1.Set(0); param_fShS2.Set(0); param_fShS3.Set(0);
                }
                if ((param_fShDo2 != null) && (param_fShDo3 != null) && (param_fShDo1 != null))
                {
                    param_fShDo1.Set(0); param_fShDo2.Set(0); param_fShDo3.Set(0);
                }

                #endregion



                #endregion
                #region general params
                // All three kitchen view values must exist for any of them to be reset.
                if ((param_KR_W != null) && (param_KR_H != null) && (param_KSDrop != null))
                {
                    param_KR_W.Set("0");
                    param_KR_H.Set("0");
                    param_KSDrop.Set("0");
                }


                // The eight kitchen title-block parameters are reset together, and only when every
                // one of them was found.
                if ((param_fVHood != null) && (param_fMWave != null) && (param_fGDisp != null) && (param_fGrRange != null) && (param_fSoffitalCab != null) && (param_fSoffit != null) && (param_fRisedKatch != null) && (param_fAirGap != null))
                {
                    param_fVHood.Set(0); param_fMWave.Set(0); param_fGDisp.Set(0); param_fGrRange.Set(0); param_fSoffitalCab.Set(0); param_fSoffit.Set(0); param_fRisedKatch.Set(0); param_fAirGap.Set(0);
                }
                #endregion
                // These view parameters get the integer 0, unlike the string "0" used for the
                // bathroom view values above.
                if ((param_gOl_Single != null) && (param_gOl_Double != null) && (param_gOl_Triple != null))
                {
                    param_gOl_Single.Set(0); param_gOl_Double.Set(0); param_gOl_Triple.Set(0);
                }
                if ((param_gGFCI != null) && (param_gUSBOl != null) && (param_gSwitch_1 != null) && (param_gSwitch_2 != null) && (param_gSwitch_3 != null))
                {
                    param_gGFCI.Set(0); param_gUSBOl.Set(0); param_gSwitch_1.Set(0); param_gSwitch_2.Set(0); param_gSwitch_3.Set(0);
                }
                if ((param_gCable_Jack != null) && (param_gTel_Jack != null) && (param_gData_Jack != null) && (param_gBlank_Wall != null))
                {
                    param_gCable_Jack.Set(0); param_gTel_Jack.Set(0); param_gData_Jack.Set(0); param_gBlank_Wall.Set(0);
                }

                if ((param_gCombo_Sw_Ol != null) && (param_gCombo_Sw_Ol_Dimm != null) && (param_gTel_Jack_Wallhung != null))
                {
                    param_gCombo_Sw_Ol.Set(0); param_gCombo_Sw_Ol_Dimm.Set(0); param_gTel_Jack_Wallhung.Set(0);
                }
                if ((param_gOp1Val != null) && (param_gOp2Val != null) && (param_gOp3Val != null))
                {
                    param_gOp1Val.Set(0); param_gOp2Val.Set(0); param_gOp3Val.Set(0);
                }
                // The option labels are text and are cleared to empty. Their numeric counterparts
                // just above are reset to 0.
                if ((param_gElecOption1 != null) && (param_gElecOption2 != null) && (param_gElecOption3 != null))
                {
                    param_gElecOption1.Set(""); param_gElecOption2.Set(""); param_gElecOption3.Set("");
                }
                if ((param_gSmokeD != null) && (param_gBH != null) && (param_gBV != null) && (param_gHVAC != null))
                {
                    param_gSmokeD.Set(0); param_gBH.Set(0); param_gBV.Set(0); param_gHVAC.Set(0);
                }
                if ((param_gText_Gen1 != null) && (param_gText_Gen2 != null))
                {
                    param_gText_Gen1.Set(""); param_gText_Gen2.Set("");
                }
                // The general title-block flags are reset in groups of three. A missing member
                // skips its group of three.
                if ((param_fFirep != null) && (param_fTextW != null) && (param_fTextC != null))
                {
                    param_fFirep.Set(0); param_fTextW.Set(0); param_fTextC.Set(0);
                }
                if ((param_fTextP != null) && (param_fTextV != null) && (param_fSeb != null))
                {
                    param_fTextP.Set(0); param_fTextV.Set(0); param_fSeb.Set(0);
                }
                if ((param_fWDS != null) && (param_fSmart != null) && (param_fTProg != null))
                {
                    param_fWDS.Set(0); param_fSmart.Set(0); param_fTProg.Set(0);
                }
                if ((param_fBaseb != null) && (param_fDynNum1 != null) && (param_fDynNum2 != null))
                {
                    param_fBaseb.Set(0); param_fDynNum1.Set(0); param_fDynNum2.Set(0);
                }


                // The warning sign is reset on its own, so its absence affects nothing else.
                if (param_fWarn != null)
                {
                    param_fWarn.Set(0);
                }

                #endregion
                #region getting info from views for space
                // Collects rooms across the whole document that have no location or an area of
                // zero or less, which covers unplaced, unenclosed and redundant rooms. They are
                // deleted so they do not appear in the room schedule read below.
                List<Autodesk.Revit.DB.Architecture.Room> spaceList = new FilteredElementCollector(doc)
                    .OfClass(typeof(SpatialElement))
                    .OfCategory(BuiltInCategory.OST_Rooms)
                    .Cast<Autodesk.Revit.DB.Architecture.Room>()
                    .Where<Autodesk.Revit.DB.Architecture.Room>(x => x.Location == null || ((SpatialElement)x).Area <= 0).ToList();
                #region deleting not placed spaces
                if (spaceList.Any<Autodesk.Revit.DB.Architecture.Room>())
                {
                    foreach (Autodesk.Revit.DB.Architecture.Room ro in spaceList)
                    {
                        doc.Delete(ro.Id);
                    }
                }
                #endregion
                #endregion
                // Applies the deletions before the checkbox cleanup and schedule reading that
                // follow.
                doc.Regenerate();

                #region checkbox family
                // Finds annotation instances named CheckBoxesFamily in the active view. They are
                // deleted so the checkbox family created from the schedule below is the only one
                // on the view.
                List<Element> sBoxSet = new FilteredElementCollector(doc, activeView.Id)
                .OfCategory(BuiltInCategory.OST_GenericAnnotation)
                .WhereElementIsNotElementType()
                .Where(x => x.Name.Equals("CheckBoxesFamily")).ToList();

                //////// delete previos view check box family
                if (sBoxSet.Any<Element>())
                {
                    foreach (Element sett in sBoxSet)
                    {
                        doc.Delete(sett.Id);
                    }
                }
                #endregion

                #region getting schedule info
                // Regenerates and refreshes again so the room and annotation deletions are in
                // effect before the schedule's contents are read.
                doc.Regenerate();
                aUIdoc.RefreshActiveView();

                // The schedule is looked up by exact name in the whole document. If there are
                // several, the first one is used.
                List<Element> schList = new FilteredElementCollector(doc)
                                  .OfCategory(BuiltInCategory.OST_Schedules)
                                  .Where(x => x.Name == "WALK SHEET ROOM SCHEDULE").ToList();
                // Without the named schedule the run cannot continue, so the else branch rolls
                // back everything, including the placed title block.
                if (schList.Any<Element>())
                {
                    //getting the schedule in UI
                    ViewSchedule vs = schList[0] as ViewSchedule;

                    // position where we are going to position the new schedule
                    ScheduleSheetInstance startElement = new FilteredElementCollector(doc, activeView.Id)
                        .OfCategory(BuiltInCategory.OST_ScheduleGraphics)
                        .Cast<ScheduleSheetInstance>()
                        .Where(x => x.ScheduleId == vs.Id)
                        .FirstOrDefault<ScheduleSheetInstance>();

                    // If the schedule exists but is not placed on the active view, no checkbox
                    // family is created and the run goes on to the workbook step.
                    if (startElement != null)
                    {
                        // The schedule instance's insertion point is the anchor for the new
                        // checkbox family.
                        XYZ SSP = startElement.Point;
                        // size of the schedule on the UI
                        double originalWidth = util.getScheduleWidthOnSheet(vs);

                        // The helper returns the room names read from the schedule together with a
                        // height. Both drive the checkbox family built next.
                        Tuple<List<string>, double> spaceNameHeight = util.getRoomNamesFromData(vs, doc);
                        List<string> lists = spaceNameHeight.Item1;
                        double height = spaceNameHeight.Item2;
                        // The family is inserted 5% of the schedule width to the right of the
                        // anchor and 5% of the height below it. For example, a width of 0.5 and a
                        // height of 0.2 give an offset of (0.525, -0.21, 0).
                        double coefFactorHeight = 1.05;

                        util.CreateFamilyAndInsertItIntoDoc(doc, lists, height, SSP + new XYZ(coefFactorHeight * originalWidth, -coefFactorHeight * height, 0));
                        doc.Regenerate();
                        aUIdoc.RefreshActiveView();
                    }
                }
                else
                {
                    // Rolls back before showing the dialog, so the title block, the resets and the
                    // room deletions are all undone.
                    t.RollBack();
                    TaskDialog.Show("Revit Exception", @"TBR-01: SCHEDULE NOT FOUND: WALK SHEET ROOM SCHEDULE");
                    return Autodesk.Revit.UI.Result.Succeeded;
                }
                #endregion
                #region Excel checkboxes

                // Set only when the third bathroom column's row 53 contains "3". It controls the
                // square symbol variants and is passed to the bathroom populating helper.
                bool flagForThirdBath = false;

                // setting the input source, checking if it's nor null and loading normal query from there

                var fileDialog = new OpenFileDialog
                {
                    Filter = "File XLSX|*.xlsx;*.xls;*.xlsm",
                    Title = "QuariTor - AUX SHEET",
                    Multiselect = false,
                };

                // Cancelling keeps the work done so far: the new title block, the reset
                // parameters, the deleted rooms and the checkbox family are committed without
                // workbook data.
                if (fileDialog.ShowDialog() == DialogResult.Cancel)
                {
                    t.Commit();
                    return Autodesk.Revit.UI.Result.Succeeded;
                }
                string fileName = fileDialog.FileName;


                // Starts a separate Excel process through COM interop. Every path below quits it
                // and releases the COM references before leaving.
                Microsoft.Office.Interop.Excel.ApplicationClass app = new Microsoft.Office.Interop.Excel.ApplicationClass();

                // A missing sheet or an unreadable cell throws below; the catch quits and releases
                // Excel and rolls back before the error goes on.
                try
                {
                if (app != null)
                {
                    // Type.Missing fills each optional argument of Workbooks.Open, so Excel's
                    // defaults apply. The workbook is only read and is later closed without
                    // saving.
                    Microsoft.Office.Interop.Excel.Workbook workbook = app.Workbooks.Open(fileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    app.Visible = false;
                    // Indexing Sheets by a name that does not exist throws, which lands in the
                    // catch below.
                    Microsoft.Office.Interop.Excel.Worksheet worksheet = (Microsoft.Office.Interop.Excel.Worksheet)workbook.Sheets["TAKEOFF AUX. MANUAL"];
                    // The project number is searched only in row 2, columns 6 (F) through 107.
                    Microsoft.Office.Interop.Excel.Range searchRange = worksheet.get_Range(worksheet.Cells[2, 6], worksheet.Cells[2, 107]);
                    // Looks for a cell whose whole value equals the project number, searching
                    // values case-insensitively from left to right. A partial match does not
                    // count, and no match gives null.
                    Microsoft.Office.Interop.Excel.Range findRange = searchRange.Find(projNumber, Missing.Value, Microsoft.Office.Interop.Excel.XlFindLookIn.xlValues, Microsoft.Office.Interop.Excel.XlLookAt.xlWhole, Microsoft.Office.Interop.Excel.XlSearchOrder.xlByRows, Microsoft.Office.Interop.Excel.XlSearchDirection.xlNext, false);
                    if (findRange != null)
                    {
                        // Gives the found cell's address in relative R1C1 form, measured from F2.
                        // A match in J2, four columns to the right, reads "RC[4]", and a match in
                        // F2 itself reads "RC" with no digits.
                        string address = findRange.get_AddressLocal(false, false, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlR1C1, Missing.Value, worksheet.Cells[2, 6]);

                        // Takes the first run of digits in that address. Because the row offset is
                        // always zero, this is the column offset from F.
                        string numberInAns = Regex.Match(address, @"\d+").Value;

                        // Column number that holds this project's data. Each project owns a block
                        // of four columns, and the first three of them are the three bathroom
                        // columns used further down.
                        int index = 4;

                        // No digits means the match was in F2, so the data column stays 4 (D).
                        if (numberInAns == string.Empty)
                        { }
                        else
                        {
                            // Each column of offset moves the data four columns on. For "RC[4]",
                            // the data column is 4 + 4 × 4 = 20.
                            index = 4 + (4 * int.Parse(numberInAns));
                        }
                        // Raised when a dynamic or option row is marked in this project's column
                        // but has no description in column C. After all reading, it aborts the run
                        // with a rollback.
                        bool flagForTextBoxhNotFill = false;
                        //Nominal fields checks

                        if (util.getStringAtCell(11, index, worksheet).ToLower() == "x")
                        { param_fTextW.Set(1); }

                        if (util.getStringAtCell(12, index, worksheet).ToLower() == "x")
                        { param_fTextC.Set(1); }

                        if (util.getStringAtCell(13, index, worksheet).ToLower() == "x")
                        { param_fTextP.Set(1); }

                        if (util.getStringAtCell(14, index, worksheet).ToLower() == "x")
                        { param_fTProg.Set(1); }

                        if (util.getStringAtCell(15, index, worksheet).ToLower() == "x")
                        { param_fSmart.Set(1); }
                        // a dynamic field counts only if it has a description
                        if (util.getStringAtCell(16, index, worksheet).ToLower() == "x")
                        {
                            // A mark on a dynamic row only counts when column C of that row has a
                            // description. The description is copied into the generalDina1 text on
                            // the view, and the matching title-block box is set to 1.
                            if (util.getStringAtCell(16, 3, worksheet).Any<char>())
                            {
                                if (param_fDynNum1 != null)
                                {
                                    param_fDynNum1.Set(1);
                                }
                                // Reads the raw cell value rather than the helper's string, so the
                                // label keeps Excel's value as ToString renders it.
                                Microsoft.Office.Interop.Excel.Range range = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[16, 3];
                                if (range != null && param_gText_Gen1 != null)
                                {
                                    param_gText_Gen1.Set(range.get_Value(Type.Missing).ToString());
                                }
                            }
                            else
                            {
                                flagForTextBoxhNotFill = true;
                            }
                        }
                        ;
                        // Same rule as row 16, applied to row 17 with the second dynamic box and
                        // the generalDina2 label.
                        if (util.getStringAtCell(17, index, worksheet).ToLower() == "x")
                        {
                            if (util.getStringAtCell(17, 3, worksheet).Any<char>())
                            {
                                if (param_fDynNum2 != null)
                                {
                                    param_fDynNum2.Set(1);
                                }
                                Microsoft.Office.Interop.Excel.Range range = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[17, 3];
                                if (range != null && param_gText_Gen2 != null)
                                {
                                    param_gText_Gen2.Set(range.get_Value(Type.Missing).ToString());
                                }
                            }
                            else
                            {
                                flagForTextBoxhNotFill = true;
                            }
                        }


                        // Count rows: any non-empty cell is parsed as an integer and stored on the
                        // view. Text that is not a whole number, such as "2.5", makes int.Parse
                        // throw, and the catch below rolls everything back.
                        if (util.getStringAtCell(21, index, worksheet).Any<char>())
                        {
                            // These view parameters are used without a null check. A view lacking
                            // one of them also ends in the catch and a rollback.
                            param_gHVAC.Set(int.Parse(util.getStringAtCell(21, index, worksheet)));
                        }
                        if (util.getStringAtCell(22, index, worksheet).Any<char>())
                        {
                            param_gSmokeD.Set(int.Parse(util.getStringAtCell(22, index, worksheet)));
                        }
                        if (util.getStringAtCell(26, index, worksheet).Any<char>())
                        {
                            param_gOl_Single.Set(int.Parse(util.getStringAtCell(26, index, worksheet)));
                        }
                        if (util.getStringAtCell(27, index, worksheet).Any<char>())
                        {
                            param_gOl_Double.Set(int.Parse(util.getStringAtCell(27, index, worksheet)));
                        }
                        if (util.getStringAtCell(28, index, worksheet).Any<char>())
                        {
                            param_gOl_Triple.Set(int.Parse(util.getStringAtCell(28, index, worksheet)));
                        }
                        if (util.getStringAtCell(29, index, worksheet).Any<char>())
                        {
                            param_gGFCI.Set(int.Parse(util.getStringAtCell(29, index, worksheet)));
                        }
                        if (util.getStringAtCell(30, index, worksheet).Any<char>())
                        {
                            param_gUSBOl.Set(int.Parse(util.getStringAtCell(30, index, worksheet)));
                        }
                        if (util.getStringAtCell(31, index, worksheet).Any<char>())
                        {
                            param_gSwitch_1.Set(int.Parse(util.getStringAtCell(31, index, worksheet)));
                        }
                        if (util.getStringAtCell(32, index, worksheet).Any<char>())
                        {
                            param_gSwitch_2.Set(int.Parse(util.getStringAtCell(32, index, worksheet)));
                        }
                        if (util.getStringAtCell(33, index, worksheet).Any<char>())
                        {
                            param_gSwitch_3.Set(int.Parse(util.getStringAtCell(33, index, worksheet)));
                        }
                        if (util.getStringAtCell(34, index, worksheet).Any<char>())
                        {
                            param_gCable_Jack.Set(int.Parse(util.getStringAtCell(34, index, worksheet)));
                        }
                        if (util.getStringAtCell(35, index, worksheet).Any<char>())
                        {
                            param_gTel_Jack.Set(int.Parse(util.getStringAtCell(35, index, worksheet)));
                        }
                        if (util.getStringAtCell(36, index, worksheet).Any<char>())
                        {
                            param_gData_Jack.Set(int.Parse(util.getStringAtCell(36, index, worksheet)));
                        }
                        if (util.getStringAtCell(37, index, worksheet).Any<char>())
                        {
                            param_gBlank_Wall.Set(int.Parse(util.getStringAtCell(37, index, worksheet)));
                        }
                        if (util.getStringAtCell(38, index, worksheet).Any<char>())
                        {
                            param_gCombo_Sw_Ol.Set(int.Parse(util.getStringAtCell(38, index, worksheet)));
                        }
                        if (util.getStringAtCell(39, index, worksheet).Any<char>())
                        {
                            param_gCombo_Sw_Ol_Dimm.Set(int.Parse(util.getStringAtCell(39, index, worksheet)));
                        }
                        if (util.getStringAtCell(40, index, worksheet).Any<char>())
                        {
                            param_gTel_Jack_Wallhung.Set(int.Parse(util.getStringAtCell(40, index, worksheet)));
                        }
                       
                        // Option rows 41 to 43 hold a count in the project column and a label in
                        // column C. A count without a label raises the missing-description flag
                        // instead of setting anything.
                        if (util.getStringAtCell(41, index, worksheet).Any<char>())
                        {
                            if (util.getStringAtCell(41, 3, worksheet).Any<char>())
                            {
                                if (param_gOp1Val != null)
                                {
                                    // The count is parsed as an integer, so a non-numeric entry
                                    // throws even when the label is present.
                                    param_gOp1Val.Set(int.Parse(util.getStringAtCell(41, index, worksheet)));
                                }
                                Microsoft.Office.Interop.Excel.Range range = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[41, 3];
                                if (range != null && param_gElecOption1 != null)
                                {
                                    param_gElecOption1.Set(range.get_Value(Type.Missing).ToString());
                                }
                            }
                            else
                            {
                                flagForTextBoxhNotFill = true;
                            }

                        }
                        if (util.getStringAtCell(42, index, worksheet).Any<char>())
                        {
                            if (util.getStringAtCell(42, 3, worksheet).Any<char>())
                            {
                                if (param_gOp2Val != null)
                                {
                                    param_gOp2Val.Set(int.Parse(util.getStringAtCell(42, index, worksheet)));
                                }
                                Microsoft.Office.Interop.Excel.Range range = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[42, 3];
                                if (range != null && param_gElecOption2 != null)
                                {
                                    param_gElecOption2.Set(range.get_Value(Type.Missing).ToString());
                                }
                            }
                            else
                            {
                                flagForTextBoxhNotFill = true;
                            }

                        }
                        if (util.getStringAtCell(43, index, worksheet).Any<char>())
                        {
                            if (util.getStringAtCell(43, 3, worksheet).Any<char>())
                            {
                                if (param_gOp3Val != null)
                                {
                                    param_gOp3Val.Set(int.Parse(util.getStringAtCell(43, index, worksheet)));
                                }
                                Microsoft.Office.Interop.Excel.Range range = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[43, 3];
                                if (range != null && param_gElecOption3 != null)
                                {
                                    param_gElecOption3.Set(range.get_Value(Type.Missing).ToString());
                                }
                            }
                            else
                            {
                                flagForTextBoxhNotFill = true;
                            }


                        }
                        // Kitchen marks: only the letter x, in either case, sets the title-block
                        // item to 1. Any other text is ignored.
                        if (util.getStringAtCell(47, index, worksheet).ToLower() == "x")
                        { param_fGDisp.Set(1); }

                        if (util.getStringAtCell(48, index, worksheet).ToLower() == "x")
                        { param_fGrRange.Set(1); }

                        if (util.getStringAtCell(49, index, worksheet).ToLower() == "x")
                        { param_fAirGap.Set(1); }


                        //Adding Hooks Y/N in Bathroom
                        if (util.getStringAtCell(54, index, worksheet).Any<char>())
                        {
                            // The first bathroom column fills the suffix-1 slots. Rows 54 to 57
                            // are copied as text into the towel bar, towel ring and robe hook view
                            // parameters.
                            param_TBar18_2.Set(util.getStringAtCell(54, index, worksheet));
                        }
                        if (util.getStringAtCell(55, index, worksheet).Any<char>())
                        {
                            param_TBar24_2.Set(util.getStringAtCell(55, index, worksheet));
                        }
                        if (util.getStringAtCell(56, index, worksheet).Any<char>())
                        {
                            param_TR_2.Set(util.getStringAtCell(56, index, worksheet));
                        }
                        if (util.getStringAtCell(57, index, worksheet).Any<char>())
                        {
                            param_RH_2.Set(util.getStringAtCell(57, index, worksheet));
                        }

                        //Adding Mirrors
                        if (util.getStringAtCell(66, index, worksheet).Any<char>())
                        {
                            // Row 66 of each bathroom column is copied as text into that slot's
                            // "Outlet (H)" view parameter.
                            param_O2.Set(util.getStringAtCell(66, index, worksheet));
                        }
                        // For rows 58 to 61, any content at all, not just an x, turns the
                        // title-block item on for this bathroom.
                        if (util.getStringAtCell(58, index, worksheet).Any<char>())
                        {
                            param_fGM2.Set(1);
                        }
                        if (util.getStringAtCell(59, index, worksheet).Any<char>())
                        {
                            param_fBF2.Set(1);
                        }
                        if (util.getStringAtCell(60, index, worksheet).Any<char>())
                        {
                            param_fMRec2.Set(1);
                        }
                        if (util.getStringAtCell(61, index, worksheet).Any<char>())
                        {
                            param_fMSM2.Set(1);
                        }

                        // 2 bathroom
                        //towel
                        if (util.getStringAtCell(54, index + 1, worksheet).Any<char>())
                        {
                            // The second bathroom column, index + 1, fills the suffix-2 slots with
                            // the same row layout as the first.
                            param_TBar18_3.Set(util.getStringAtCell(54, index + 1, worksheet));
                        }
                        if (util.getStringAtCell(55, index + 1, worksheet).Any<char>())
                        {
                            param_TBar24_3.Set(util.getStringAtCell(55, index + 1, worksheet));
                        }
                        if (util.getStringAtCell(56, index + 1, worksheet).Any<char>())
                        {
                            param_TR_3.Set(util.getStringAtCell(56, index + 1, worksheet));
                        }
                        if (util.getStringAtCell(57, index + 1, worksheet).Any<char>())
                        {
                            param_RH_3.Set(util.getStringAtCell(57, index + 1, worksheet));
                        }
                        // mirror
                        if (util.getStringAtCell(66, index + 1, worksheet).Any<char>())
                        {
                            param_O3.Set(util.getStringAtCell(66, index + 1, worksheet));
                        }
                        if (util.getStringAtCell(58, index + 1, worksheet).Any<char>())
                        {
                            param_fGM3.Set(1);
                        }
                        if (util.getStringAtCell(59, index + 1, worksheet).Any<char>())
                        {
                            param_fBF3.Set(1);
                        }
                        if (util.getStringAtCell(60, index + 1, worksheet).Any<char>())
                        {
                            param_fMRec3.Set(1);
                        }
                        if (util.getStringAtCell(61, index + 1, worksheet).Any<char>())
                        {
                            param_fMSM3.Set(1);
                        }

                        /////// 3 bathroom
                        // view type

                        if (util.getStringAtCell(53, index + 2, worksheet).Any<char>())
                        {
                            // The third bathroom column, index + 2, fills the unsuffixed slots.
                            // Its row 53 text is also kept in the bath3 view parameter.
                            if (param_BM != null)
                            {
                                param_BM.Set(util.getStringAtCell(53, index + 2, worksheet));
                            }
                        }

                        //towel
                        if (util.getStringAtCell(54, index + 2, worksheet).Any<char>())
                        {
                            // Towel and hook values for the third bathroom are copied whether or
                            // not row 53 names it a third bathroom.
                            param_TBar18_1.Set(util.getStringAtCell(54, index + 2, worksheet));
                        }
                        if (util.getStringAtCell(55, index + 2, worksheet).Any<char>())
                        {
                            param_TBar24_1.Set(util.getStringAtCell(55, index + 2, worksheet));
                        }
                        if (util.getStringAtCell(56, index + 2, worksheet).Any<char>())
                        {
                            param_TR_1.Set(util.getStringAtCell(56, index + 2, worksheet));
                        }
                        if (util.getStringAtCell(57, index + 2, worksheet).Any<char>())
                        {
                            param_RH_1.Set(util.getStringAtCell(57, index + 2, worksheet));
                        }
                        // mirror
                        if (util.getStringAtCell(66, index + 2, worksheet).Any<char>())
                        {
                            // Outlet height, glued mirror and bath fan for the third bathroom are
                            // likewise copied unconditionally.
                            param_O1.Set(util.getStringAtCell(66, index + 2, worksheet));
                        }
                        if (util.getStringAtCell(58, index + 2, worksheet).Any<char>())
                        {
                            param_fGM1.Set(1);
                        }
                        if (util.getStringAtCell(59, index + 2, worksheet).Any<char>())
                        {
                            param_fBF1.Set(1);
                        }

                        // only if there is 3
                        if (util.getStringAtCell(53, index + 2, worksheet).Contains("3"))
                        {
                            // The medicine cabinet items of the third column are only taken when
                            // row 53 contains "3". This is also the only place the third-bath flag
                            // is raised.
                            flagForThirdBath = true;
                            if (util.getStringAtCell(60, index + 2, worksheet).Any<char>())
                            {
                                param_fMRec1.Set(1);
                            }
                            if (util.getStringAtCell(61, index + 2, worksheet).Any<char>())
                            {
                                param_fMSM1.Set(1);
                            }

                        }

                        // validation for empty text fields

                        if (flagForTextBoxhNotFill)
                        {
                            // A marked dynamic or option row without a description aborts the
                            // whole run. Excel is closed without saving and released, and the
                            // transaction is rolled back.
                            TaskDialog.Show("Excel exception", "TBE-02:  Make sure to have a description in the dynamic fields\nat cell [16,C], [17,C], [41,C], [42,C] or [43,C]");
                            workbook.Close(false, null, null);
                            app.Quit();
                            Marshal.ReleaseComObject(worksheet);
                            Marshal.ReleaseComObject(workbook);
                            Marshal.ReleaseComObject(app);
                            t.RollBack();
                            return Autodesk.Revit.UI.Result.Succeeded;
                        }

                        // Normal exit from the workbook: Excel is closed and released, and the
                        // transaction stays open for the steps below.
                        workbook.Close(false, null, null);
                        app.Quit();
                        Marshal.ReleaseComObject(worksheet);
                        Marshal.ReleaseComObject(workbook);
                        Marshal.ReleaseComObject(app);

                    }
                    else
                    {

                        // The project number was not found in row 2, so there is no column to
                        // read. Cleanup runs and then a rollback.
                        TaskDialog.Show("Excel exception", "TBE-01: Project Number not Found in excel Sheet\nWatch out for excel project numbers");
                        workbook.Close(false, null, null);
                        app.Quit();
                        Marshal.ReleaseComObject(worksheet);
                        Marshal.ReleaseComObject(workbook);
                        Marshal.ReleaseComObject(app);
                        t.RollBack();
                        return Autodesk.Revit.UI.Result.Succeeded;
                    }

                }
                else
                {
                    // Releases the Excel instance and rolls back without reading anything.
                    app.Quit();
                    Marshal.ReleaseComObject(app);
                    t.RollBack();
                    return Autodesk.Revit.UI.Result.Succeeded;
                }
                }
                catch { app.Quit(); Marshal.ReleaseComObject(app); t.RollBack(); throw; }

                #region normalseted checkboxes and data population
                // From here on the parameters hold the workbook values. The helper calls use them
                // to fill the checkbox family and the title block.
                util.populateDataForCheckBoxFam(doc);
                //iteration for the bathroom and shower section of line, bath or shower

                // with a third bathroom the symbol shows the square variants
                if (flagForThirdBath)
                {

                    // With a third bathroom, the square variants of the bathroom symbols are
                    // switched on. Each one is guarded, so names missing from the title block are
                    // skipped.
                    Autodesk.Revit.DB.Parameter param_fMedCabRecSq = fTitleBlockInst.LookupParameter("Med. Cab. Recessed Square");
                    Autodesk.Revit.DB.Parameter param_fMedCabSurfMoSq = fTitleBlockInst.LookupParameter("Med Cab. Surf. Mount. Square");
                    Autodesk.Revit.DB.Parameter param_fStandTubSq = fTitleBlockInst.LookupParameter("Standard Tub Square");
                    Autodesk.Revit.DB.Parameter param_fGardenTubSq = fTitleBlockInst.LookupParameter("Garden Tub Square");
                    Autodesk.Revit.DB.Parameter param_fBatSurroundSq = fTitleBlockInst.LookupParameter("Bath Surround Square");
                    Autodesk.Revit.DB.Parameter param_fShowerSurroundSq = fTitleBlockInst.LookupParameter("Shower surround Square");
                    Autodesk.Revit.DB.Parameter param_fShowerDoorSq = fTitleBlockInst.LookupParameter("Shower Door Square");


                    if (param_fMedCabRecSq != null)
                    {
                        param_fMedCabRecSq.Set(1);
                    }
                    if (param_fMedCabSurfMoSq != null)
                    {
                        // The surface-mounted medicine cabinet square variant is set to 2, while
                        // the other square variants get 1.
                        param_fMedCabSurfMoSq.Set(2);
                    }
                    if (param_fStandTubSq != null)
                    {
                        param_fStandTubSq.Set(1);
                    }
                    if (param_fGardenTubSq != null)
                    {
                        param_fGardenTubSq.Set(1);
                    }
                    if (param_fBatSurroundSq != null)
                    {
                        param_fBatSurroundSq.Set(1);
                    }
                    if (param_fShowerSurroundSq != null)
                    {
                        param_fShowerSurroundSq.Set(1);
                    }
                    if (param_fShowerDoorSq != null)
                    {
                        param_fShowerDoorSq.Set(1);
                    }

                }

                // The bathroom helper gets the third-bath flag as well as the title block. The
                // kitchen and general helpers get only the document and the title block.
                util.populateDataForBathroom(doc, fTitleBlockInst, flagForThirdBath);
                util.populateDataForKitchen(doc, fTitleBlockInst);
                util.populateDataForGeneral(doc, fTitleBlockInst);
                #endregion

                ////// View Template finding and Assigning
                List<Viewport> viewport = new FilteredElementCollector(doc, activeView.Id)
                .OfClass(typeof(Viewport))
                .OfCategory(BuiltInCategory.OST_Viewports)
                .Cast<Viewport>().ToList();

                //find the new template 
                Autodesk.Revit.DB.View viewWalkTemp = (from z in new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>()
                                     where z.Name == "3/16\" - Walksheet Interior Elevation"
                                     select z).FirstOrDefault();
                // The three view templates are found by exact name among all views in the
                // document. FirstOrDefault leaves a template null when no view of that name
                // exists.
                Autodesk.Revit.DB.View viewWalkTempFloor = (from z in new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>()
                                          where z.Name == "3/16\" Walksheet - Floor Plan"
                                          select z).FirstOrDefault();

                Autodesk.Revit.DB.View viewWalkTempUnit = (from z in new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>()
                                         where z.Name == "N/S Walksheet Unit Plan"
                                         select z).FirstOrDefault();

                // Each viewport on the active view gets a template based on the kind of view it
                // shows. Views that are neither plans nor sections keep their current template.
                if (viewport.Any<Viewport>())
                {
                    foreach (Viewport vp in viewport)
                    {
                        // The viewport element only places the view on the sheet. The template is
                        // set on the view it shows, looked up through ViewId.
                        Element viewElement = doc.GetElement(vp.ViewId);
                        // got the elevations

                        if (viewElement is ViewPlan)
                        {
                            ViewPlan viewPlan = viewElement as ViewPlan;
                            // Plans are changed only when both plan templates exist, even though
                            // each plan uses just one of them.
                            if (viewPlan != null && viewWalkTempFloor != null && viewWalkTempUnit != null)
                            {
                                // validation the floor plan to get the unit floor plan or the other for area views
                                if (viewPlan.Name.Contains("Unit Floor Plan"))
                                {
                                    // Plans whose name contains "Unit Floor Plan" get the unit
                                    // template, and all other plans get the floor-plan template.
                                    viewPlan.ViewTemplateId = viewWalkTempUnit.Id;
                                }
                                else
                                {
                                    viewPlan.ViewTemplateId = viewWalkTempFloor.Id;
                                }

                            }
                        }
                        else
                        {
                            // Section-type views, which include elevations, get the interior
                            // elevation template when it exists.
                            if (viewElement is ViewSection)
                            {
                                ViewSection viewSection = viewElement as ViewSection;
                                if (viewSection != null && viewWalkTemp != null)
                                {
                                    viewSection.ViewTemplateId = viewWalkTemp.Id;
                                }
                            }
                        }

                    }
                }
                #endregion
            }



            #endregion
            #region return
            else
            {
                // Reached when no title-block instance could be placed. Rolling back here undoes
                // the deletions and the family load.
                t.RollBack();
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            // Commits every change of a run that got through the workbook step. A run where the
            // schedule was found but not placed on the view is committed too.
            t.Commit();
            return Autodesk.Revit.UI.Result.Succeeded;
            #endregion
        }



    }
}
