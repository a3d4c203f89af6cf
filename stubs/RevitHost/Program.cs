// Host runner (a stand-in for Revit's part, not Autodesk's code): opens a model file in the Revit
// API stand-in, runs one external command from the built add-in the way its ribbon button does,
// and saves the model.
//   RevitHost <model file> <command class> [availability class] [save path]
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: RevitHost <model file> <command class> [availability class] [save path]");
                return 2;
            }
            string addinPath = Environment.GetEnvironmentVariable("QUARITOR_ADDIN")
                ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "cymeDex", "cymeDex.dll");
            Assembly addin = Assembly.LoadFrom(Path.GetFullPath(addinPath));
            var app = new Autodesk.Revit.ApplicationServices.Application();
            Document doc = app.OpenDocumentFile(args[0]);
            var uiApp = new UIApplication(app) { ActiveUIDocument = new UIDocument(doc) };

            string availability = args.Length > 2 && args[2].Length > 0 ? args[2] : null;
            if (availability != null)
            {
                var check = (IExternalCommandAvailability)Activator.CreateInstance(addin.GetType(availability, true), true);
                bool available = check.IsCommandAvailable(uiApp, new CategorySet());
                Console.WriteLine("Available: " + available);
                if (!available) return 1;
            }

            Result result = Run(addin.GetType(args[1], true), uiApp);
            Console.WriteLine("Result: " + result);
            if (args.Length > 3) doc.SaveAs(args[3], new SaveAsOptions { OverwriteExistingFile = true });
            return result == Result.Failed ? 1 : 0;
        }

        /// <summary>Creates the command by its class and calls Execute; a transaction left open is rolled back, as Revit does.</summary>
        public static Result Run(Type commandType, UIApplication uiApp)
        {
            var command = (IExternalCommand)Activator.CreateInstance(commandType, true);
            string message = "";
            Result result;
            try
            {
                result = command.Execute(new ExternalCommandData(uiApp), ref message, new ElementSet());
            }
            catch (Exception ex)
            {
                Console.WriteLine("Command failed: " + (ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex).Message);
                result = Result.Failed;
            }
            if (message.Length > 0) Console.WriteLine("Message: " + message);
            Document doc = uiApp.ActiveUIDocument.Document;
            doc.RollBackOpenTransaction();
            return result;
        }
    }
}
