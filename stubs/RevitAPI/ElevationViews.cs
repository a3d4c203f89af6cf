// Revit API stand-in (not Autodesk's code): view family types and elevation markers with their
// elevation views. A marker keeps its view family type ("type"), origin ("point") and scale in
// its data; each elevation it creates is a ViewSection whose data names the marker ("host", so
// deleting the marker deletes its views, as in Revit), its slot ("index") and the plan view it was
// created in ("plan").
using System;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewFamily { Invalid, FloorPlan, Elevation }

    /// <summary>A view family type; its family is kept in its data as "viewFamily" (FloorPlan, Elevation, ...).</summary>
    public class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily => Get("viewFamily") == null ? ViewFamily.Invalid : (ViewFamily)Enum.Parse(typeof(ViewFamily), Get("viewFamily"));
    }

    /// <summary>An elevation marker with four slots (index 0 to 3), each holding at most one elevation view.</summary>
    public class ElevationMarker : Element
    {
        private const int SlotCount = 4;

        public static ElevationMarker CreateElevationMarker(Document document, ElementId viewFamilyTypeId, XYZ origin, int initialViewScale)
        {
            if (!(document.GetElement(viewFamilyTypeId) is ViewFamilyType type) || type.ViewFamily != ViewFamily.Elevation)
                throw new Exceptions.ArgumentException("viewFamilyTypeId is not a valid ViewFamilyType of the Elevation view family.");
            int number = document.All.OfType<ElevationMarker>().Count() + 1;
            ElevationMarker marker = document.AddElement(new ElevationMarker(), "Elevation " + number, BuiltInCategory.INVALID);
            marker.PutId("type", viewFamilyTypeId);
            marker.PutXYZ("point", origin);
            marker.Put("scale", initialViewScale.ToString(CultureInfo.InvariantCulture));
            return marker;
        }

        /// <summary>
        /// A new elevation view in the given slot, named as Revit names it ("Elevation n - a" to "- d")
        /// and taking its scale from the marker.
        /// </summary>
        public ViewSection CreateElevation(Document document, ElementId viewPlanId, int index)
        {
            if (!(document.GetElement(viewPlanId) is ViewPlan))
                throw new Exceptions.ArgumentException("viewPlanId is not a valid plan view.");
            if (index < 0 || index >= SlotCount)
                throw new Exceptions.ArgumentException("The index must be between 0 and 3.");
            string idText = Id.ToString();
            string indexText = index.ToString(CultureInfo.InvariantCulture);
            if (document.All.OfType<ViewSection>().Any(v => v.Get("host") == idText && v.Get("index") == indexText))
                throw new Exceptions.ArgumentException("The index is not available: the marker already has a view there.");
            ViewSection view = document.AddElement(new ViewSection(), Name + " - " + (char)('a' + index), BuiltInCategory.OST_Viewers);
            view.Put("viewType", ViewType.Elevation.ToString());
            view.PutId("type", GetTypeId());
            view.PutId("host", Id);
            view.Put("index", indexText);
            view.PutId("plan", viewPlanId);
            view.Put("scale", Get("scale"));
            return view;
        }
    }
}
