/*
 * Runs the walk-sheet commands against copies of examples/walksheet.model, optionally edited as
 * text before opening, so every test starts from an unchanged model. The helpers fetch fixed
 * elements: element 3 is the sheet, and the title block and checklist are found among the elements
 * a collector scoped to view 3 returns. Most commands go through TestHost.Run, which captures what
 * they print. The workbook test calls Execute directly. When siteWalkSheet opens its file dialog,
 * a Windows Forms timer finds the dialog and either cancels it or types a path and presses Open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ClosedXML.Excel;
using Xunit;
using Forms = System.Windows.Forms;

namespace cymeDex.Tests
{
    /// <summary>Site Walk Sheet, Eraser and their sheet-only availability on examples/walksheet.model.</summary>
    public class WalkSheetTests
    {
        static Document Doc(UIApplication uiApp) => uiApp.ActiveUIDocument.Document;
        /// <summary>
        /// Element 3 is cast to ViewSheet, so the cast throws if that id ever stops being the
        /// sheet.
        /// </summary>
        static ViewSheet Sheet(UIApplication uiApp) => (ViewSheet)Doc(uiApp).GetElement(new ElementId(3));
        /// <summary>
        /// Single throws unless the sheet view holds exactly one title block.
        /// </summary>
        static FamilyInstance TitleBlock(UIApplication uiApp) => new FilteredElementCollector(Doc(uiApp), new ElementId(3))
            .OfCategory(BuiltInCategory.OST_TitleBlocks).Cast<FamilyInstance>().Single();
        /// <summary>
        /// Picked by family name. Single also fails if the rebuilt checklist were left beside the
        /// old one.
        /// </summary>
        static FamilyInstance Checklist(UIApplication uiApp) => new FilteredElementCollector(Doc(uiApp), new ElementId(3))
            .OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single(x => x.Name == "CheckBoxesFamily");

        [Fact]
        public void CommandEnablerAllowsSheetsOnly()
        {
            UIApplication uiApp = TestHost.Open("walksheet.model");
            // The freshly opened model's active view is the sheet, so the command is available.
            Assert.True(new CommandEnabler().IsCommandAvailable(uiApp, new CategorySet()));
            // Element 4 is made the active view, and the command is then unavailable there.
            uiApp.ActiveUIDocument.ActiveView = (View)Doc(uiApp).GetElement(new ElementId(4));
            Assert.False(new CommandEnabler().IsCommandAvailable(uiApp, new CategorySet()));
            // No project open: no active UI document.
            Assert.False(new CommandEnabler().IsCommandAvailable(new UIApplication(new Autodesk.Revit.ApplicationServices.Application()), new CategorySet()));
        }

        [Fact]
        public void EraserClearsSheetTitleBlockAndChecklist()
        {
            UIApplication uiApp = TestHost.Open("walksheet.model");

            // Erased values are checked below on all three holders: sheet text fields become "",
            // and yes/no integers on the sheet, title block and checklist become 0.
            Assert.Equal(Result.Succeeded, TestHost.Run<eraser>(uiApp).result);

            Assert.Equal("", Sheet(uiApp).LookupParameter("Outlet (H) Bath2").AsString());
            Assert.Equal(0, Sheet(uiApp).LookupParameter("GFCI").AsInteger());
            Assert.Equal("", Sheet(uiApp).LookupParameter("generalDina1").AsString());
            Assert.Equal(0, TitleBlock(uiApp).LookupParameter("Vent Hood").AsInteger());
            Assert.Equal(0, TitleBlock(uiApp).LookupParameter("Warning Sign").AsInteger());
            Assert.Equal(0, Checklist(uiApp).LookupParameter("BATH 1 Tile").AsInteger());
        }

        [Fact]
        public void EraserLeavesAGroupWithAMissingMember()
        {
            // The title block lacks "Air Gap", one of the eight kitchen flags.
            UIApplication uiApp = TestHost.Open("walksheet.model", m => m.Replace("param\tAir Gap\tInteger\t1\n", ""));

            // Only the model edit differs from the previous test, so any difference in outcome
            // comes from the missing Air Gap parameter.
            TestHost.Run<eraser>(uiApp);

            // Vent Hood keeps its 1 because its group lost a member, while Fireplace still reads
            // 0.
            Assert.Equal(1, TitleBlock(uiApp).LookupParameter("Vent Hood").AsInteger());
            Assert.Equal(0, TitleBlock(uiApp).LookupParameter("Fireplace").AsInteger());
        }

        /// <summary>Answers the file dialog that Execute opens: Cancel, or the workbook's path and Open.</summary>
        static Forms.Timer AnswerFileDialog(string workbook)
        {
            // Ticks every 300 ms. Up to 100 tries gives the half minute named below: 100 × 0.3 s =
            // 30 s.
            var timer = new Forms.Timer { Interval = 300 };
            int ticks = 0;
            timer.Tick += (s, e) =>
            {
                // Takes the first open form. ToArray copies the collection before it is searched.
                Forms.Form dialog = Forms.Application.OpenForms.Cast<Forms.Form>().ToArray().FirstOrDefault();
                var controls = dialog == null ? new List<Forms.Control>() : All(dialog).ToList();
                // The file-name box is recognised as the editable DropDown combo box. The button
                // text is compared with its & mnemonic marker removed.
                var name = controls.OfType<Forms.ComboBox>().FirstOrDefault(c => c.DropDownStyle == Forms.ComboBoxStyle.DropDown);
                var button = controls.OfType<Forms.Button>().FirstOrDefault(b => b.Text.Replace("&", "") == (workbook == null ? "Cancel" : "Open"));
                // The dialog may not be built yet: try again on the next tick, for half a minute.
                if ((name == null || button == null) && ++ticks < 100) return;
                timer.Stop();
                // If the controls never turn up, any open dialog is closed so the command can
                // return instead of waiting forever.
                if (name == null || button == null) { dialog?.Close(); return; }
                if (workbook != null) name.Text = workbook;
                button.PerformClick();
            };
            timer.Start();
            // The caller disposes the returned timer with using once the command has returned,
            // which stops any further ticks.
            return timer;
        }

        /// <summary>
        /// Lists each child and then, recursively, its descendants, so controls nested in panels
        /// are found too.
        /// </summary>
        static IEnumerable<Forms.Control> All(Forms.Control parent) =>
            parent.Controls.Cast<Forms.Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        [Fact]
        public void SiteWalkSheetCancelledDialogResetsAndBuildsTheChecklist()
        {
            UIApplication uiApp = TestHost.Open("walksheet.model");

            using (AnswerFileDialog(null))
            {
                // Cancelling still lets the command reset the sheet and rebuild the checklist, as
                // the assertions below expect.
                Assert.Equal(Result.Succeeded, TestHost.Run<siteWalkSheet>(uiApp).result);
            }

            Document doc = Doc(uiApp);
            FamilyInstance titleBlock = TitleBlock(uiApp);
            // Elements 12 and 22 are expected to be gone, while they survive when the command
            // rolls back (see the schedule test).
            Assert.Null(doc.GetElement(new ElementId(12)));
            Assert.Equal(0, titleBlock.LookupParameter("Vent Hood").AsInteger());
            Assert.Equal("0", Sheet(uiApp).LookupParameter("Outlet (H) Bath").AsString());
            Assert.Equal(0, Sheet(uiApp).LookupParameter("GFCI").AsInteger());
            Assert.Null(doc.GetElement(new ElementId(22)));

            FamilyInstance checklist = Checklist(uiApp);
            // The checklist is rebuilt rather than edited, so its id differs from the model's 42.
            Assert.NotEqual(42, checklist.Id.IntegerValue);
            // One box per room name and flooring type: BATH 1 and KITCHEN each get five, ten in
            // all.
            Assert.Equal(new[] { "BATH 1 Carpt", "BATH 1 Concrete", "BATH 1 Hardwood", "BATH 1 LVT", "BATH 1 Tile",
                "KITCHEN Carpt", "KITCHEN Concrete", "KITCHEN Hardwood", "KITCHEN LVT", "KITCHEN Tile" },
                checklist.Parameters.Select(p => p.Definition.Name).OrderBy(n => n));
            // Right of the 0.4 ft wide schedule placed at (0.1, 0.8), one row height down.
            XYZ point = ((LocationPoint)checklist.Location).Point;
            // x = 0.1 + 1.05 × 0.4 = 0.52 and y = 0.8 − 1.05 × 0.0208 = 0.77816, compared within
            // 1e-9.
            Assert.True(point.IsAlmostEqualTo(new XYZ(0.1 + 1.05 * 0.4, 0.8 - 1.05 * 0.0208, 0), 1e-9));
        }

        [Fact]
        public void SiteWalkSheetChecklistGivesRoomsOfOneNameOneSetOfBoxes()
        {
            // Renaming BATH 1 to KITCHEN leaves two rooms sharing one name, so only five boxes are
            // expected.
            UIApplication uiApp = TestHost.Open("walksheet.model", m => m.Replace("String\tBATH 1\tROOM_NAME", "String\tKITCHEN\tROOM_NAME"));

            using (AnswerFileDialog(null))
            {
                Assert.Equal(Result.Succeeded, TestHost.Run<siteWalkSheet>(uiApp).result);
            }

            Assert.Equal(new[] { "KITCHEN Carpt", "KITCHEN Concrete", "KITCHEN Hardwood", "KITCHEN LVT", "KITCHEN Tile" },
                Checklist(uiApp).Parameters.Select(p => p.Definition.Name).OrderBy(n => n));
        }

        [Fact]
        public void KitchenSoffitDropIsTheCeilingOffsetInInches()
        {
            // Appends ceiling 60 with a height offset of −1.25 ft.
            UIApplication uiApp = TestHost.Open("walksheet.model", m => m +
                "element\t60\tCeiling\ndata\tname\tSoffit Above Entire Kitchen\nparam\tHeight Offset From Level\tDouble\t-1.25\tCEILING_HEIGHTABOVELEVEL_PARAM\n");
            Document doc = Doc(uiApp);

            // The helper writes parameters, so it is wrapped in a transaction that the test opens
            // and commits itself.
            using (var t = new Transaction(doc, "kitchen"))
            {
                t.Start();
                new utilities.quariTorUtilitiesS().populateDataForKitchen(doc, TitleBlock(uiApp));
                t.Commit();
            }

            // The drop is 1.25 ft × 12 = 15 inches, stored as text without the sign.
            Assert.Equal("15", Sheet(uiApp).LookupParameter("Soffit Drop (H)").AsString());
            Assert.Equal(1, TitleBlock(uiApp).LookupParameter("Soffit Above Entire Kitchen").AsInteger());
        }

        [Fact]
        public void SiteWalkSheetWithoutTheScheduleRollsBack()
        {
            // Renaming the schedule means the command cannot find it.
            UIApplication uiApp = TestHost.Open("walksheet.model", m => m.Replace("WALK SHEET ROOM SCHEDULE", "OTHER SCHEDULE"));

            (Result result, string output) = TestHost.Run<siteWalkSheet>(uiApp);

            // The result is still Succeeded, but the printed TBR-01 message shows that nothing was
            // changed.
            Assert.Equal(Result.Succeeded, result);
            Assert.Contains("TBR-01: SCHEDULE NOT FOUND", output);
            Assert.NotNull(Doc(uiApp).GetElement(new ElementId(12)));
            Assert.NotNull(Doc(uiApp).GetElement(new ElementId(22)));
            // "Outlet (H) Bath" keeps the model's 36, where the cancelled-dialog test reset it to
            // "0".
            Assert.Equal("36", Sheet(uiApp).LookupParameter("Outlet (H) Bath").AsString());
        }

        [Fact]
        public void SiteWalkSheetCarriesWorkbookValuesToTheSheet()
        {
            // Project P-100 is two columns right of F2, so its values are in column 4 + 4 * 2 = 12.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            using (var book = new XLWorkbook())
            {
                IXLWorksheet ws = book.AddWorksheet("TAKEOFF AUX. MANUAL");
                // H2 holds the project number in lowercase. It sits two columns right of F, hence
                // column 12 for its values.
                ws.Cell(2, 8).Value = "p-100";
                // Lowercase "x" below counts as a mark just as this uppercase "X" does, according
                // to the two title block assertions.
                ws.Cell(11, 12).Value = "X";
                ws.Cell(16, 3).Value = "Ceiling fan";
                // Column 3 of this row supplies the text for generalDina1, and its mark sets
                // genDina1Box.
                ws.Cell(16, 12).Value = "x";
                // A numeric cell is carried over as an integer: HVAC Grilles becomes 3.
                ws.Cell(21, 12).Value = 3;
                book.SaveAs(path);
            }
            UIApplication uiApp = TestHost.Open("walksheet.model");
            string message = "";
            // Execute is called directly: the host would roll back the transaction left open when
            // the COM release throws, so the values are read at that point.
            using (AnswerFileDialog(path))
            {
                Assert.Throws<ArgumentException>(() => new siteWalkSheet().Execute(new ExternalCommandData(uiApp), ref message, new ElementSet()));
            }
            // Deleted only after the using block, so the dialog has already opened the file.
            File.Delete(path);
            Assert.Equal("Ceiling fan", Sheet(uiApp).LookupParameter("generalDina1").AsString());
            Assert.Equal(3, Sheet(uiApp).LookupParameter("HVAC Grilles").AsInteger());
            Assert.Equal(1, TitleBlock(uiApp).LookupParameter("Textured Walls").AsInteger());
            Assert.Equal(1, TitleBlock(uiApp).LookupParameter("genDina1Box").AsInteger());
        }
    }
}
