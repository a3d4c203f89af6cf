using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace cymeDex.Tests
{
    /// <summary>Sitewalkapp Pre Work on examples/prework.model.</summary>
    public class SitewalkappPreworkTests
    {
        // Where the command looks for the parameter file before downloading it. Under Mono the
        // Windows path is one file name in the working folder; it is copied there as an install
        // would, so no test reaches the network.
        const string Installed = @"C:\ProgramData\Autodesk\ApplicationPlugins\quaritorRevit.bundle\Contents\Utilities\Sitewalkapp\sitewalkappParam.txt";

        public SitewalkappPreworkTests()
        {
            if (!File.Exists(Installed))
                Process.Start("cp", "'" + Path.Combine(TestHost.RepoRoot, "Utilities", "Sitewalkapp", "sitewalkappParam.txt") + "' '" + Installed + "'").WaitForExit();
        }

        static Dimension[] Dimensions(Document doc) => new FilteredElementCollector(doc).OfClass(typeof(Dimension)).Cast<Dimension>().ToArray();

        static string Refs(Dimension d) => string.Join(",", d.References.Cast<Reference>().Select(r => r.ElementId));

        [Fact]
        public void SplitsDimensionsAndFillsTheElementIdEverywhere()
        {
            UIApplication uiApp = TestHost.Open("prework.model");
            Document doc = uiApp.ActiveUIDocument.Document;

            Assert.Equal(Result.Succeeded, TestHost.Run<sitewalkAppPrework>(uiApp).result);

            // The CL original (20) is replaced by one dimension a segment; the 3/32" one (21) stays
            // beside its three; a single segment (22) and another type (23) are left alone.
            Dimension[] dims = Dimensions(doc);
            Assert.Null(doc.GetElement(new ElementId(20)));
            Assert.NotNull(doc.GetElement(new ElementId(21)));
            Assert.Equal(new[] { "10,11", "10,11", "10,11", "10,11,12", "10,11,12,13", "11,12", "11,12", "12,13" }, dims.Select(Refs).OrderBy(r => r));
            Assert.Equal(2, dims.Count(d => d.View.Id.IntegerValue == 2 && d.HasOneSegment() && d.Id.IntegerValue > 23));

            foreach (Element e in new FilteredElementCollector(doc).WhereElementIsNotElementType().Where(e => e.Id.IntegerValue >= 10 && e.Id.IntegerValue < 40 && !(e is Dimension)))
                Assert.Equal(e.Id.ToString(), e.LookupParameter("ElementId").AsString());

            // Run again: the schedules get no second ElementId field.
            Assert.Equal(Result.Succeeded, TestHost.Run<sitewalkAppPrework>(uiApp).result);
            string[] withField = new FilteredElementCollector(doc).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>()
                .Where(s => s.Definition.GetFieldOrder().Any(f => s.Definition.GetField(f).GetName() == "ElementId"))
                .Select(s => s.Name + ":" + s.Definition.GetFieldCount()).ToArray();
            Assert.Equal(new[] { "1.1.Cabinets:1", "5.1.Floors:1" }, withField);
        }

        [Fact]
        public void NoElementsModeledRollsEverythingBack()
        {
            // Only views, dimension types, dimensions and schedules are left.
            UIApplication uiApp = TestHost.Open("prework.model", m => string.Join("\nelement", m.Split(new[] { "\nelement" }, System.StringSplitOptions.None)
                .Where(e => !e.Contains("\tWall\n") && !e.Contains("\tRoom\n") && !e.Contains("\tFamilyInstance\n") && !e.Contains("\tFloor\n") && !e.Contains("\tSlabEdge\n"))));
            Document doc = uiApp.ActiveUIDocument.Document;

            (Result result, string output) = TestHost.Run<sitewalkAppPrework>(uiApp);

            Assert.Equal(Result.Failed, result);
            Assert.Contains("Warning: No elements modeled", output);
            Assert.Equal(4, Dimensions(doc).Length);
            Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(SharedParameterElement)));
        }
    }
}
