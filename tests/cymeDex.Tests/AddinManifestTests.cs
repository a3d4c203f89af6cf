using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.UI;
using Xunit;

namespace cymeDex.Tests
{
    /// <summary>
    /// The manifest src/cymeDex.addin names the built add-in and its application class. The install
    /// folder (…\Contents\) holds what the repo root holds, so its Assembly path maps onto the build.
    /// </summary>
    public class AddinManifestTests
    {
        [Fact]
        public void ManifestNamesBuiltAssemblyAndItsExternalApplication()
        {
            XElement addIn = XDocument.Load(Path.Combine(TestHost.RepoRoot, "src", "cymeDex.addin")).Root.Element("AddIn");
            Assert.Equal("Application", (string)addIn.Attribute("Type"));

            string installed = addIn.Element("Assembly").Value;
            const string contents = @"\Contents\";
            string built = Path.Combine(TestHost.RepoRoot,
                installed.Substring(installed.IndexOf(contents) + contents.Length).Replace('\\', Path.DirectorySeparatorChar));
            Assembly addin = typeof(CommandEnabler).Assembly;
            Assert.True(File.Exists(built), built);
            Assert.Equal(addin.GetName().Name, AssemblyName.GetAssemblyName(built).Name);

            Type application = addin.GetType(addIn.Element("FullClassName").Value);
            Assert.NotNull(application);
            Assert.True(typeof(IExternalApplication).IsAssignableFrom(application));
            Assert.True(Guid.TryParse(addIn.Element("ClientId").Value, out _));
        }
    }
}
