/*
 * Revit command that, inside one manual transaction, first splits multi-segment linear dimensions
 * of two named types into one dimension per segment in section and plan views. It downloads a
 * shared parameter file into a fixed folder when absent, opens the shared parameter file located
 * relative to the add-in assembly, and binds its ElementId definition as an instance parameter to
 * nine categories. It then adds that parameter as a field to the eleven listed schedules lacking
 * it and writes each element's id into it as text. On failure the model changes are rolled back
 * and Failed is returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using static Autodesk.Revit.DB.SpecTypeId;
using static Autodesk.Revit.DB.SpecTypeId.Reference;

namespace cymeDex
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction for the command, so the Transaction
    /// started below is what permits every model change.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class sitewalkAppPrework : IExternalCommand
    {
        /// <summary>
        /// Returns Succeeded only after the commit at the end; the two early exits roll back and
        /// return Failed, and exceptions from the file, download or API calls leave the method
        /// without either.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;
            View view = doc.ActiveView;

            // Sections and plans are collected separately so the check below can require at least
            // one of each before any dimension is touched.
            var viewsSections = new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_Viewers)
                .OfClass(typeof(ViewSection))
                .Cast<View>().ToList();

            var viewsPlan = new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_Viewers)
                .OfClass(typeof(ViewPlan))
                .Cast<View>().ToList();

            List<View> views = new List<View>();
            views.AddRange(viewsSections);
            views.AddRange(viewsPlan);

            // One transaction covers the dimension split, the parameter binding, the schedule
            // edits and the value writes, so either rollback discards all of them together.
            Transaction trans = new Transaction(doc, "Ungroup and Load Id");
            trans.Start();

            // Type names are matched exactly against DimensionType.Name; a dimension of any other
            // type is left alone.
            List<string> dimNames = new List<string>() { "Linear - 1/16\" CL Red", "Linear - 3/32\" Red" };

            // If the model has no section view or no plan view, the whole splitting step is
            // skipped, even for the views that do exist.
            if (viewsSections.Any() && viewsPlan.Any())
            {
                foreach (View v in views)
                {

                    // Every dimension in the document is gathered again for each view and filtered
                    // by view inside the loop; the list is built before new dimensions are
                    // created, so the copies made below are never revisited.
                    List<Autodesk.Revit.DB.Dimension> dims = new FilteredElementCollector(doc)
                    .OfCategory(BuiltInCategory.OST_Dimensions)
                    .Cast<Autodesk.Revit.DB.Dimension>().ToList();

                    if (dims.Any())
                    {
                        
                        // c is the index of the first reference of the current segment's pair.
                        int c = 0;
                        foreach (Autodesk.Revit.DB.Dimension d in dims)
                        {
                            if (d.View.Id != v.Id) { continue; }
                            if (d.HasOneSegment()) { continue; }
                            if (!dimNames.Contains(d.DimensionType.Name)) { continue; }
                            // References are copied into a list so they can be reached by
                            // position.
                            List<Autodesk.Revit.DB.Reference> refs = new List<Autodesk.Revit.DB.Reference>();
                            foreach (Autodesk.Revit.DB.Reference r in d.References)
                            {
                                refs.Add(r);
                            }

                            // Segment i spans references i and i+1; for a dimension with
                            // references r0, r1 and r2 this yields two segments and two new
                            // dimensions, (r0,r1) and (r1,r2).
                            foreach (DimensionSegment dseg in d.Segments)
                            {
                                ReferenceArray arr = new ReferenceArray();
                                arr.Append(refs[c]);
                                arr.Append(refs[c + 1]);
                                // The new dimension reuses the original's view, line and type, so
                                // only its reference pair differs.
                                Autodesk.Revit.DB.Dimension newd = doc.Create.NewDimension(v, d.Curve as Line, arr, d.DimensionType);
                                // Copying the segment's text position keeps each new label where
                                // the original segment's label sat.
                                newd.TextPosition = dseg.TextPosition;
                                c++;
                            }
                            // Reset so the next dimension starts again at its own first reference.
                            c = 0;
                        }

                        // Only originals of the CL Red type are deleted; originals of the 3/32 Red
                        // type stay in place beside their split copies.
                        foreach (Autodesk.Revit.DB.Dimension d in dims)
                        {
                            if (d.View.Id != v.Id) { continue; }
                            if (d.HasOneSegment()) { continue; }
                            if (d.DimensionType.Name != "Linear - 1/16\" CL Red") { continue; }
                            doc.Delete(d.Id);
                        }
                    }
                }
            }

            // Schedules are matched by exact view name against this list.
            List<string> scheduleNames = new List<string>() 
            {
                "1.1.Cabinets", 
                "2.1.Countertops", 
                "2.2.Splashes, RunUps, Mirrors",
                "3.1.Lighting Fixtures",
                "4.1.Doors",
                "4.2.Hardwares, Blinds and Trims",
                "5.1.Floors",
                "5.2.Baseboards",
                "6.1.Wall Finishes",
                "6.2.Wall Tiles",
                "6.3.Bath Finishes"
            };
            // The folder is created when missing; file system work here is outside the Revit
            // transaction, so a rollback does not undo it.
            string directoryPathPrework = @"C:\ProgramData\Autodesk\ApplicationPlugins\quaritorRevit.bundle\Contents\Utilities\Sitewalkapp";
            if (!Directory.Exists(directoryPathPrework))
            {
                Directory.CreateDirectory(directoryPathPrework);
            }
            string sitewalkParameters = directoryPathPrework + "\\sitewalkappParam.txt";
            // The file is downloaded only when it does not exist, so an existing copy is never
            // refreshed; a download failure throws out of Execute.
            if (!File.Exists(sitewalkParameters))
            {
                string urlSiteParam = "https://downloads.example/revit-addins/sources/sitewalkappParam.txt";
                using (WebClient cl = new WebClient())
                {
                    cl.DownloadFile(urlSiteParam, sitewalkParameters);
                }
            }
            // The path is derived from the assembly's folder: for a folder such as
            // C:\Plugins\X.bundle\Contents\Sources\Bin the text from Sources onward is cut, giving
            // C:\Plugins\X.bundle\Contents\ before the Utilities path is appended.
            string assemblyPath = Assembly.GetExecutingAssembly().Location;
            string directoryPathSite = Path.GetDirectoryName(assemblyPath);
            // IndexOf starts searching at character 7, so an occurrence earlier than that is
            // ignored; if Sources is not found it returns -1 and Remove throws.
            directoryPathSite = directoryPathSite.Remove(directoryPathSite.IndexOf("Sources", "Sources".Length));
            string sharedParamFilePath = directoryPathSite + "Utilities\\Sitewalkapp\\sitewalkappParam.txt";

            // The group is looked up as elementId, while the definition inside it is matched below
            // as ElementId.
            string targetName = "elementId";

            Autodesk.Revit.ApplicationServices.Application app = doc.Application;

            // This changes the application-wide shared parameter file setting, which stays in
            // effect after the command ends.
            app.SharedParametersFilename = sharedParamFilePath;
            DefinitionFile file = app.OpenSharedParameterFile();
            Autodesk.Revit.DB.DefinitionGroup group = file.Groups.get_Item(targetName);
            // When the group is missing nothing is bound and the command continues, so the
            // ElementId lookups below may return null.
            if (group != null)
            {
                foreach (Definition def in group.Definitions) //foreach to get the parameters
                {
                    // A fresh category set is made for each definition, but only the definition
                    // named ElementId is bound.
                    Autodesk.Revit.DB.CategorySet categorySet = app.Create.NewCategorySet();

                    if (def.Name == "ElementId")
                    {
                        // The nine categories here match the nine element collections gathered
                        // below.
                        Autodesk.Revit.DB.Category cat = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Casework);
                        Autodesk.Revit.DB.Category cat2 = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Floors);
                        Autodesk.Revit.DB.Category cat3 = doc.Settings.Categories.get_Item(BuiltInCategory.OST_EdgeSlab);
                        Autodesk.Revit.DB.Category cat4 = doc.Settings.Categories.get_Item(BuiltInCategory.OST_LightingFixtures);
                        Autodesk.Revit.DB.Category cat5 = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Doors);
                        Autodesk.Revit.DB.Category cat6 = doc.Settings.Categories.get_Item(BuiltInCategory.OST_DataDevices);
                        Autodesk.Revit.DB.Category cat7 = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Rooms);
                        Autodesk.Revit.DB.Category cat8 = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Walls);
                        Autodesk.Revit.DB.Category cat9 = doc.Settings.Categories.get_Item(BuiltInCategory.OST_GenericModel);
                        categorySet.Insert(cat);
                        categorySet.Insert(cat2);
                        categorySet.Insert(cat3);
                        categorySet.Insert(cat4);
                        categorySet.Insert(cat5);
                        categorySet.Insert(cat6);
                        categorySet.Insert(cat7);
                        categorySet.Insert(cat8);
                        categorySet.Insert(cat9);
                    
                        Autodesk.Revit.DB.InstanceBinding binding = app.Create.NewInstanceBinding(categorySet);
                        // Insert returns false without changing anything when the definition is
                        // already bound; the result is not inspected, so reruns keep the existing
                        // binding.
                        doc.ParameterBindings.Insert(def, binding);
                    }
                }
            }
            // Regenerating makes the newly bound parameter visible to LookupParameter on the
            // elements below.
            doc.Regenerate();


            Parameter elIdPar = null;

            //Get elements
            List<Element> rooms = new FilteredElementCollector(doc)
                    .OfCategory(BuiltInCategory.OST_Rooms)
                    .OfClass(typeof(SpatialElement))
                    .ToList<Element>();
            List<Element> casework = new FilteredElementCollector(doc)
                    .OfCategory(BuiltInCategory.OST_Casework)
                    .OfClass(typeof(FamilyInstance))
                    .ToList<Element>();
            List<Element> floors = new FilteredElementCollector(doc)
                    .OfCategory(BuiltInCategory.OST_Floors)
                    .OfClass(typeof(Autodesk.Revit.DB.Floor))
                    .WhereElementIsNotElementType()
                    .ToList<Element>();
            List<Element> slabEdges = new FilteredElementCollector(doc)
                    .OfCategory(BuiltInCategory.OST_EdgeSlab)
                    .WhereElementIsNotElementType()
                    .ToList<Element>();
            List<Element> lightingFixtures = new FilteredElementCollector(doc)
                    .OfCategory(BuiltInCategory.OST_LightingFixtures)
                    .OfClass(typeof(FamilyInstance))
                    .ToList<Element>();
            List<Element> doors = new FilteredElementCollector(doc)
                    .OfCategory(BuiltInCategory.OST_Doors)
                    .OfClass(typeof(FamilyInstance))
                    .ToList<Element>();
            List<Element> dataDevices = new FilteredElementCollector(doc)
                    .OfCategory(BuiltInCategory.OST_DataDevices)
                    .OfClass(typeof(FamilyInstance))
                    .ToList<Element>();
            List<Element> walls = new FilteredElementCollector(doc)
                    .OfCategory(BuiltInCategory.OST_Walls)
                    .OfClass(typeof(Wall))
                    .WhereElementIsNotElementType()
                    .ToList<Element>();
            List<Element> genericModels = new FilteredElementCollector(doc)
                    .OfCategory(BuiltInCategory.OST_GenericModel)
                    .OfClass(typeof(FamilyInstance))
                    .ToList<Element>();

            //Get elementId parameter
            if (rooms.Any())
            {
                elIdPar = rooms[0].LookupParameter("ElementId");
            }
            else if (casework.Any())
            {
                elIdPar = casework[0].LookupParameter("ElementId");
            }
            else if (floors.Any())
            {
                elIdPar = floors[0].LookupParameter("ElementId");
            }
            else if (slabEdges.Any())
            {
                elIdPar = slabEdges[0].LookupParameter("ElementId");
            }
            else if (lightingFixtures.Any())
            {
                elIdPar = lightingFixtures[0].LookupParameter("ElementId");
            }
            else if (doors.Any())
            {
                elIdPar = doors[0].LookupParameter("ElementId");
            }
            else if (dataDevices.Any())
            {
                elIdPar = dataDevices[0].LookupParameter("ElementId");
            }
            else if (walls.Any())
            {
                elIdPar = walls[0].LookupParameter("ElementId");
            }
            else if (genericModels.Any())
            {
                elIdPar = genericModels[0].LookupParameter("ElementId");
            }
            else
            {
                // Rolling back here also discards the dimension split and the parameter binding
                // made earlier in the same transaction.
                TaskDialog.Show("Warning", "No elements modeled");
                trans.RollBack();
                return Result.Failed;
            }

            //create list of schedules
            var schs = new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_Schedules)
                .OfClass(typeof(ViewSchedule))
                .Cast<ViewSchedule>().ToList();
            

            // Schedules whose names are not in the list are skipped before anything else is
            // checked.
            foreach (ViewSchedule vsc in schs)
            {
                if (!scheduleNames.Contains(vsc.Name)) { continue; }
                // The missing-parameter failure triggers only when at least one listed schedule
                // exists; with no listed schedule, a null elIdPar leads nowhere and the command
                // can still succeed.
                if (elIdPar == null)
                {
                    TaskDialog.Show("Warning", "ElementId parameter doesnt exist");
                    trans.RollBack();
                    return Result.Failed;
                }
                //get the elementId fiel if exists
                var field = vsc.Definition.GetSchedulableFields().FirstOrDefault(sf => sf.ParameterId == elIdPar.Id);

                //Add field
                if (field != null)
                {
                    bool dontAdd = false;
                    // The schedule is left unchanged if any existing field already has the
                    // ElementId name or the same parameter id.
                    foreach (ScheduleFieldId fieldId in vsc.Definition.GetFieldOrder())
                    {
                        ScheduleField scField = vsc.Definition.GetField(fieldId);
                        if (scField.GetName() == "ElementId" || scField.ParameterId == elIdPar.Id)
                        {
                            dontAdd = true;
                            break;
                        }
                    }
                    if (!dontAdd)
                    {
                        // AddField appends the field to the end of the schedule's field order.
                        vsc.Definition.AddField(field);
                    }
                }
            }

            //set the elids
            if (rooms.Any())
            {
                // Each element gets its own id as text; elements whose category has no ElementId
                // parameter return null and are skipped.
                foreach (Element r in rooms)
                {
                    Parameter p = r.LookupParameter("ElementId");
                    if (p != null)
                    {
                        // ElementId.ToString gives the numeric id, and a string value can be
                        // stored only in a text-typed parameter.
                        p.Set(r.Id.ToString());
                    }
                }
            }
            // Casework, floors, slab edges, lighting fixtures, doors, data devices, walls and
            // generic models repeat the same per-element write as rooms.
            if (casework.Any())
            {
                foreach (Element cw in casework)
                {
                    Parameter p = cw.LookupParameter("ElementId");
                    if (p != null)
                    {
                        p.Set(cw.Id.ToString());
                    }
                }
            }
            if (floors.Any())
            {
                foreach (Element f in floors)
                {
                    Parameter p = f.LookupParameter("ElementId");
                    if (p != null)
                    {
                        p.Set(f.Id.ToString());
                    }
                }
            }
            if (slabEdges.Any())
            {
                foreach (Element se in slabEdges)
                {
                    Parameter p = se.LookupParameter("ElementId");
                    if (p != null)
                    {
                        p.Set(se.Id.ToString());
                    }
                }
            }
            if (lightingFixtures.Any())
            {
                foreach (Element lf in lightingFixtures)
                {
                    Parameter p = lf.LookupParameter("ElementId");
                    if (p != null)
                    {
                        p.Set(lf.Id.ToString());
                    }
                }
            }
            if (doors.Any())
            {
                foreach (Element d in doors)
                {
                    Parameter p = d.LookupParameter("ElementId");
                    if (p != null)
                    {
                        p.Set(d.Id.ToString());
                    }
                }
            }
            if (dataDevices.Any())
            {
                foreach (Element dd in dataDevices)
                {
                    Parameter p = dd.LookupParameter("ElementId");
                    if (p != null)
                    {
                        p.Set(dd.Id.ToString());
                    }
                }
            }
            if (walls.Any())
            {
                foreach (Element w in walls)
                {
                    Parameter p = w.LookupParameter("ElementId");
                    if (p != null)
                    {
                        p.Set(w.Id.ToString());
                    }
                }
            }
            // Generic models are the last of the nine collections written before the commit.
            if (genericModels.Any())
            {
                foreach (Element gm in genericModels)
                {
                    Parameter p = gm.LookupParameter("ElementId");
                    if (p != null)
                    {
                        p.Set(gm.Id.ToString());
                    }
                }
            }

            // Committing applies the dimension changes, binding, schedule fields and id values
            // together.
            trans.Commit();
            return Result.Succeeded;
        }

    }
}
