using System.Drawing;
using System.Reflection;

namespace cymeDex.Properties
{
    /// <summary>
    /// The ribbon's 32 px button images, embedded in the add-in assembly.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap coins32px => Load("coins32px");
        internal static Bitmap light_bulb32px => Load("light_bulb32px");
        internal static Bitmap sheet32px => Load("sheet32px");
        internal static Bitmap eraser32px => Load("eraser32px");
        internal static Bitmap refresh32px => Load("refresh32px");
        internal static Bitmap floorplan32px => Load("floorplan32px");
        internal static Bitmap tablet => Load("tablet");

        private static Bitmap Load(string name)
        {
            Assembly assembly = typeof(Resources).Assembly;
            return new Bitmap(assembly.GetManifestResourceStream("cymeDex.Properties." + name + ".png"));
        }
    }
}
