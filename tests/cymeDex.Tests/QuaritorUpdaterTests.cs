using System;
using System.IO;
using Autodesk.Revit.UI;
using Xunit;

namespace cymeDex.Tests
{
    /// <summary>
    /// "Find updates" against a local update location (QUARITOR_UPDATE_URL = a temp folder). The
    /// install folder is the repo root, so listed files go to a fresh update-test-guid folder
    /// there, removed afterwards.
    /// </summary>
    public class QuaritorUpdaterTests : IDisposable
    {
        readonly string location = Path.Combine(Path.GetTempPath(), "quaritor-update-" + Guid.NewGuid());
        readonly string sub = "update-test-" + Guid.NewGuid();
        readonly string installDir;
        readonly TextWriter console = Console.Out;
        readonly StringWriter output = new StringWriter();

        public QuaritorUpdaterTests()
        {
            // Cut as the command cuts its own path.
            string dir = Path.GetDirectoryName(typeof(quaritorUpdater).Assembly.Location);
            installDir = dir.Remove(dir.IndexOf("Sources", "Sources".Length));
            Environment.SetEnvironmentVariable("QUARITOR_UPDATE_URL", location);
            Console.SetOut(output);
        }

        public void Dispose()
        {
            Console.SetOut(console);
            Environment.SetEnvironmentVariable("QUARITOR_UPDATE_URL", null);
            if (Directory.Exists(location)) Directory.Delete(location, true);
            if (Directory.Exists(Path.Combine(installDir, sub))) Directory.Delete(Path.Combine(installDir, sub), true);
        }

        // Called as the host calls it; the command touches neither commandData nor elements.
        Result Run()
        {
            string msg = "";
            return new cymeDex.quaritorUpdater().Execute(null, ref msg, null);
        }

        // An update location offering the given version and two files, one in a subfolder.
        void Publish(string version)
        {
            Directory.CreateDirectory(Path.Combine(location, sub, "nested"));
            File.WriteAllText(Path.Combine(location, "version.txt"), version + "\r\n");
            File.WriteAllText(Path.Combine(location, "files.txt"), sub + "/a.txt\r\n" + sub + "/nested/b.txt\r\n\r\n");
            File.WriteAllText(Path.Combine(location, sub, "a.txt"), "new a");
            File.WriteAllText(Path.Combine(location, sub, "nested", "b.txt"), "new b");
        }

        [Fact]
        public void NewerVersionReplacesTheListedFiles()
        {
            Publish("99.0.0");
            Directory.CreateDirectory(Path.Combine(installDir, sub));
            File.WriteAllText(Path.Combine(installDir, sub, "a.txt"), "old a");

            Assert.Equal(Result.Succeeded, Run());

            Assert.Equal("new a", File.ReadAllText(Path.Combine(installDir, sub, "a.txt")));
            Assert.Equal("new b", File.ReadAllText(Path.Combine(installDir, sub, "nested", "b.txt")));
            Assert.Contains("99.0.0", output.ToString());
            Assert.Contains("Close Revit", output.ToString());
        }

        [Fact]
        public void SameVersionWritesNothing()
        {
            Publish(typeof(quaritorUpdater).Assembly.GetName().Version.ToString());

            Assert.Equal(Result.Succeeded, Run());

            Assert.False(Directory.Exists(Path.Combine(installDir, sub)));
            Assert.Contains("up to date", output.ToString());
        }

        [Fact]
        public void UnreachableLocationShowsTheMessageWithoutThrowing()
        {
            // location is never created.
            Result result = Result.Succeeded;
            Assert.Null(Record.Exception(() => { result = Run(); }));

            Assert.Equal(Result.Failed, result);
            Assert.Contains("can't be reached", output.ToString());
            Assert.Contains(location, output.ToString());
            Assert.False(Directory.Exists(Path.Combine(installDir, sub)));
        }
    }
}
