using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

namespace cymeDex
{
    /// <summary>
    /// "Floor Plans and Elevation views": for each placed room, a floor plan on the room's level
    /// cropped to the room, and an elevation marker at the room's centre with its four interior
    /// elevations, all named after the room. Manual transaction mode: the command opens its own
    /// transaction.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class ElevationFloorplan : IExternalCommand
    {
        // 1/4" = 1'-0", the usual scale of interior elevations.
        const int elevationScale = 48;

        /// <summary>
        /// One transaction covers every view and marker, so the whole run is one undo step. With
        /// no placed room nothing is created: the transaction is rolled back and the result is
        /// Failed.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;
            const string title = "Floor Plans and Elevation views";

            Transaction trans = new Transaction(doc, "Floor Plans and Elevations per Room");
            trans.Start();

            // A room without a location or with no area is not placed (or not enclosed) and gets
            // no views.
            List<Room> rooms = new FilteredElementCollector(doc)
                .OfClass(typeof(SpatialElement))
                .OfCategory(BuiltInCategory.OST_Rooms)
                .Cast<Room>()
                .Where(x => x.Location != null && x.Area > 0)
                .ToList();

            if (!rooms.Any())
            {
                TaskDialog.Show(title, "The model has no placed rooms, so no floor plans or elevations were created.");
                trans.RollBack();
                return Result.Failed;
            }

            List<ViewFamilyType> viewTypes = new FilteredElementCollector(doc)
                .OfClass(typeof(ViewFamilyType))
                .Cast<ViewFamilyType>()
                .ToList();
            ViewFamilyType floorPlanType = viewTypes.First(x => x.ViewFamily == ViewFamily.FloorPlan);
            ViewFamilyType elevationType = viewTypes.First(x => x.ViewFamily == ViewFamily.Elevation);

            foreach (Room room in rooms)
            {
                // ROOM_NAME holds the name alone; Room.Name in Revit also carries the number.
                string roomName = room.get_Parameter(BuiltInParameter.ROOM_NAME)?.AsString();
                if (string.IsNullOrEmpty(roomName)) { roomName = room.Name; }

                ViewPlan plan = ViewPlan.Create(doc, floorPlanType.Id, room.LevelId);
                plan.Name = roomName + " - Floor Plan";

                // The plan is cropped to the room's bounding box; the marker sits at the box's
                // centre on its floor.
                BoundingBoxXYZ box = room.get_BoundingBox(null);
                plan.CropBox = box;
                plan.CropBoxActive = true;
                XYZ centre = new XYZ((box.Min.X + box.Max.X) / 2, (box.Min.Y + box.Max.Y) / 2, box.Min.Z);

                ElevationMarker marker = ElevationMarker.CreateElevationMarker(doc, elevationType.Id, centre, elevationScale);
                for (int i = 0; i < 4; i++)
                {
                    // The elevations are hosted in the room's new plan, which sets their extents.
                    ViewSection elevation = marker.CreateElevation(doc, plan.Id, i);
                    elevation.Name = roomName + " - Elevation " + (i + 1);
                }
            }

            trans.Commit();
            return Result.Succeeded;
        }

    }
}
