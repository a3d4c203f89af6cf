using System;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

// Commands print their TaskDialogs to the process-wide Console, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace cymeDex.Tests
{
    /// <summary>Opens models from examples/ and runs commands the way the host runner does.</summary>
    internal static class TestHost
    {
        internal static string RepoRoot
        {
            get
            {
                string dir = Path.GetDirectoryName(typeof(TestHost).Assembly.Location);
                return dir.Remove(dir.IndexOf("Sources", "Sources".Length));
            }
        }

        /// <summary>Opens an example model, optionally edited as text first.</summary>
        internal static UIApplication Open(string example, Func<string, string> edit = null)
        {
            string text = File.ReadAllText(Path.Combine(RepoRoot, "examples", example));
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".model");
            File.WriteAllText(path, edit == null ? text : edit(text));
            var app = new Autodesk.Revit.ApplicationServices.Application();
            Document doc = app.OpenDocumentFile(path);
            File.Delete(path);
            return new UIApplication(app) { ActiveUIDocument = new UIDocument(doc) };
        }

        /// <summary>Runs the command through the host runner; returns its result and what it printed.</summary>
        internal static (Result result, string output) Run<T>(UIApplication uiApp) where T : IExternalCommand
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Result result = RevitHost.Program.Run(typeof(T), uiApp);
                return (result, output.ToString());
            }
            finally
            {
                Console.SetOut(console);
            }
        }
    }
}
