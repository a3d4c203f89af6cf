using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace cymeDex
{
    /// <summary>
    /// "Find updates": copies a newer version of the add-in's files into its install folder. It
    /// never opens a transaction, so the model is not changed.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class quaritorUpdater : IExternalCommand
    {
        /// <summary>
        /// The update location holds version.txt (one line, e.g. 1.2.0) and files.txt (one path
        /// per line, relative both to the location and to the install folder). It is the
        /// downloads folder of sitewalkappPrework.cs unless QUARITOR_UPDATE_URL names another
        /// (a URL or a local folder; WebClient reads both). Ignores commandData and elements.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            string location = Environment.GetEnvironmentVariable("QUARITOR_UPDATE_URL")
                ?? "https://downloads.example/revit-addins/sources/";
            string url = location.TrimEnd('/', '\\') + "/";
            // The folder above "Sources", cut as the other commands cut it.
            string installDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            installDir = installDir.Remove(installDir.IndexOf("Sources", "Sources".Length));
            Version current = Assembly.GetExecutingAssembly().GetName().Version;
            WebClient cl = new WebClient();
            try
            {
                Version newest = new Version(cl.DownloadString(url + "version.txt").Trim());
                if (newest <= current)
                {
                    TaskDialog.Show("Find updates", "The Quaritor add-in is up to date (version " + current + ").");
                    return Result.Succeeded;
                }
                foreach (string f in cl.DownloadString(url + "files.txt").Split('\n').Select(f => f.Trim()).Where(f => f != ""))
                {
                    string target = Path.Combine(installDir, f);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    cl.DownloadFile(url + f, target);
                }
                TaskDialog.Show("Find updates", "The Quaritor add-in was updated to version " + newest
                    + ". Close Revit and run it again to use it.");
                return Result.Succeeded;
            }
            catch (Exception e) when (e is WebException || e is IOException || e is UnauthorizedAccessException)
            {
                TaskDialog.Show("Find updates", "The update location " + location
                    + " can't be reached: " + e.Message);
                return Result.Failed;
            }
        }
    }
}
