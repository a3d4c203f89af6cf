/*
 * Builds sheet content for a Revit model from its elements and from a room schedule.
 * getRoomNamesFromData reads the placed rooms and one body row height from a schedule.
 * CreateFamilyAndInsertItIntoDoc turns those into an annotation family with one row of five
 * checkboxes per room, loads it into the project and places an instance, and
 * populateDataForCheckBoxFam then ticks boxes on that stored instance, so these three must run in
 * that order. The general, kitchen and bathroom populate methods find family instances, ceilings,
 * slab edges and rooms by name and write yes/no or text values to the title block and the active
 * view, matching bathroom items to rooms through the two centroid helpers. createShareParameters
 * binds a shared parameter group to sheets, and getStringAtCell reads one Excel cell as text.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace utilities
{
    /// <summary>
    /// None of these methods starts a transaction on the project document, yet most of them change
    /// it by deleting, loading, placing, binding or setting parameters, so the caller must have one
    /// open. The only transaction opened here is on the temporary family document inside
    /// CreateFamilyAndInsertItIntoDoc.
    /// </summary>
    internal class quariTorUtilitiesS
    {

        /// <summary>
        /// Filled through the out argument of LoadFamily in CreateFamilyAndInsertItIntoDoc, and
        /// null until that method reaches its load step.
        /// </summary>
        private Family checkBoxFamily = null;
        /// <summary>
        /// The placed checkbox instance. populateDataForCheckBoxFam reads it without a null check,
        /// so it may only be called on this same object after CreateFamilyAndInsertItIntoDoc has
        /// placed an instance.
        /// </summary>
        private FamilyInstance createdFamilyInstanceOfCheckBoxFamily = null;
        /// <summary>
        /// Adds up SheetColumnWidth over every field of the schedule definition. The loop does not
        /// look at whether a field is hidden, so hidden fields add their width too. Fields of 0.1,
        /// 0.15 and 0.2 give 0.45, and a schedule with no fields gives 0.
        /// </summary>
        public double getScheduleWidthOnSheet(ViewSchedule schEle)
        {

            ScheduleDefinition schDef = schEle.Definition;
            double width = 0.0;

            for (int i = 0; i < schDef.GetFieldCount(); i++)
            {
                width += schDef.GetField(i).SheetColumnWidth;
            }
            return width;

        }

        /// <summary>
        /// Returns the names of rooms that have an area, read from the schedule's body section,
        /// together with the height of its last body row, which CreateFamilyAndInsertItIntoDoc uses
        /// to space its rows of checkboxes. Column 0 must hold the room name, and column 1 must
        /// hold the area or the text "Not Placed".
        /// </summary>
        public Tuple<List<string>, double> getRoomNamesFromData(ViewSchedule viewSchedule, Document doc)
        {

            TableData tableData = viewSchedule.GetTableData();

            TableSectionData tableSectionData = tableData.GetSectionData(SectionType.Body);

            List<string> scheduleData = new List<string>();
            int rowCount = tableSectionData.NumberOfRows;

            int columnCount = tableSectionData.NumberOfColumns;

            // Only the last body row is measured, and that one height sets the spacing of every
            // checkbox row, so schedule rows of differing heights are not reflected.
            double height = tableSectionData.GetRowHeight(rowCount - 1);


            // Parsing the table data

            for (int i = 1; i < rowCount; i++)
            {
                var area = 0.0;
                // Body row 0 is left out, so data is expected from row 1 on. A cell that does not
                // parse as a number leaves area at 0, and the test below then rejects it.
                double.TryParse(viewSchedule.GetCellText(SectionType.Body, i, 1).ToString(), out area);
                // A row is kept only if its area cell is not "Not Placed" and parses to more than
                // 0.005. For example, "152.3" is kept, while "0" and an empty cell are dropped.
                // Text with anything after the number fails TryParse and is dropped as well.
                if(viewSchedule.GetCellText(SectionType.Body, i, 1) != "Not Placed" && area > 0.005d)
                {
                    // Names go in schedule order and duplicates are kept. The family builder gives
                    // each entry its own row, in that same order.
                    scheduleData.Add(viewSchedule.GetCellText(SectionType.Body, i, 0));
                }
            }
            // The height is returned even when no room qualified and the list is empty.
            return new Tuple<List<string>, double>(scheduleData, height);
        }
        /// <summary>
        /// Creates a new annotation family from a fixed template, draws a grid of checkboxes into
        /// it, saves it to the temp folder and closes it. It then deletes any family in doc that
        /// has a type named CheckBoxesFamily, loads the saved file and places an instance at
        /// location in doc's active view. Each box is a red outline plus a grey fill that stays
        /// hidden until a yes/no instance parameter named after the room and finish is set. If the
        /// template has no filled region type or no sheet view, the family is discarded and doc is
        /// left unchanged.
        /// </summary>
        public void CreateFamilyAndInsertItIntoDoc(Document doc, List<string> scheduleData, double height, XYZ location)
        {
            // Used for the saved file name. The lookup in doc further down matches a type with
            // this same literal name, so the two strings must stay in step.
            string familyName = "CheckBoxesFamily";
            // Column titles, left to right. Their order must match floorTakeOffs in
            // populateDataForCheckBoxFam, where a Floor Finish Takeoff value of n selects entry
            // n-1; that list has a sixth entry with no column here.
            List<string> checkBoxTitles = new List<string>() {"LVT", "Carpt", "Tile", "Hardwood", "Concrete" };
            // A fixed absolute template path, so the method depends on that file being present on
            // the machine it runs on.
            string templatePath = "C:\\ProgramData\\Autodesk\\RVT 2023\\Family Templates\\English\\Annotations\\Metric Generic Annotation.rft";
            // GetTempPath ends with a directory separator, so the file name can be appended
            // directly.
            string folderBase = Path.GetTempPath();

            Document familyDoc = doc.Application.NewFamilyDocument(templatePath);


            using (Transaction tx = new Transaction(familyDoc))
            {
                // Every change to the family happens inside this one transaction, and it is
                // committed before the family is saved.
                tx.Start("CreateLine");

                // Removes the first text note that comes with the template, if there is one, so
                // that it does not appear in the finished family.
                var textNote = new FilteredElementCollector(familyDoc).OfCategory(BuiltInCategory.OST_TextNotes).FirstOrDefault();
                if (textNote != null)
                {
                    familyDoc.Delete(textNote.Id);
                }
                var filledRegionType = new FilteredElementCollector(familyDoc).OfClass(typeof(FilledRegionType)).FirstOrDefault();
                // The first element of the Sheets category in the family document serves as the
                // view for every filled region and detail line. Without such a view, or without a
                // filled region type, the else branch runs instead.
                var view = new FilteredElementCollector(familyDoc).OfCategory(BuiltInCategory.OST_Sheets).FirstOrDefault();

                if (view != null && filledRegionType != null)
                {

                    var activeview = view as View;
                    Categories categories = familyDoc.Settings.Categories;
                    Category newCat = categories.get_Item(BuiltInCategory.OST_GenericAnnotation);
                    // The new subcategory gives the outlines their own projection style: red, line
                    // weight 1. Each detail curve below uses it. The name is created only once per
                    // family document, and each call starts a fresh document from the template.
                    Category subCat = categories.NewSubcategory(newCat, "QuariTorCheckBoxColor");
                    subCat.LineColor = new Autodesk.Revit.DB.Color(250, 0, 0);
                    subCat.SetLineWeight(1, GraphicsStyleType.Projection);
                    List<GraphicsStyle> graphicsStyles = new FilteredElementCollector(familyDoc).OfClass(typeof(GraphicsStyle)).Cast<GraphicsStyle>().ToList();

                    GraphicsStyle gs = null;

                    foreach (GraphicsStyle gstl in graphicsStyles)
                    {
                        // If several styles share this name, the last one found is used.
                        if (gstl.Name == "<Invisible lines>")
                        {
                            gs = gstl;

                        }
                    }
                    var rowIndex = 0;
                    var frType = filledRegionType as FilledRegionType;
                    // Recolouring the type affects every filled region made from it, so all the
                    // fills are grey.
                    frType.ForegroundPatternColor = new Autodesk.Revit.DB.Color(128, 128, 128);
                    frType.BackgroundPatternColor = new Autodesk.Revit.DB.Color(128, 128, 128);

                    var startPoint = XYZ.Zero;
                    var lPoint = startPoint;
                    // Box size, the inset of the fill inside the box, and the horizontal gap
                    // between boxes. The layout starts at the family origin and grows right along
                    // X and down along Y.
                    var squareHeight = 0.01172;
                    var fillInset = 0.0015;
                    var boxGap = 0.011;
                    // Vertical gap between rows, derived from the schedule row height passed in.
                    // For a height of 0.02 it is (0.02 - 0.01172) * 1.5 = 0.01242.
                    var translation_vector_height = (height - squareHeight) * 1.5d;

                    // One row of boxes for each entry in scheduleData, with the top row at the
                    // origin and each later row lower.
                    foreach (var title in scheduleData)
                    {

                        // One box for each title across the row, giving five boxes per row.
                        for (int i = 0; i < checkBoxTitles.Count; i++)
                        {

                            // The outline corners run clockwise from the top-left point lPoint:
                            // right along +X, then down along -Y. Each box therefore hangs below
                            // and to the right of lPoint.
                            var p1 = lPoint;
                            var p2 = lPoint + new XYZ(squareHeight, 0, 0);
                            var p3 = lPoint + new XYZ(squareHeight, -squareHeight, 0);
                            var p4 = lPoint + new XYZ(0, -squareHeight, 0);
                            var l1 = Line.CreateBound(p1, p2);
                            var l2 = Line.CreateBound(p2, p3);
                            var l3 = Line.CreateBound(p3, p4);
                            var l4 = Line.CreateBound(p4, p1);


                            // The inner square is inset by fillInset, so a filled box keeps a
                            // visible margin inside its outline.
                            var p11 = lPoint + new XYZ(fillInset, -fillInset, 0);
                            var p21 = lPoint + new XYZ(squareHeight - fillInset, -fillInset, 0);
                            var p31 = lPoint + new XYZ(squareHeight - fillInset, -squareHeight + fillInset, 0);
                            var p41 = lPoint + new XYZ(fillInset, -squareHeight + fillInset, 0);
                            var l11 = Line.CreateBound(p11, p21);
                            var l21 = Line.CreateBound(p21, p31);
                            var l31 = Line.CreateBound(p31, p41);
                            var l41 = Line.CreateBound(p41, p11);


                            // The four inner lines join end to start, which Append needs in order
                            // to form the closed loop that FilledRegion.Create accepts.
                            CurveLoop curveLoop = new CurveLoop();
                            curveLoop.Append(l11);
                            curveLoop.Append(l21);
                            curveLoop.Append(l31);
                            curveLoop.Append(l41);


                            Autodesk.Revit.DB.Transform transform = Autodesk.Revit.DB.Transform.Identity;
                            transform.ScaleBasis(0.5);
                            // Apply the transformation to the curve loop
                            curveLoop.Transform(transform);

                            // A single loop in the list makes a plain filled rectangle in the
                            // family view.
                            var rectangle = FilledRegion.Create(familyDoc, frType.Id, view.Id, new List<CurveLoop>() { curveLoop });
                            // The fill's boundary uses the "<Invisible lines>" style found above,
                            // so only the red detail curves show as the box edge.
                            rectangle.SetLineStyleId(gs.Id);
                            // This visibility parameter is the one the family yes/no parameter
                            // drives below, which turns the fill into the check mark.
                            var visibilityParam = rectangle.get_Parameter(BuiltInParameter.IS_VISIBLE_PARAM);
                            // The parameter name "<room> <finish>" is the key that
                            // populateDataForCheckBoxFam looks up, so the two formats must stay
                            // identical. Two schedule rows with the same room name share the
                            // parameter added for the first one. Passing true makes this an
                            // instance parameter, so it can be set on the placed instance.
                            var param = familyDoc.FamilyManager.get_Parameter($"{title} {checkBoxTitles[i]}") ?? familyDoc.FamilyManager.AddParameter($"{title} {checkBoxTitles[i]}", GroupTypeId.Graphics, SpecTypeId.Boolean.YesNo, true);
                            // Sets the yes/no parameter to 0, so every box starts empty until
                            // populateDataForCheckBoxFam sets it to 1 on the placed instance. When
                            // a room name repeats, the parameter is reused and set to 0 again.
                            familyDoc.FamilyManager.Set(param, 0);
                            // Linking the fill's visibility to the family parameter means that
                            // changing the instance parameter in the project shows or hides just
                            // this fill. When room names repeat, several fills end up linked to
                            // the same parameter.
                            familyDoc.FamilyManager.AssociateElementParameterToFamilyParameter(visibilityParam, param);



                            // The outline is four separate detail curves that are not tied to any
                            // parameter, so it always shows.
                            DetailCurve detailCurve1 = familyDoc.FamilyCreate.NewDetailCurve(activeview, l1);
                            DetailCurve detailCurve2 = familyDoc.FamilyCreate.NewDetailCurve(activeview, l2);
                            DetailCurve detailCurve3 = familyDoc.FamilyCreate.NewDetailCurve(activeview, l3);
                            DetailCurve detailCurve4 = familyDoc.FamilyCreate.NewDetailCurve(activeview, l4);

                            detailCurve1.LineStyle = subCat.GetGraphicsStyle(GraphicsStyleType.Projection);
                            detailCurve2.LineStyle = subCat.GetGraphicsStyle(GraphicsStyleType.Projection);
                            detailCurve3.LineStyle = subCat.GetGraphicsStyle(GraphicsStyleType.Projection);
                            detailCurve4.LineStyle = subCat.GetGraphicsStyle(GraphicsStyleType.Projection);

                            // The next box starts boxGap to the right of this box's right edge, so
                            // box starts step by 0.01172 + 0.011 = 0.02272. The five boxes of a
                            // row start at x = 0, 0.02272, 0.04544, 0.06816 and 0.09088.
                            lPoint = p2 + new XYZ(boxGap, 0, 0);
                        }
                        // The row offset is measured from startPoint by multiplying the row pitch
                        // by the row count. With the 0.01242 gap from above, the pitch is 0.01242
                        // + 0.01172 = 0.02414, so the second row starts at y = -0.02414 and the
                        // third at -0.04828.
                        var translation_vector = -(translation_vector_height + squareHeight) * (rowIndex + 1);

                        lPoint = startPoint + new XYZ(0, translation_vector, 0);
                        rowIndex++;
                    }

                    // Committing must come first, because a document cannot be saved while a
                    // transaction is open.
                    tx.Commit();

                    // Overwriting lets each call replace the file written by the previous call.
                    // MaximumBackups of 1 limits how many numbered backup copies are kept next to
                    // it.
                    SaveAsOptions options = new SaveAsOptions();
                    options.MaximumBackups = 1;
                    options.OverwriteExistingFile = true;
                    familyDoc.SaveAs(folderBase + familyName + ".rfa", options);


                    // The family is already on disk, so the family document is closed without
                    // saving again.
                    familyDoc.Close(false);


                    // From here on the project document is changed, which needs a transaction that
                    // the caller has opened on doc.
                    IEnumerable<FamilySymbol> families = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>();



                    if (families.Any())
                    {

                        // Only a type named exactly CheckBoxesFamily matches. Its whole family is
                        // deleted, which also removes any placed instances of it, so the load
                        // below brings in the freshly built definition.
                        FamilySymbol firstElement = families.FirstOrDefault(x => x.Name == "CheckBoxesFamily");
                        if (firstElement != null)

                        {
                            var existingFamily = firstElement;
                            if (existingFamily != null)
                            {
                                doc.Delete(existingFamily.Family.Id);
                            }
                        }
                    }

                    // Load the family file into the project
                    doc.LoadFamily(folderBase + familyName + ".rfa", new FamilyLoadSettings(), out checkBoxFamily);
                    // checkBoxFamily was just filled by LoadFamily, and its type ids are read from
                    // it.
                    var symbolIds = checkBoxFamily.GetFamilySymbolIds();

                    FamilySymbol symbol = null;
                    // Every type found is activated, which Revit needs before an instance of it
                    // can be placed. If there is more than one type, the last one is the one
                    // placed.
                    foreach (var item in symbolIds)
                    {
                        if (doc.GetElement(item) is FamilySymbol fs)

                        {
                            if (fs != null)
                            {
                                fs.Activate();
                                symbol = fs;
                            }
                        }
                    }

                    // Placed as a view-specific instance in doc's active view at location. It is
                    // stored in the field so that populateDataForCheckBoxFam can set its
                    // parameters.
                    createdFamilyInstanceOfCheckBoxFamily = doc.Create.NewFamilyInstance(location, symbol, doc.ActiveView);

                }
                else
                {
                    // Nothing to build: the family document is closed unsaved.
                    tx.RollBack();
                    familyDoc.Close(false);
                }

            }
        }
        /// <summary>
        /// Points the Revit application at the add-in's shared parameter file and binds every
        /// definition in the "QuariTor Parameters" group to the Sheets category as instance
        /// parameters. If the file cannot be opened, nothing is bound.
        /// </summary>
        public void createShareParameters(Document doc)
        {

            // The shared parameter file is found relative to the running assembly. The directory
            // path is cut just before "Sources", and a fixed relative path is appended. For an
            // assembly in D:\Tools\Sources\bin the base becomes D:\Tools\. The search starts at
            // index 7, so "Sources" must come after the seventh character. If it is not found,
            // IndexOf gives -1 and Remove throws.
            string executingPath = Assembly.GetExecutingAssembly().Location;
            string parentPath = System.IO.Path.GetDirectoryName(executingPath);
            parentPath = parentPath.Remove(parentPath.IndexOf("Sources", "Sources".Length));
            string sharedParaFile = parentPath + @"Utilities\SiteWalkSheetUtils\siteWalkSheetParam.txt";
            string sharedParaGroup = "QuariTor Parameters";
            var app = doc.Application;

            // This sets the shared parameter file for the whole application session, not just this
            // document, and the setting stays in effect after the method returns.
            app.SharedParametersFilename = sharedParaFile;

            DefinitionFile defFile = app.OpenSharedParameterFile();
            if (null == defFile)
            {
                return;
            }
            DefinitionGroup shareGroup = null;
            // get_Item returns null when the file has no group of that name. The loop below is
            // then skipped and nothing is bound.
            shareGroup = defFile.Groups.get_Item(sharedParaGroup);
            Autodesk.Revit.DB.Category sheetCategory = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Sheets);
            CategorySet catSet = app.Create.NewCategorySet();
            catSet.Insert(sheetCategory);
            // One instance binding to the Sheets category is shared by every definition in the
            // group.
            InstanceBinding instanceBind = app.Create.NewInstanceBinding(catSet);
            if (shareGroup != null)
            {
                foreach (ExternalDefinition def in shareGroup.Definitions)
                {
                    // Insert leaves an existing binding in place and returns false when a
                    // definition is already bound, so calling the method again keeps the earlier
                    // bindings.
                    doc.ParameterBindings.Insert(def, instanceBind);
                }
            }
        }


        /// <summary>
        /// Excel cells are 1-based, so row 1 and column 1 is cell A1. An empty or missing cell
        /// gives an empty string. Any other value gives its ToString in the current culture, for
        /// example 3.5 becomes "3.5" under a culture that uses a dot.
        /// </summary>
        public string getStringAtCell(int row, int realColNumb, Worksheet xlworksheet)
        {
            Microsoft.Office.Interop.Excel.Range startCell = (Microsoft.Office.Interop.Excel.Range)xlworksheet.Cells[row, realColNumb];


            string answer = "";

            if (startCell != null)
            {
                if (startCell.Value != null)
                {
                    answer = startCell.Value.ToString();
                }
            }

            return answer;
        }

        /// <summary>
        /// Ticks boxes on the checkbox instance placed by CreateFamilyAndInsertItIntoDoc. Each
        /// placed room's Floor Finish Takeoff integer picks a finish. The instance parameter named
        /// "&lt;room name&gt; &lt;finish&gt;" is then set to 1, which shows that box's fill.
        /// </summary>
        public void populateDataForCheckBoxFam(Document doc)
        {
            // Only placed rooms are visited, since an unplaced room has no Location.
            var allRooms = new FilteredElementCollector(doc).OfClass(typeof(SpatialElement)).WhereElementIsNotElementType().Cast<SpatialElement>().Where(x => x.Category.Name == "Rooms" && x.Location != null).ToList();
            var floorTakeFlag = "Floor Finish Takeoff";
            var floorTakeOffs = new List<string>() { "LVT", "Carpt", "Tile", "Hardwood", "Concrete", "Vinyl" };
            foreach (var item in allRooms)
            {
                var roomName = item.get_Parameter(BuiltInParameter.ROOM_NAME).AsString();
                var value = item.LookupParameter(floorTakeFlag).AsInteger();
                // Values outside 1 to 6 skip the room. For example, a value of 3 picks
                // floorTakeOffs[2], "Tile", so a room named Kitchen sets the parameter "Kitchen
                // Tile".
                if(value < 1 || value > 6)
                {
                    continue;
                }
                var paramName = floorTakeOffs[value - 1];
                // A value of 6 picks "Vinyl", which has no column in the family. Rooms that were
                // not in the schedule list have no parameters at all. In both cases
                // LookupParameter returns null and the Set is skipped.
                var param = createdFamilyInstanceOfCheckBoxFamily.LookupParameter($"{roomName} {paramName}");

                param?.Set(1);


            }
        }

        /// <summary>
        /// Sets yes/no title block parameters to 1 or 0 for a fireplace, a stacked or side-by-side
        /// washer/dryer, a vaulted ceiling and baseboards, based on whether a matching element
        /// exists. It also writes blind counts to the active view. A write is skipped when its
        /// target parameter is missing, and nothing is written when titleBlock is null.
        /// </summary>
        public void populateDataForGeneral(Document doc, FamilyInstance titleBlock)
        {
            var allFamilyInstances = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
            // These are ceiling elements. Vaulted ceilings are found by
            // ceiling type name.
            var allCeilings = new FilteredElementCollector(doc).OfClass(typeof(Ceiling)).WhereElementIsNotElementType().ToList();
            var allRooms = new FilteredElementCollector(doc).OfClass(typeof(SpatialElement)).Where(x => x.Category.Name == "Rooms" && x.Location != null).ToList();


            // A fireplace matches on a substring of either the type name or the family name. The
            // washer/dryer checks below need an exact type name and the Specialty Equipment
            // category.
            var existFirePlace = allFamilyInstances.Where(x => x.Name.Contains("Fire Place") || x.Symbol.FamilyName.Contains("Fire Place")).Count() > 0;

            var existWDSideBySide = allFamilyInstances.Where(x => x.Name.Equals("W/D - Side By Side") && x.Category.Id == new ElementId(BuiltInCategory.OST_SpecialityEquipment)).Count() > 0;
            var existWDStacked = allFamilyInstances.Where(x => x.Name.Equals("W/D - Stacked") && x.Category.Id == new ElementId(BuiltInCategory.OST_SpecialityEquipment)).Count() > 0;

            var existVaultedCeiling = allCeilings.Where(x => x.Name.Contains("Vaulted Ceiling")).Count() > 0;

            // These two are counts, not flags: each instance whose type name or family name equals
            // the text counts once.
            var existHorizontalBlinds = allFamilyInstances.Where(x => x.Name.Equals("Horizontal Blind") || x.Symbol.FamilyName.Equals("Horizontal Blind")).Count();
            var existVerticalBlind = allFamilyInstances.Where(x => x.Name.Equals("Vertical Blind") || x.Symbol.FamilyName.Equals("Vertical Blind")).Count();

            var activeview = doc.ActiveView;


            if (titleBlock != null)
            {
                var ModelParam_pc_Fireplace = titleBlock.LookupParameter("Fireplace");
                if (ModelParam_pc_Fireplace != null)
                {
                    ModelParam_pc_Fireplace.Set(existFirePlace ? 1 : 0);
                }
            }

            if (titleBlock != null)
            {
                var ModelParam_pc_WDStaked = titleBlock.LookupParameter("WD Staked");
                if (ModelParam_pc_WDStaked != null)
                {
                    ModelParam_pc_WDStaked.Set(existWDStacked ? 1 : 0);
                }
            }
            if (titleBlock != null)
            {
                var ModelParam_pc_SideBySide = titleBlock.LookupParameter("Side by Side");
                if (ModelParam_pc_SideBySide != null)
                {
                    ModelParam_pc_SideBySide.Set(existWDSideBySide ? 1 : 0);
                }
            }
            if (titleBlock != null)
            {
                var ModelParam_pc_VaultedCeiling = titleBlock.LookupParameter("Vaulted Ceiling");
                if (ModelParam_pc_VaultedCeiling != null)
                {
                    ModelParam_pc_VaultedCeiling.Set(existVaultedCeiling ? 1 : 0);

                }
            }
            if (titleBlock != null)
            {

                var ModelParam_pc_Baseboards = titleBlock.LookupParameter("Baseboard");
                // True when any placed room has Baseboard Takeoff equal to 1. The parameter is
                // read on every room, so each room must have it.
                var existBaseBoards = allRooms.Any(x => x.LookupParameter("Baseboard Takeoff").AsInteger() == 1 );
                if (ModelParam_pc_Baseboards != null)
                {
                    ModelParam_pc_Baseboards.Set(existBaseBoards ? 1 : 0);

                }
            }
            if (titleBlock != null)
            {
                // The blind counts go to parameters on the active view, not the title block,
                // although they are still written only when titleBlock is not null. A count of 0
                // is written as 0.
                var ModelParam_pc_BlindsH = activeview.LookupParameter("Blinds (Horizontal)");
                if (ModelParam_pc_BlindsH != null)
                {
                    ModelParam_pc_BlindsH.Set(existHorizontalBlinds > 0 ? existHorizontalBlinds : 0);

                }
            }
            if (titleBlock != null)
            {
                var ModelParam_pc_BlindsV = activeview.LookupParameter("Blinds (Vertical)");
                if (ModelParam_pc_BlindsV != null)
                {
                    ModelParam_pc_BlindsV.Set(existVerticalBlind > 0 ? existVerticalBlind : 0);
                }
            }
        }

        /// <summary>
        /// Writes kitchen flags to the title block: vent hood, microwave, and each of the two
        /// soffit kinds. It also writes text measurements to the active view: the greatest soffit
        /// height and one refrigerator's width and height, all in inches, or "-" when nothing was
        /// found.
        /// </summary>
        public void populateDataForKitchen(Document doc, FamilyInstance titleBlock)
        {
            var allFamilyInstances = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
            var allCeilings = new FilteredElementCollector(doc).OfClass(typeof(Ceiling)).WhereElementIsNotElementType().ToList();

            //VentHood
            var existVentHood = allFamilyInstances.Where(x => x.Name.ToLower().Contains("hood") || x.Symbol.Family.Name.ToLower().Contains("hood")).Count();

            //microwave
            var existMicrowave = allFamilyInstances.Where(x => (x.Name.ToLower().Contains("microwave") || x.Symbol.Family.Name.ToLower().Contains("microwave")) && x.Category.Id == new ElementId(BuiltInCategory.OST_SpecialityEquipment)).Count();

            //floor        Soffit Above Entire Kitchen   Soffit Above Cabinets Only
            var raisedCeilingCount = allCeilings.Where(x => x.Name.Contains("Rised Ceiling")).Count();
            // Soffits are ceilings whose name contains one of two fixed phrases. These are lazy
            // queries over the list, and each Any, foreach and Count below runs them again; the
            // list does not change in between, so the results agree.
            var soffitAboveEntireKitchen = allCeilings.Where(x => x.Name.Contains("Soffit Above Entire Kitchen"));
            var soffitOnlyAboveCabinets = allCeilings.Where(x => x.Name.Contains("Soffit Only Above Cabinets"));
            List<double> soffitDataList = new List<double>();
            double soffitHeight = 0;


            if (soffitAboveEntireKitchen.Any())
            {
                foreach (var item in soffitAboveEntireKitchen)
                {
                    var soffSerParam = item.get_Parameter(BuiltInParameter.CEILING_HEIGHTABOVELEVEL_PARAM);
                    if (soffSerParam != null)
                    {
                        soffitDataList.Add(Math.Abs(soffSerParam.AsDouble()));
                    }

                }
            }
            if (soffitOnlyAboveCabinets.Any())
            {
                foreach (var item in soffitOnlyAboveCabinets)
                {
                    var soffSerParam = item.get_Parameter(BuiltInParameter.CEILING_HEIGHTABOVELEVEL_PARAM);
                    if (soffSerParam != null)
                    {
                        soffitDataList.Add(Math.Abs(soffSerParam.AsDouble()));
                    }

                }
            }
            if (soffitDataList.Any())
            {

                // The height above level of each soffit is made positive with Math.Abs and is in
                // feet. The largest is taken, multiplied by 12 to give inches, and rounded to two
                // decimals, so soffits at 8 and 8.5 give 102. If no soffit has the parameter,
                // soffitHeight stays 0 and "-" is written later.
                soffitHeight = Math.Round(soffitDataList.Max() * 12, 2);
            }



            //Refrigerator
            var refrigerator = allFamilyInstances.Where(x => x.Name.ToLower().Contains("refrigerator") && x.Category.Id == new ElementId(BuiltInCategory.OST_SpecialityEquipment)).FirstOrDefault();

            // Only the first Specialty Equipment instance with "refrigerator" in its type name is
            // measured. Its Width O/A and Height O/A are multiplied by 12 and rounded to whole
            // inches: 2.75 gives 33, and 5.8 gives 69.6, which rounds to 70. A missing parameter
            // leaves 0.
            double width = 0;
            double height = 0;
            if (refrigerator != null)
            {
                var wid = refrigerator.LookupParameter("Width O/A");
                if (wid != null)
                {
                    width = Math.Round(wid.AsDouble() * 12, 0);
                }

                var hg = refrigerator.LookupParameter("Height O/A");
                if (hg != null)
                {
                    height = Math.Round(hg.AsDouble() * 12, 0);
                }
            }

            var activeview = doc.ActiveView;


            if (titleBlock != null)
            {
                // The vent hood and microwave counts are reduced to 1 or 0 here. The hood matches
                // "hood" in the type or family name in any category, while the microwave also
                // needs the Specialty Equipment category.
                var ModelParam_pc_VentHood = titleBlock.LookupParameter("Vent Hood");
                if (ModelParam_pc_VentHood != null)
                {
                    ModelParam_pc_VentHood.Set(existVentHood > 0 ? 1 : 0);
                }
            }

            if (titleBlock != null)
            {
                var ModelParam_pc_Microwave = titleBlock.LookupParameter("Microwave");
                if (ModelParam_pc_Microwave != null)
                {
                    ModelParam_pc_Microwave.Set(existMicrowave > 0 ? 1 : 0);
                }
            }
            if (titleBlock != null)
            {
                // Each soffit flag is 1 when at least one ceiling of that kind exists, whether or
                // not its height parameter was read.
                var ModelParam_pc_SoffitAboveKitchen = titleBlock.LookupParameter("Soffit Above Entire Kitchen");
                if (ModelParam_pc_SoffitAboveKitchen != null)
                {
                    ModelParam_pc_SoffitAboveKitchen.Set(soffitAboveEntireKitchen.Count() > 0 ? 1 : 0);
                }
            }
            if (titleBlock != null)
            {
                var ModelParam_pc_SoffitAboveCabinets = titleBlock.LookupParameter("Soffit Above Cabinets Only");
                if (ModelParam_pc_SoffitAboveCabinets != null)
                {
                    ModelParam_pc_SoffitAboveCabinets.Set(soffitOnlyAboveCabinets.Count() > 0 ? 1 : 0);
                }
            }
            if (titleBlock != null)
            {
                var ModelParam_pc_soffitHeight = activeview.LookupParameter("Soffit Drop (H)");
                if (ModelParam_pc_soffitHeight != null)
                {
                    // Written as text: 102 becomes "102", 101.25 stays "101.25", and 0 becomes
                    // "-".
                    ModelParam_pc_soffitHeight.Set(soffitHeight > 0 ? soffitHeight.ToString() : "-");
                }
            }

            if (titleBlock != null)
            {
                var ModelParam_pc_Height = activeview.LookupParameter("Refrigerator H");
                if (ModelParam_pc_Height != null)
                {
                    ModelParam_pc_Height.Set(height > 0 ? height.ToString() : "-");
                }
            }
            if (titleBlock != null)
            {
                var ModelParam_pc_Width = activeview.LookupParameter("Refrigerator W");
                if (ModelParam_pc_Width != null)
                {
                    ModelParam_pc_Width.Set(width > 0 ? width.ToString() : "-");
                }
            }
        }

        /// <summary>
        /// Writes bathroom values for each bath slot: mirror and tile heights as text on the active
        /// view, and yes/no flags for tubs, surrounds and shower doors on the title block. A room
        /// counts as a bath when its name contains "bath" in any case. The slot comes from the name
        /// containing "BATH 1" or "BATH 2" in capitals, and any other bath falls to the unnumbered
        /// slot. existBath3 gates that slot for some items, but not for mirrors, garden tubs or
        /// bath surrounds.
        /// </summary>
        public void populateDataForBathroom(Document doc, FamilyInstance titleBlock, bool existBath3)
        {
            var activeview = doc.ActiveView;
            var allRooms = new FilteredElementCollector(doc).OfClass(typeof(SpatialElement)).Where(x => x.Category.Name == "Rooms"  && x.Location != null).ToList();
            var allFamilyInstances = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
            // Mirrors are the slab edges whose name contains "mirror". The mirror height is read
            // from the SlabEdge type.
            var allMirrors = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_EdgeSlab).WhereElementIsNotElementType().Where(x => x.Name.ToLower().Contains("mirror")).Cast<SlabEdge>().ToList();
            var bathRooms = allRooms.Where(x => x.Name.ToLower().Contains("bath")).ToList();
            List<Tuple<Element, XYZ>> bathCentres = new List<Tuple<Element, XYZ>>();
            if (bathRooms.Any())
            {
                foreach (var item in bathRooms)
                {
                    var bb = item.get_BoundingBox(null);
                    if (bb != null)
                    {
                        // The centre of each bath's bounding box, not of the room's shape, is used
                        // when a mirror in a powder room looks for the nearest bath. Rooms without
                        // a bounding box are left out.
                        var centriod = (bb.Min + bb.Max) / 2;
                       
                        bathCentres.Add(new Tuple<Element, XYZ>(item, centriod));
                    }
                }
            }
            if (allMirrors.Any())
            {
                foreach (var mirror in allMirrors)
                {
                    var mirrorType = mirror.SlabEdgeType;
                    // The height comes from the slab edge type, so every mirror of one type gives
                    // the same value. It is null when the type lacks "Shared Height", and then no
                    // value is written for that mirror.
                    var ModelParam_pc_Mirrorheight = mirrorType.LookupParameter("Shared Height");


                    // May be null when the edge has no solid above the volume threshold, and the
                    // mirror is then passed over.
                    var centriodMirror = getCentroidForMirror(mirror);

               


                    // Every room is tested here, not just baths, so that a mirror inside a powder
                    // room can be found. A mirror inside the widened boxes of several rooms is
                    // written once for each match, and a later match to the same slot overwrites
                    // the earlier value.
                    foreach (var item in allRooms)
                    {
                        var bb = item.get_BoundingBox(null);
                        var offset = 0.2;
                        if (bb != null && centriodMirror != null)
                        {
                            // A plan-only containment test with 0.2 of tolerance; Z is ignored.
                            // For a box from (0, 0) to (10, 8), points with X from -0.2 to 10.2
                            // and Y from -0.2 to 8.2 match, so a centroid at (10.1, 4) still
                            // counts.
                            if ((bb.Min.X - offset) <= centriodMirror.X && (bb.Min.Y - offset) <= centriodMirror.Y && (bb.Max.X + offset) >= centriodMirror.X && (bb.Max.Y + offset) >= centriodMirror.Y)
                            {
                                // A mirror inside a powder room is written to the bath whose
                                // centre is nearest the mirror. This needs at least one bath room
                                // with a bounding box, or bathsByDistance[0] has nothing to read.
                                if (item.Name.Contains("POWDER"))
                                {
                                    var bathsByDistance = new List<Tuple<double, Element>>();


                                    foreach (var bath in bathCentres)
                                    {
                                        var distance = centriodMirror.DistanceTo(bath.Item2);
                                        bathsByDistance.Add(new Tuple<double, Element>(distance, bath.Item1));
                                    }

                                    // Sorting by distance puts the nearest bath centre first. With
                                    // bath centres 3 and 7 away, the mirror height goes to the
                                    // bath that is 3 away.
                                    bathsByDistance = bathsByDistance.OrderBy(x => x.Item1).ToList();

                                    var ownerRoom = bathsByDistance[0].Item2;
                                    if (ownerRoom.Name.Contains("BATH 1"))
                                    {
                                        var ModelParam_pc_bath1 = activeview.LookupParameter("Mirror (H) Bath1");
                                        if (ModelParam_pc_Mirrorheight != null && ModelParam_pc_bath1 != null)
                                        {
                                            // Feet multiplied by 12 and rounded to one decimal,
                                            // written as text: 3.5 gives "42" and 3.4583 gives
                                            // "41.5".
                                            ModelParam_pc_bath1.Set(Math.Round(ModelParam_pc_Mirrorheight.AsDouble() * 12, 1).ToString());
                                        }
                                    }
                                    else if (ownerRoom.Name.Contains("BATH 2"))
                                    {
                                        var ModelParam_pc_bath2 = activeview.LookupParameter("Mirror (H) Bath2");
                                        if (ModelParam_pc_Mirrorheight != null && ModelParam_pc_bath2 != null)
                                        {
                                            ModelParam_pc_bath2.Set(Math.Round(ModelParam_pc_Mirrorheight.AsDouble() * 12, 1).ToString());
                                        }
                                    }
                                    else
                                    {
                                        var ModelParam_pc_bath3 = activeview.LookupParameter("Mirror (H) Bath");
                                        if (ModelParam_pc_Mirrorheight != null && ModelParam_pc_bath3 != null)
                                        {
                                            ModelParam_pc_bath3.Set(Math.Round(ModelParam_pc_Mirrorheight.AsDouble() * 12, 1).ToString());
                                        }
                                    }
                                }
                                else if (item.Name.ToLower().Contains("bath"))
                                {
                                    // Outside powder rooms, only baths receive a mirror height,
                                    // and a mirror found in any other room is passed over.
                                    if (item.Name.Contains("BATH 1"))
                                    {
                                        var ModelParam_pc_bath1 = activeview.LookupParameter("Mirror (H) Bath1");
                                        if (ModelParam_pc_Mirrorheight != null && ModelParam_pc_bath1 != null)
                                        {
                                            ModelParam_pc_bath1.Set(Math.Round(ModelParam_pc_Mirrorheight.AsDouble() * 12, 1).ToString());
                                        }
                                    }
                                    else if (item.Name.Contains("BATH 2"))
                                    {
                                        var ModelParam_pc_bath2 = activeview.LookupParameter("Mirror (H) Bath2");
                                        if (ModelParam_pc_Mirrorheight != null && ModelParam_pc_bath2 != null)
                                        {
                                            ModelParam_pc_bath2.Set(Math.Round(ModelParam_pc_Mirrorheight.AsDouble() * 12, 1).ToString());
                                        }
                                    }
                                    else
                                    {
                                        var ModelParam_pc_bath3 = activeview.LookupParameter("Mirror (H) Bath");
                                        if (ModelParam_pc_Mirrorheight != null && ModelParam_pc_bath3 != null)
                                        {
                                            ModelParam_pc_bath3.Set(Math.Round(ModelParam_pc_Mirrorheight.AsDouble() * 12, 1).ToString());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Tub tile items are instances whose type name contains both "bath" and "tile". Their
            // Surround Height goes to the bath whose widened box holds the item's centroid,
            // rounded the same way as the mirror heights.
            var allBathTileSf = allFamilyInstances.Where(x => x.Name.ToLower().Contains("bath") && x.Name.ToLower().Contains("tile")).ToList();
            if (allBathTileSf.Any())
            {
                foreach (var sf in allBathTileSf)
                {

                    var sfSerParam = sf.LookupParameter("Surround Height");
                    // A null centroid, from an instance with no qualifying solid, means no bath
                    // can match the item.
                    var centriodTile = getCentroidFromElement(sf);
                    foreach (var item in bathRooms)
                    {
                        var bb = item.get_BoundingBox(null);
                        var offset = 0.2;
                        if (bb != null && centriodTile != null)
                        {
                            if ((bb.Min.X - offset) <= centriodTile.X && (bb.Min.Y - offset) <= centriodTile.Y && (bb.Max.X + offset) >= centriodTile.X && (bb.Max.Y + offset) >= centriodTile.Y)
                            {
                                if (item.Name.Contains("BATH 1"))
                                {
                                    var ModelParam_pc_Bath1 = activeview.LookupParameter("Tub Tile (H) Bath1");
                                    if (sfSerParam != null && ModelParam_pc_Bath1 != null)
                                    {
                                        ModelParam_pc_Bath1.Set(Math.Round(sfSerParam.AsDouble() * 12, 1).ToString());
                                    }
                                }
                                else if (item.Name.Contains("BATH 2"))
                                {
                                    var ModelParam_pc_Bath2 = activeview.LookupParameter("Tub Tile (H) Bath2");
                                    if (sfSerParam != null && ModelParam_pc_Bath2 != null)
                                    {
                                        ModelParam_pc_Bath2.Set(Math.Round(sfSerParam.AsDouble() * 12, 1).ToString());
                                    }
                                }
                                else if (existBath3)
                                {
                                    // The unnumbered slot is written only when the caller passes
                                    // existBath3 as true; otherwise tile in that bath is not
                                    // recorded.
                                    var ModelParam_pc_Bath3 = activeview.LookupParameter("Tub Tile (H) Bath");
                                    if (sfSerParam != null && ModelParam_pc_Bath3 != null)
                                    {
                                        ModelParam_pc_Bath3.Set(Math.Round(sfSerParam.AsDouble() * 12, 1).ToString());
                                    }
                                }
                            }
                        }
                    }
                }
            }



            // Shower tile uses the same room test and rounding as tub tile, with the single phrase
            // "shower tile" in the type name.
            var allShowerTileSf = allFamilyInstances.Where(x => x.Name.ToLower().Contains("shower tile")).ToList();
            if (allShowerTileSf.Any())
            {
                foreach (var sf in allShowerTileSf)
                {

                    var sfSerParam = sf.LookupParameter("Surround Height");
                    var centriodTile = getCentroidFromElement(sf);
                    foreach (var item in bathRooms)
                    {
                        var bb =  item.get_BoundingBox(null);
                        var offset = 0.2;
                        if (bb != null && centriodTile != null)
                        {
                            if ((bb.Min.X - offset) <= centriodTile.X && (bb.Min.Y - offset) <= centriodTile.Y && (bb.Max.X + offset) >= centriodTile.X && (bb.Max.Y + offset) >= centriodTile.Y)
                            {
                                if (item.Name.Contains("BATH 1"))
                                {
                                    var ModelParam_pc_Bath1 = activeview.LookupParameter("Shower Tile (H) Bath1");
                                    if (sfSerParam != null && ModelParam_pc_Bath1 != null)
                                    {
                                        ModelParam_pc_Bath1.Set(Math.Round(sfSerParam.AsDouble() * 12, 1).ToString());
                                    }
                                }
                                else if (item.Name.Contains("BATH 2"))
                                {
                                    var ModelParam_pc_Bath2 = activeview.LookupParameter("Shower Tile (H) Bath2");
                                    if (sfSerParam != null && ModelParam_pc_Bath2 != null)
                                    {
                                        ModelParam_pc_Bath2.Set(Math.Round(sfSerParam.AsDouble() * 12, 1).ToString());
                                    }
                                }
                                else if (existBath3)
                                {
                                    var ModelParam_pc_Bath3 = activeview.LookupParameter("Shower Tile (H) Bath");
                                    if (sfSerParam != null && ModelParam_pc_Bath3 != null)
                                    {
                                        ModelParam_pc_Bath3.Set(Math.Round(sfSerParam.AsDouble() * 12, 1).ToString());
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Tub, surround and door items only set title block flags to 1. Nothing in this method
            // sets a flag back to 0, so a flag that is already 1 stays 1 when the item is no
            // longer in the model.
            var allTubStandard = allFamilyInstances.Where(x => x.Name.ToLower().Contains("tub") && x.Name.ToLower().Contains("standard")).ToList();
            if (allTubStandard.Any())
            {
                foreach (var ts in allTubStandard)
                {
                    var centriodTS = getCentroidFromElement(ts);
                    foreach (var item in bathRooms)
                    {
                        var bb = item.get_BoundingBox(null);
                        var offset = 0.2;
                        if (bb != null && centriodTS != null)
                        {
                            if ((bb.Min.X - offset) <= centriodTS.X && (bb.Min.Y - offset) <= centriodTS.Y && (bb.Max.X + offset) >= centriodTS.X && (bb.Max.Y + offset) >= centriodTS.Y)
                            {
                                if (item.Name.Contains("BATH 1"))
                                {
                                    var ModelParam_pc_StandardTubB1 = titleBlock.LookupParameter("Standard Tub B1");
                                    if (ModelParam_pc_StandardTubB1 != null)
                                    {
                                        ModelParam_pc_StandardTubB1.Set(1);
                                    }

                                }
                                else if (item.Name.Contains("BATH 2"))
                                {
                                    var ModelParam_pc_StandardTubB2 = titleBlock.LookupParameter("Standard Tub B2");
                                    if (ModelParam_pc_StandardTubB2 != null)
                                    {
                                        ModelParam_pc_StandardTubB2.Set(1);
                                    }
                                }
                                else if (existBath3)
                                {
                                    var ModelParam_pc_StandardTubB = titleBlock.LookupParameter("Standard Tub B");
                                    if (ModelParam_pc_StandardTubB != null)
                                    {
                                        ModelParam_pc_StandardTubB.Set(1);
                                    }
                                }
                            }
                        }
                    }
                }
            }


            // Garden tubs need both "tub" and "garden" in the type name.
            var allTubGarden = allFamilyInstances.Where(x => x.Name.ToLower().Contains("tub") && x.Name.ToLower().Contains("garden")).ToList();
            if (allTubGarden.Any())
            {
                foreach (var ts in allTubGarden)
                {
                    var centriodTG = getCentroidFromElement(ts);
                    foreach (var item in bathRooms)
                    {
                        var bb = item.get_BoundingBox(null);
                        var offset = 0.2;
                        if (bb != null && centriodTG != null)
                        {
                            if ((bb.Min.X - offset) <= centriodTG.X && (bb.Min.Y - offset) <= centriodTG.Y && (bb.Max.X + offset) >= centriodTG.X && (bb.Max.Y + offset) >= centriodTG.Y)
                            {
                                if (item.Name.Contains("BATH 1"))
                                {
                                    var ModelParam_pc_GardenTubB1 = titleBlock.LookupParameter("Garden Tub B1");
                                    if (ModelParam_pc_GardenTubB1 != null)
                                    {
                                        ModelParam_pc_GardenTubB1.Set(1);
                                    }

                                }
                                else if (item.Name.Contains("BATH 2"))
                                {
                                    var ModelParam_pc_GardenTubB2 = titleBlock.LookupParameter("Garden Tub B2");
                                    if (ModelParam_pc_GardenTubB2 != null)
                                    {
                                        ModelParam_pc_GardenTubB2.Set(1);
                                    }
                                }
                                else
                                {
                                    // This fallback runs for any other bath without checking
                                    // existBath3, unlike the standard tub case.
                                    var ModelParam_pc_GardenTubB = titleBlock.LookupParameter("Garden Tub B");
                                    if (ModelParam_pc_GardenTubB != null)
                                    {
                                        ModelParam_pc_GardenTubB.Set(1);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Bath surrounds need both "bath" and "surround" in the type name. A surround without
            // "bath" in its name is left to the shower surround block below.
            var allBathSurround = allFamilyInstances.Where(x => x.Name.ToLower().Contains("bath") && x.Name.ToLower().Contains("surround")).ToList();
            if (allBathSurround.Any())
            {
                foreach (var bs in allBathSurround)
                {
                    var centriodTG = getCentroidFromElement(bs);
                    foreach (var item in bathRooms)
                    {
                        var bb = item.get_BoundingBox(null);
                        var offset = 0.2;
                        if (bb != null && centriodTG != null)
                        {
                            if ((bb.Min.X - offset) <= centriodTG.X && (bb.Min.Y - offset) <= centriodTG.Y && (bb.Max.X + offset) >= centriodTG.X && (bb.Max.Y + offset) >= centriodTG.Y)
                            {
                                if (item.Name.Contains("BATH 1"))
                                {
                                    var ModelParam_pc_BathSurroundB1 = titleBlock.LookupParameter("Bath Surround B1");
                                    if (ModelParam_pc_BathSurroundB1 != null)
                                    {
                                        ModelParam_pc_BathSurroundB1.Set(1);
                                    }
                                }
                                else if (item.Name.Contains("BATH 2"))
                                {
                                    var ModelParam_pc_BathSurroundB2 = titleBlock.LookupParameter("Bath Surround B2");
                                    if (ModelParam_pc_BathSurroundB2 != null)
                                    {
                                        ModelParam_pc_BathSurroundB2.Set(1);
                                    }
                                }
                                else
                                {
                                    var ModelParam_pc_BathSurroundB3 = titleBlock.LookupParameter("Bath Surround B");
                                    if (ModelParam_pc_BathSurroundB3 != null)
                                    {
                                        ModelParam_pc_BathSurroundB3.Set(1);
                                    }
                                }
                            }
                        }
                    }
                }
            }


            //Shower Surround
            var allShowerSurround = allFamilyInstances.Where(x => x.Name.ToLower().Contains("shower surround")).ToList();
            // Shower surrounds follow the same room test and flag pattern, with the unnumbered
            // slot gated by existBath3.
            if (allShowerSurround.Any())
            {
                foreach (var bs in allShowerSurround)
                {
                    var centriodTG = getCentroidFromElement(bs);
                    foreach (var item in bathRooms)
                    {
                        var bb = item.get_BoundingBox(null);
                        var offset = 0.2;
                        if (bb != null && centriodTG != null)
                        {
                            if ((bb.Min.X - offset) <= centriodTG.X && (bb.Min.Y - offset) <= centriodTG.Y && (bb.Max.X + offset) >= centriodTG.X && (bb.Max.Y + offset) >= centriodTG.Y)
                            {
                                if (item.Name.Contains("BATH 1"))
                                {
                                    var ModelParam_pc_ShowerSurroundB1 = titleBlock.LookupParameter("Shower Surround B1");
                                    if (ModelParam_pc_ShowerSurroundB1 != null)
                                    {
                                        ModelParam_pc_ShowerSurroundB1.Set(1);
                                    }
                                }
                                else if (item.Name.Contains("BATH 2"))
                                {
                                    var ModelParam_pc_ShowerSurroundB2 = titleBlock.LookupParameter("Shower Surround B2");
                                    if (ModelParam_pc_ShowerSurroundB2 != null)
                                    {
                                        ModelParam_pc_ShowerSurroundB2.Set(1);
                                    }
                                }
                                else if (existBath3)
                                {
                                    var ModelParam_pc_ShowerSurroundB3 = titleBlock.LookupParameter("Shower Surround B");
                                    if (ModelParam_pc_ShowerSurroundB3 != null)
                                    {
                                        ModelParam_pc_ShowerSurroundB3.Set(1);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Shower doors need "shower" and "door" anywhere in the type name, in either order.
            var allShowerDoor = allFamilyInstances.Where(x => x.Name.ToLower().Contains("shower") && x.Name.ToLower().Contains("door")).ToList();
            if (allShowerDoor.Any())
            {
                foreach (var bs in allShowerDoor)
                {
                    var centriodTG = getCentroidFromElement(bs);
                    foreach (var item in bathRooms)
                    {
                        var bb = item.get_BoundingBox(null);
                        var offset = 0.2;
                        if (bb != null && centriodTG != null)
                        {
                            if ((bb.Min.X - offset) <= centriodTG.X && (bb.Min.Y - offset) <= centriodTG.Y && (bb.Max.X + offset) >= centriodTG.X && (bb.Max.Y + offset) >= centriodTG.Y)
                            {
                                if (item.Name.Contains("BATH 1"))
                                {
                                    var ModelParam_pc_ShowerDoorB1 = titleBlock.LookupParameter("Shower Door B1");
                                    if (ModelParam_pc_ShowerDoorB1 != null)
                                    {
                                        ModelParam_pc_ShowerDoorB1.Set(1);
                                    }
                                }
                                else if (item.Name.Contains("BATH 2"))
                                {
                                    var ModelParam_pc_ShowerDoorB2 = titleBlock.LookupParameter("Shower Door B2");
                                    if (ModelParam_pc_ShowerDoorB2 != null)
                                    {
                                        ModelParam_pc_ShowerDoorB2.Set(1);
                                    }
                                }
                                else if (existBath3)
                                {
                                    var ModelParam_pc_ShowerDoorB3 = titleBlock.LookupParameter("Shower Door B");
                                    if (ModelParam_pc_ShowerDoorB3 != null)
                                    {
                                        ModelParam_pc_ShowerDoorB3.Set(1);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the centroid, in model coordinates, of a solid in the element's geometry whose
        /// volume is above 0.05 cubic feet, or null when there is none. Solids at the top level are
        /// used when there are any. Otherwise the solids inside each geometry instance are
        /// searched. When several solids qualify, the last one wins.
        /// </summary>
        public XYZ getCentroidFromElement(Element element)
        {
            XYZ centroid = null;
            var g = element.get_Geometry(new Options());
            // Any checks only the top level. If there is at least one solid there, nested
            // instances are never searched, even when all those solids are too small, so the
            // result can be null.
            if (g.Any(x => x is Solid))
            {
                foreach (var gObj in g)
                {
                    if(gObj  is Solid)
                    {
                        Solid s = gObj   as Solid;
                        if (null != s)
                        {
                            // The volume test passes over empty or near-empty solids, whose
                            // centroid would not represent where the element sits.
                            if (s.Volume > 0.05d)
                            {
                                centroid = s.ComputeCentroid();
                            }

                        }
                    }
                }
            }
            else
            {
                foreach (GeometryObject gObj in g)
                {
                    if(gObj is GeometryInstance)
                    {
                        GeometryInstance gInst = gObj as GeometryInstance;
                        if (null != gInst)
                        {
                            // Instance geometry is in the project's coordinates, unlike
                            // GetSymbolGeometry, so the centroid can be compared with room
                            // bounding boxes directly.
                            var copyGO = gInst.GetInstanceGeometry();

                            foreach (GeometryObject gOcopyGO in copyGO)
                            {
                                if (gOcopyGO is Solid)
                                {
                                    Solid s = gOcopyGO as Solid;
                                    if (s.Volume > 0.05d)
                                    {
                                        centroid = s.ComputeCentroid();
                                    }

                                }

                            }
                        }
                    }
                }
            }
            return centroid;
        }
        /// <summary>
        /// Runs the same search as getCentroidFromElement with a lower volume threshold of 0.01, so
        /// thinner solids still give a centroid. populateDataForBathroom uses it for the slab edges
        /// it treats as mirrors.
        /// </summary>
        public XYZ getCentroidForMirror(Element mirror)
        {
            XYZ centroid = null;
            var g = mirror.get_Geometry(new Options());
            if (g.Any(x => x is Solid))
            {
                foreach (var gObj in g)
                {
                    if(gObj is Solid)
                    {
                        Solid s = gObj as Solid;
                        if (null != s)
                        {
                            if (s.Volume > 0.01d)
                            {
                                centroid = s.ComputeCentroid();
                            }

                        }
                    }
                }
            }
            else
            {
                foreach (GeometryObject gObj in g)
                {
                    if (gObj is GeometryInstance)
                    {
                        GeometryInstance gInst = gObj as GeometryInstance;
                        if (null != gInst)
                        {
                            var copyGO = gInst.GetInstanceGeometry();

                            foreach (GeometryObject gOcopyGO in copyGO)
                            {
                                // The as cast gives null for anything that is not a solid, and the
                                // check below passes over those.
                                Solid s = gOcopyGO as Solid;
                                if (null != s)
                                {
                                    if (s.Volume > 0.01d)
                                    {
                                        centroid = s.ComputeCentroid();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Null when no solid passes the threshold, and populateDataForBathroom then passes
            // over that mirror.
            return centroid;
        }

    }


}
