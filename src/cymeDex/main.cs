using System.Linq;
using System.Reflection;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using System.Drawing;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.IO;

namespace cymeDex
{
    // Inherits from IExternalApplication to be able to load into Revit
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    internal class TairloBirdAplication : IExternalApplication
    {
        // OnStartup method loads when Revit opens
        public Result OnStartup(UIControlledApplication application)
        {
            //Define a Ribbon Tab
            string tabName = "Quaritor";
            // CreateRibbonTab throws if a tab with this name already exists, so the empty catch
            // lets startup continue and reuse the existing tab.
            try
            {
                // Creation of the Ribbon Tab in Revit
                application.CreateRibbonTab(tabName);
            }
            catch { }

            // Add the first Ribbon Panel
            RibbonPanel QAAUpanel = null;
            var panel1Name = "Quantities and Automated Modeling";
            // The panel list is read once, before any panel below is created; each lookup reuses a
            // panel of the same name and only creates one when it is missing.
            var ribbonPanels = application.GetRibbonPanels(tabName);
            foreach (var panel in ribbonPanels)
            {
                if (panel.Name == panel1Name)
                {
                    QAAUpanel = panel;
                    break;
                }
            }
            // Reached when no panel with this name exists on the tab yet.
            if (QAAUpanel == null)
            {
                QAAUpanel = application.CreateRibbonPanel(tabName, panel1Name);
            }


            // Check for second Ribbon Panel
            RibbonPanel splitButtonPanel = null;
            var panelSAPname = "Views & Sheets";
            foreach (var panel in ribbonPanels)
            {
                if (panel.Name == panelSAPname)
                {
                    splitButtonPanel = panel;
                    break;
                }
            }
            if (splitButtonPanel == null)
            {
                splitButtonPanel = application.CreateRibbonPanel(tabName, panelSAPname);
            }


            // Check for third Ribbon Panel
            RibbonPanel addinsPanel = null;
            var panelVname = "Various";
            foreach (var panel in ribbonPanels)
            {
                if (panel.Name == panelVname)
                {
                    addinsPanel = panel;
                    break;
                }
            }
            if (addinsPanel == null)
            {
                addinsPanel = application.CreateRibbonPanel(tabName, panelVname);
            }

            // Check for last Ribbon Panel
            RibbonPanel sitewalkPanel = null;
            var panelSwname = "Sitewalk Pre Work";
            foreach (var panel in ribbonPanels)
            {
                if (panel.Name == panelSwname)
                {
                    sitewalkPanel = panel;
                    break;
                }
            }
            if (sitewalkPanel == null)
            {
                sitewalkPanel = application.CreateRibbonPanel(tabName, panelSwname);
            }
            
            //---------------------------------------I-- Button: Run Scripts at Once -----------------------------------------------                                       

            // File location of this dll when deployed
            string assemblyLocation0 = Assembly.GetExecutingAssembly().Location;

            //Add an image                                                          //Image is 32px Image Dimensions
            Image image0 = Properties.Resources.coins32px;
            //WPF ImageSource for the image
            ImageSource imageSource0 = GetImageSource(image0);

            // Name of this button when pressed in the Ribbon Panel 1 - Please do not change
            PushButtonData button0 = new PushButtonData( "Dynamo Scripts at Once", "Dynamo Scripts\nAt Once", assemblyLocation0, "cymeDex.dynamoMelbetec");

            //names the button and adds it to the first Ribbon Panel
            PushButton dynamoButton = QAAUpanel.AddItem(button0) as PushButton;
            dynamoButton.ToolTip = "Calculate wall finish areas, baseboard lengths, among others";

            //Adds the image to the button
            dynamoButton.Image = imageSource0;
            dynamoButton.LargeImage = imageSource0;

            //---------------------------------------II-- Button: General Criteria Window -----------------------------------------------                                       

            // File location of this dll when deployed
            string assemblyLocation1 = Assembly.GetExecutingAssembly().Location;      

            //Add an image                                                          //Image is 32px Image Dimensions
            Image image1 = Properties.Resources.light_bulb32px;
            //WPF ImageSource for the image
            ImageSource imageSource1 = GetImageSource(image1);

            // Name of this button when pressed in the Ribbon Panel 1 - Please do not change
            PushButtonData button1 = new PushButtonData("General Criteria", "General Criteria", assemblyLocation1, "cymeDex.generalCriteria");

            //names the button and adds it to the first Ribbon Panel
            PushButton generalcriteriaButton = QAAUpanel.AddItem(button1) as PushButton;
            generalcriteriaButton.ToolTip = "Lighting package, flooring, ceiling elevation and shower/bath tile height";

            //Adds the image to the button
            generalcriteriaButton.Image = imageSource1;
            generalcriteriaButton.LargeImage = imageSource1;


            //---------------------------------------III-- Button: Site Walk Sheet -----------------------------------------------        
            
            //                      ----------I----- Push Button for Site Walk Sheet -----------------------------            

            //Add Image for Site Walk Button                                        //Image is 32px Image Dimensions  
            Image image2 = Properties.Resources.sheet32px;
            ImageSource imageSource2 = GetImageSource(image2);

            //                      ----------II----- Push Button for Eraser ------------------------------------------          

            // Add Image for Eraser Button                                          //Image is 32px Image Dimensions  
            Image image3 = Properties.Resources.eraser32px;
            ImageSource imageSource3 = GetImageSource(image3);

            // File location of this dll when deployed
            string assemblyLocation2 = Assembly.GetExecutingAssembly().Location;
            // Both split-button commands are loaded from this same assembly; the last argument
            // must match the full name of the command class.
            PushButtonData pushButtonData1 = new PushButtonData("WalkSheetPlugin", "Site\nWalk Sheet", assemblyLocation2, "cymeDex.siteWalkSheet");
            PushButtonData pushButtonData2 = new PushButtonData("Erase Data", "Eraser", assemblyLocation2, "cymeDex.eraser");
            pushButtonData1.ToolTip = "Fill sheet parameter values based on a pre-defined excel template and revit data to speed up the exhibit B documentation";
            pushButtonData2.ToolTip = "Clear sheet parameter values";  // Erasing parameters section
            pushButtonData1.Image = imageSource2; pushButtonData1.LargeImage = imageSource2;
            pushButtonData2.Image = imageSource3; pushButtonData2.LargeImage = imageSource3;
            
            // Create the SplitButtonData and add it to the panel
            SplitButtonData cmdSplitButtonData = new SplitButtonData("splitButton", "split");
            // The split button must be added to a panel before push buttons can be put inside it.
            SplitButton splitButton_0 = splitButtonPanel.AddItem(cmdSplitButtonData) as SplitButton;

            // Inserts push buttons inside
            pushButtonData1.AvailabilityClassName = "cymeDex.CommandEnabler";
            pushButtonData2.AvailabilityClassName = "cymeDex.CommandEnabler";
            // The first push button added becomes the split button's default face.
            splitButton_0.AddPushButton(pushButtonData1);            // Button to run the SiteWalkSheet function
            splitButton_0.AddPushButton(pushButtonData2);            // Button to erase all SiteWalkSheet fucntion info


            // Creation of update macros button [Under Name : "Various"]
            Image image4 = Properties.Resources.refresh32px;
            ImageSource imageSource4 = GetImageSource(image4);
            string assemblyLocation3 = Assembly.GetExecutingAssembly().Location;
            // The first argument is the button's internal name and must be unique within the
            // panel; the second is the label shown on the ribbon.
            PushButtonData macrosBt = new PushButtonData("Find update for Quaritor add-in", "Find updates", assemblyLocation3, "cymeDex.quaritorUpdater");

            // Addition of macros updater button
            PushButton macrosButton = addinsPanel.AddItem(macrosBt) as PushButton;
            macrosButton.ToolTip = "Find updates for the Quaritor Revit Plugin, if new version exist it will automatically update all the files. Afterwards, It's required to close and run Revit again";
            macrosButton.Image = imageSource4;
            macrosButton.LargeImage = imageSource4;

            // -------------------------------------------------------------------------------

            // Creation of floor plans and elevation views button [Under Name : "Views & Sheets"]
            Image image5 = Properties.Resources.floorplan32px;                       
            ImageSource imageSource5 = GetImageSource(image5);
            string assemblyLocation4 = Assembly.GetExecutingAssembly().Location;
            // The "\n" breaks in the label split it across three lines on a large button.
            PushButtonData floorPlanELevationsRooms = new PushButtonData("Create elevation for each room", "Floor Plans\nand\nElevation views", assemblyLocation4, "cymeDex.ElevationFloorplan");
            // Addition of floor plans and elevation views button
            PushButton floorPlanELevationsRoomsButton = splitButtonPanel.AddItem(floorPlanELevationsRooms) as PushButton;
            floorPlanELevationsRoomsButton.ToolTip = "Create floor plans and elevation markers for each room";
            floorPlanELevationsRoomsButton.Image = imageSource5;
            floorPlanELevationsRoomsButton.LargeImage = imageSource5;

           
            // -------------------------------------------------------------------------------

            // Creation of sitewalk prework button [Under Name : "Sitewalk Pre Work"]
            Image image6 = Properties.Resources.tablet;
            ImageSource imageSource6 = GetImageSource(image6);
            string assemblyLocation5 = Assembly.GetExecutingAssembly().Location;
            PushButtonData sitewalkAutomationBt = new PushButtonData("Sitewalkapp pre work", "Sitewalkapp\nPre Work", assemblyLocation5, "cymeDex.sitewalkAppPrework");

            // Addition of sitewalk automation button
            PushButton sitewalkPreWorkButton = sitewalkPanel.AddItem(sitewalkAutomationBt) as PushButton;
            sitewalkPreWorkButton.ToolTip = "Ungroup dimensions and populate element id data in schedules views";
            sitewalkPreWorkButton.Image = imageSource6;
            sitewalkPreWorkButton.LargeImage = imageSource6;

            return Result.Succeeded;
        }

        /// <summary>
        /// Nothing is torn down at shutdown; Revit removes the ribbon items itself.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }


        /// <summary>
        /// Converts a System.Drawing image into a WPF bitmap, because ribbon buttons only take WPF
        /// ImageSource values.
        /// </summary>
        private BitmapSource GetImageSource(Image img)
        {
            BitmapImage bmp = new BitmapImage();
            using (MemoryStream ms = new MemoryStream())
            {
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                // Saving leaves the stream positioned at its end; rewinding to zero lets the
                // decoder read the PNG from the start.
                ms.Position = 0;

                bmp.BeginInit();

                // OnLoad copies the pixels out while the stream is still open, so the image stays
                // usable after the using block disposes the MemoryStream.
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.UriSource = null;
                bmp.StreamSource = ms;

                bmp.EndInit();
            }
            return bmp;
        }
    }

    // Control to Allow Export Button available only for Sheets
    public class CommandEnabler : IExternalCommandAvailability
    {
        /// <summary>
        /// Revit calls this often to refresh ribbon state, so it only checks the active view's
        /// type.
        /// </summary>
        public bool IsCommandAvailable(UIApplication uiApp, CategorySet catSet)
        {
            UIDocument uidoc = uiApp.ActiveUIDocument;
            // With no project open there is no active UI document, so nothing is available.
            if (uidoc == null) { return false; }
            Document doc = uidoc.Document;
            Autodesk.Revit.DB.View viewAct = doc.ActiveView;

            //Limitations actived view as sheet or other type of view.
            //Define which ones are the cases you want to include
            if(!(viewAct is ViewSheet)) { return false; }          // Ensure that is a sheet
            // Any sheet view passes; the selected categories in catSet are not considered.
            return true;
        }
    }
}
