using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace cymeDex.Tests
{
    // The tests change Console.Out, which is process-wide, so they run alone.
    [CollectionDefinition("ElevationFloorplan", DisableParallelization = true)]
    public class ElevationFloorplanCollection { }

    /// <summary>
    /// "Floor Plans and Elevation views" run through the host runner on models written inline in
    /// the stand-in's model format (stubs/RevitAPI/ModelFile.cs).
    /// </summary>
    [Collection("ElevationFloorplan")]
    public class ElevationFloorplanTests : IDisposable
    {
        // A level, the two view family types the command needs, and an existing plan view.
        const string Header =
            "doc\ttitle\tRooms\n" +
            "doc\tactiveView\t4\n" +
            "element\t2\tLevel\ndata\tname\tLevel 1\ndata\tcategory\tOST_Levels\ndata\televation\t0\n" +
            "element\t4\tViewPlan\ndata\tname\tLevel 1\ndata\tcategory\tOST_Viewers\ndata\tviewType\tFloorPlan\ndata\tlevel\t2\n" +
            "element\t50\tViewFamilyType\ndata\tname\tFloor Plan\ndata\tviewFamily\tFloorPlan\n" +
            "element\t51\tViewFamilyType\ndata\tname\tInterior Elevation\ndata\tviewFamily\tElevation\n";

        /// <summary>
        /// A null point leaves the room with no location, and a null box drops its box record. The
        /// box reads min X Y Z and then max X Y Z, so "0 0 0 12 10 8" spans (0,0,0) to (12,10,8).
        /// </summary>
        static string Room(int id, string name, double area, string point, string box) =>
            "element\t" + id + "\tRoom\ndata\tcategory\tOST_Rooms\ndata\tlevel\t2\n" +
            (point != null ? "data\tpoint\t" + point + "\n" : "") +
            "param\tName\tString\t" + name + "\tROOM_NAME\n" +
            "param\tArea\tDouble\t" + area + "\tROOM_AREA\n" +
            (box != null ? "box\t" + box + "\n" : "");

        readonly List<string> files = new List<string>();
        /// <summary>
        /// Kept so that Dispose can put back the process-wide writer that the constructor replaced.
        /// </summary>
        readonly TextWriter console = Console.Out;
        readonly StringWriter output = new StringWriter();

        public ElevationFloorplanTests() { Console.SetOut(output); }

        public void Dispose()
        {
            Console.SetOut(console);
            foreach (string f in files) File.Delete(f);
        }

        string TempFile(string text)
        {
            string path = Path.Combine(Path.GetTempPath(), "elevation-floorplan-" + Guid.NewGuid() + ".model");
            files.Add(path);
            // A null text only reserves a path for Saved's SaveAs to write to. The path is still
            // listed in files for deletion.
            if (text != null) File.WriteAllText(path, text);
            return path;
        }

        Document Open(string modelText) => new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(TempFile(modelText));

        static Result Run(Document doc)
        {
            var uiApp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            // Going through the host runner means an exception becomes Result.Failed with a
            // printed line, and an open transaction is rolled back.
            return RevitHost.Program.Run(typeof(cymeDex.ElevationFloorplan), uiApp);
        }

        /// <summary>The saved model's text, element by element: id -> that element's records.</summary>
        Dictionary<string, string> Saved(Document doc)
        {
            string path = TempFile(null);
            doc.SaveAs(path, new SaveAsOptions { OverwriteExistingFile = true });
            // Splitting on "element\t" and skipping the first piece drops the doc records. Each
            // block's key is its text up to the first tab, the element id, e.g. "20".
            return File.ReadAllText(path).Split(new[] { "element\t" }, StringSplitOptions.None).Skip(1)
                .ToDictionary(block => block.Substring(0, block.IndexOf('\t')), block => block);
        }

        [Fact]
        public void EachPlacedRoomGetsACroppedPlanAndAMarkerWithFourElevationsInIt()
        {
            Document doc = Open(Header
                + Room(20, "KITCHEN", 120.5, "6 5 0", "0 0 0 12 10 8")
                + Room(21, "BATH 1", 48, "15 4 0", "12 0 0 18 8 8")
                + Room(22, "STORAGE", 0, null, null));

            Assert.Equal(Result.Succeeded, Run(doc));
            // Empty output means the runner printed no failure and no message, and no dialog line
            // was written.
            Assert.Equal("", output.ToString());

            // Plan 4 is the model's existing plan, so leaving it out keeps only the plans the
            // command added.
            List<ViewPlan> plans = new FilteredElementCollector(doc).OfClass(typeof(ViewPlan)).Cast<ViewPlan>().Where(v => v.Id.IntegerValue != 4).ToList();
            List<ElevationMarker> markers = new FilteredElementCollector(doc).OfClass(typeof(ElevationMarker)).Cast<ElevationMarker>().ToList();
            List<ViewSection> elevations = new FilteredElementCollector(doc).OfClass(typeof(ViewSection)).Cast<ViewSection>().ToList();
            Assert.Equal(new[] { "BATH 1 - Floor Plan", "KITCHEN - Floor Plan" }, plans.Select(p => p.Name).OrderBy(n => n));
            // Two placed rooms give two markers and 2 × 4 = 8 elevations. The unplaced STORAGE
            // room adds none.
            Assert.Equal(2, markers.Count);
            Assert.Equal(8, elevations.Count);

            Dictionary<string, string> saved = Saved(doc);
            var rooms = new[] { ("KITCHEN", new XYZ(0, 0, 0), new XYZ(12, 10, 8)), ("BATH 1", new XYZ(12, 0, 0), new XYZ(18, 8, 8)) };
            foreach (var (name, min, max) in rooms)
            {
                ViewPlan plan = plans.Single(p => p.Name == name + " - Floor Plan");
                Assert.Equal(ViewType.FloorPlan, plan.ViewType);
                Assert.Equal(BuiltInCategory.OST_Viewers, plan.Category.BuiltInCategory);
                Assert.Equal(new ElementId(2), plan.LevelId);
                Assert.Equal(new ElementId(50), plan.GetTypeId());
                Assert.True(plan.CropBoxActive);
                Assert.True(plan.CropBox.Min.IsAlmostEqualTo(min) && plan.CropBox.Max.IsAlmostEqualTo(max));

                // The marker at the room's centre, and its four elevations made in the room's plan.
                XYZ centre = new XYZ((min.X + max.X) / 2, (min.Y + max.Y) / 2, min.Z);
                ElevationMarker marker = markers.Single(m => ((LocationPoint)m.Location).Point.IsAlmostEqualTo(centre));
                // Elevations are tied to a marker only through the saved host record. The trailing
                // newline keeps a marker id of 5 from matching 50.
                List<ViewSection> own = elevations.Where(e => saved[e.Id.ToString()].Contains("data\thost\t" + marker.Id + "\n")).ToList();
                Assert.Equal(Enumerable.Range(1, 4).Select(i => name + " - Elevation " + i), own.Select(e => e.Name).OrderBy(n => n));
                foreach (ViewSection e in own)
                {
                    Assert.Equal(ViewType.Elevation, e.ViewType);
                    Assert.Equal(new ElementId(51), e.GetTypeId());
                    Assert.Contains("data\tplan\t" + plan.Id + "\n", saved[e.Id.ToString()]);
                }
                // Each marker's four elevations must take the indices 0 to 3, one each.
                Assert.Equal(new[] { "0", "1", "2", "3" }, own.Select(e => saved[e.Id.ToString()].Split('\n').Single(l => l.StartsWith("data\tindex\t")).Split('\t')[2]).OrderBy(i => i));
            }
        }

        [Fact]
        public void WithNoPlacedRoomItSaysSoAndAddsNothing()
        {
            // One room never placed, one with a location but no area.
            Document doc = Open(Header
                + Room(20, "STORAGE", 0, null, null)
                + Room(21, "CLOSET", 0, "3 3 0", null));
            // A snapshot of every element block before the run, so the later comparison shows that
            // nothing was added, removed or changed.
            string before = string.Concat(Saved(doc).Values);

            Assert.Equal(Result.Failed, Run(doc));

            Assert.Contains("Floor Plans and Elevation views: The model has no placed rooms", output.ToString());
            Assert.Equal(before, string.Concat(Saved(doc).Values));
            // A single view, the model's own plan 4, means the command left no plan or elevation
            // behind.
            Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(View)).ToElements());
            Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(ElevationMarker)).ToElements());
        }
    }
}
