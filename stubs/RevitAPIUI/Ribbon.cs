// Revit API stand-in (not Autodesk's code): the ribbon classes the add-in's OnStartup uses. They
// compile and keep their tabs and panels; there is no ribbon to show here.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> tabs = new Dictionary<string, List<RibbonPanel>>();

        public void CreateRibbonTab(string tabName)
        {
            if (tabs.ContainsKey(tabName)) throw new Exceptions.ArgumentException("The tab '" + tabName + "' already exists.");
            tabs[tabName] = new List<RibbonPanel>();
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) => tabs[tabName].ToList();

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var panel = new RibbonPanel(panelName);
            tabs[tabName].Add(panel);
            return panel;
        }
    }

    public class RibbonPanel
    {
        internal RibbonPanel(string name) { Name = name; }
        public string Name { get; }

        public RibbonItem AddItem(RibbonItemData itemData) => itemData is SplitButtonData ? new SplitButton() : (RibbonItem)new PushButton();
    }

    public abstract class RibbonItemData
    {
        internal RibbonItemData() { }
        public string ToolTip { get; set; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        internal ButtonData() { }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        /// <summary>
        /// All four arguments are dropped here. Revit keeps them as the button's name, its text,
        /// and the assembly and class it runs.
        /// </summary>
        public PushButtonData(string name, string text, string assemblyName, string className) { }
        public string AvailabilityClassName { get; set; }
    }

    public class SplitButtonData : ButtonData
    {
        public SplitButtonData(string name, string text) { }
    }

    public abstract class RibbonItem
    {
        internal RibbonItem() { }
        public string ToolTip { get; set; }
    }

    public class PushButton : RibbonItem
    {
        internal PushButton() { }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    public class SplitButton : RibbonItem
    {
        internal SplitButton() { }

        public PushButton AddPushButton(PushButtonData buttonData) => new PushButton();
    }
}
