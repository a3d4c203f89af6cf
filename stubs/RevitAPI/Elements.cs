// Revit API stand-in (not Autodesk's code): the element classes the add-in reads and creates.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Level : Element
    {
        public double Elevation
        {
            get => GetDouble("elevation");
            set { doc.EnsureModifiable(); PutDouble("elevation", value); }
        }
    }

    public class HostObject : Element { }

    public class WallType : ElementType
    {
        public double Width => GetDouble("width");
    }

    public class Wall : HostObject
    {
        public WallType WallType => doc.GetElement(GetTypeId()) as WallType;
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts) => throw Unsupported.Geometry("Wall.FindInserts");
    }

    public abstract class CeilingAndFloor : HostObject { }

    public class Floor : CeilingAndFloor { }

    public class Ceiling : CeilingAndFloor
    {
        public static Ceiling Create(Document document, IList<CurveLoop> profile, ElementId ceilingTypeId, ElementId levelId) => throw Unsupported.Geometry("Ceiling.Create");
    }

    public class CeilingType : ElementType
    {
        public CompoundStructure GetCompoundStructure() => throw Unsupported.Geometry("CeilingType.GetCompoundStructure");
        public void SetCompoundStructure(CompoundStructure structure) => throw Unsupported.Geometry("CeilingType.SetCompoundStructure");
    }

    public class SlabEdgeType : ElementType { }

    public class SlabEdge : Element
    {
        public SlabEdgeType SlabEdgeType => doc.GetElement(GetTypeId()) as SlabEdgeType;
    }

    public class ProjectInfo : Element
    {
        public string Number
        {
            get => Get("number") ?? "";
            set { doc.EnsureModifiable(); Put("number", value); }
        }
    }

    public class GraphicsStyle : Element { }

    public class TextNote : Element { }

    public class FilledRegionType : ElementType
    {
        public Color ForegroundPatternColor { get; set; }
        public Color BackgroundPatternColor { get; set; }
    }

    /// <summary>A filled region in a view; its boundary is kept as its box in plan.</summary>
    public class FilledRegion : Element
    {
        public static FilledRegion Create(Document document, ElementId typeId, ElementId viewId, IList<CurveLoop> boundaries)
        {
            FilledRegion region = document.AddElement(new FilledRegion(), "Filled region", BuiltInCategory.OST_DetailComponents);
            region.PutId("type", typeId);
            region.PutId("ownerView", viewId);
            List<XYZ> points = boundaries.SelectMany(l => l).Select(c => c.GetEndPoint(0)).ToList();
            region.Boxes.Add(new[] { points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z), points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z) });
            region.AddParameter("Visible", StorageType.Integer, "1", BuiltInParameter.IS_VISIBLE_PARAM);
            return region;
        }

        public void SetLineStyleId(ElementId lineStyleId)
        {
            if (lineStyleId == null) throw new Exceptions.ArgumentException("The line style id is null.");
            PutId("lineStyle", lineStyleId);
        }
    }

    public abstract class CurveElement : Element
    {
        public Element LineStyle
        {
            get => doc.GetElement(GetId("lineStyle"));
            set { doc.EnsureModifiable(); PutId("lineStyle", value.Id); }
        }
    }

    public class DetailCurve : CurveElement { }

    public class SpatialElement : Element
    {
        public double Area => get_Parameter(BuiltInParameter.ROOM_AREA)?.AsDouble() ?? 0;
        public Level Level => doc.GetElement(LevelId) as Level;

        public override string Name
        {
            get => get_Parameter(BuiltInParameter.ROOM_NAME)?.AsString() ?? base.Name;
            set { if (get_Parameter(BuiltInParameter.ROOM_NAME) is Parameter p) p.Set(value); else base.Name = value; }
        }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement { }
}
