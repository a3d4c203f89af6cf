// Revit API stand-in (not Autodesk's code): views, sheets, viewports, schedules and dimensions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewType { Undefined, FloorPlan, Elevation, Schedule, DrawingSheet, Section }

    public class View : Element
    {
        public ViewType ViewType => Get("viewType") == null ? ViewType.Undefined : (ViewType)Enum.Parse(typeof(ViewType), Get("viewType"));

        public ElementId ViewTemplateId
        {
            get => GetId("viewTemplate");
            // Any id is stored here, while Revit rejects an id that is not a valid template for
            // the view.
            set { doc.EnsureModifiable(); PutId("viewTemplate", value); }
        }

        /// <summary>Kept in the view's data as "cropMin"/"cropMax".</summary>
        public BoundingBoxXYZ CropBox
        {
            // Only the two corners are kept here, and the box's Transform stays at its default.
            // Revit gives a view's crop box the view's own transform.
            get => new BoundingBoxXYZ { Min = GetXYZ("cropMin"), Max = GetXYZ("cropMax") };
            set { doc.EnsureModifiable(); PutXYZ("cropMin", value.Min); PutXYZ("cropMax", value.Max); }
        }

        public bool CropBoxActive
        {
            get => Get("cropBoxActive") == "1";
            set { doc.EnsureModifiable(); Put("cropBoxActive", value ? "1" : "0"); }
        }
    }

    public class ViewSheet : View { }

    public class ViewPlan : View
    {
        /// <summary>A plan view of the level, named after the level.</summary>
        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            if (!(document.GetElement(levelId) is Level level)) throw new Exceptions.ArgumentException("levelId is not a valid level.");
            ViewPlan plan = document.AddElement(new ViewPlan(), level.Name, BuiltInCategory.OST_Viewers);
            plan.Put("viewType", ViewType.FloorPlan.ToString());
            plan.PutId("type", viewFamilyTypeId);
            plan.PutId("level", levelId);
            return plan;
        }
    }

    public class ViewSection : View { }

    public class View3D : View { }

    public class Viewport : Element
    {
        public ElementId ViewId => GetId("view");
    }

    public class ScheduleSheetInstance : Element
    {
        public ElementId ScheduleId => GetId("schedule");
        public XYZ Point => GetXYZ("point");
    }

    /// <summary>
    /// Only the body section exists here. Revit also has header, footer and summary sections.
    /// </summary>
    public enum SectionType { Body }

    /// <summary>
    /// A schedule of one category. Its fields are kept in its data as "field:n" entries (name,
    /// parameter id, sheet width); its body lists the category's elements, one row each after the
    /// heading row.
    /// </summary>
    public class ViewSchedule : View
    {
        public ScheduleDefinition Definition => new ScheduleDefinition(this);
        public TableData GetTableData() => new TableData(this);

        public string GetCellText(SectionType sectionType, int row, int column)
        {
            List<List<string>> body = Body();
            if (sectionType != SectionType.Body || row < 0 || row >= body.Count || column < 0 || column >= body[row].Count)
                throw new Exceptions.ArgumentException("The cell is outside the table.");
            return body[row][column];
        }

        internal BuiltInCategory ScheduledCategory => Get("scheduledCategory") == null ? BuiltInCategory.INVALID : (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), Get("scheduledCategory"));

        internal double RowHeight => Get("rowHeight") == null ? 0.0208 : GetDouble("rowHeight");

        /// <summary>
        /// Every element of the category becomes a row, in document order. Unlike a Revit schedule,
        /// no filter, sorting, grouping or itemization applies.
        /// </summary>
        internal List<Element> Rows() => doc.All.Where(e => e.BuiltInCategoryValue == ScheduledCategory && !(e is ElementType)).ToList();

        internal List<List<string>> Body()
        {
            List<ScheduleField> fields = new ScheduleDefinition(this).Fields();
            var body = new List<List<string>> { fields.Select(f => f.GetName()).ToList() };
            foreach (Element e in Rows()) body.Add(fields.Select(f => f.TextFor(e)).ToList());
            return body;
        }
    }

    public class TableData
    {
        private readonly ViewSchedule schedule;
        internal TableData(ViewSchedule schedule) { this.schedule = schedule; }
        public TableSectionData GetSectionData(SectionType sectionType) => new TableSectionData(schedule, sectionType);
    }

    public class TableSectionData
    {
        private readonly ViewSchedule schedule;
        private readonly SectionType section;
        internal TableSectionData(ViewSchedule schedule, SectionType section) { this.schedule = schedule; this.section = section; }

        public int NumberOfRows => section == SectionType.Body ? schedule.Body().Count : 0;
        public int NumberOfColumns => section == SectionType.Body ? schedule.Body()[0].Count : 0;

        public double GetRowHeight(int row)
        {
            if (row < 0 || row >= NumberOfRows) throw new Exceptions.ArgumentException("The row is outside the table.");
            // Every row, the heading row included, gets the same height here. Revit keeps a height
            // for each row.
            return schedule.RowHeight;
        }
    }

    public class ScheduleFieldId : IEquatable<ScheduleFieldId>
    {
        internal ScheduleFieldId(int index) { IntegerValue = index; }
        public int IntegerValue { get; }
        public bool Equals(ScheduleFieldId other) => other != null && other.IntegerValue == IntegerValue;
        public override bool Equals(object obj) => Equals(obj as ScheduleFieldId);
        public override int GetHashCode() => IntegerValue;
    }

    public class SchedulableField
    {
        internal SchedulableField(ElementId parameterId, string name) { ParameterId = parameterId; Name = name; }
        public ElementId ParameterId { get; }
        internal string Name { get; }
    }

    public class ScheduleField
    {
        private readonly ViewSchedule schedule;
        private readonly string name;

        internal ScheduleField(ViewSchedule schedule, int index, string name, ElementId parameterId, double width)
        {
            this.schedule = schedule; FieldIndex = index; this.name = name; ParameterId = parameterId; SheetColumnWidth = width;
        }

        public int FieldIndex { get; }
        public ElementId ParameterId { get; }
        public double SheetColumnWidth { get; }
        public string GetName() => name;

        /// <summary>A room's area reads "Not Placed" for a room that has no location.</summary>
        internal string TextFor(Element e)
        {
            if (ParameterId == new ElementId(BuiltInParameter.ROOM_AREA) && e.Location == null) return "Not Placed";
            Parameter p = e.parameterList.FirstOrDefault(x => x.Id == ParameterId && ParameterId != ElementId.InvalidElementId)
                ?? e.LookupParameter(name);
            if (p == null) return "";
            // A double prints as the raw stored number, e.g. 120.5 for an area, not formatted with
            // project units as Revit's cell text is.
            return p.StorageType == StorageType.Double ? p.AsDouble().ToString(CultureInfo.CurrentCulture) : p.AsValueString();
        }
    }

    public class ScheduleDefinition
    {
        private readonly ViewSchedule schedule;
        internal ScheduleDefinition(ViewSchedule schedule) { this.schedule = schedule; }

        internal List<ScheduleField> Fields()
        {
            var fields = new List<ScheduleField>();
            for (int i = 0; schedule.Get("field:" + i) != null; i++)
            {
                string[] f = schedule.Get("field:" + i).Split('|');
                ElementId parameterId = f.Length > 1 && f[1].Length > 0 ? ParseParameterId(f[1]) : ElementId.InvalidElementId;
                double width = f.Length > 2 ? double.Parse(f[2], CultureInfo.InvariantCulture) : 0.1;
                fields.Add(new ScheduleField(schedule, i, f[0], parameterId, width));
            }
            return fields;
        }

        private static ElementId ParseParameterId(string text) =>
            long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long id) ? new ElementId(id) : new ElementId((BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), text));

        public int GetFieldCount() => Fields().Count;
        public ScheduleField GetField(int index) => Fields()[index];
        public ScheduleField GetField(ScheduleFieldId fieldId) => Fields()[fieldId.IntegerValue];
        public IList<ScheduleFieldId> GetFieldOrder() => Fields().Select(f => new ScheduleFieldId(f.FieldIndex)).ToList();

        /// <summary>The parameters that the scheduled category's elements carry.</summary>
        public IList<SchedulableField> GetSchedulableFields()
        {
            var result = new List<SchedulableField>();
            // Built only from parameters the scheduled elements carry, so a category with no
            // elements gives an empty list. Revit offers the category's fields whether or not any
            // elements exist.
            foreach (Parameter p in schedule.Rows().SelectMany(e => e.parameterList))
            {
                if (!result.Any(r => r.ParameterId == p.Id && r.Name == p.Definition.Name)) result.Add(new SchedulableField(p.Id, p.Definition.Name));
            }
            return result;
        }

        public ScheduleField AddField(SchedulableField schedulableField)
        {
            schedule.doc.EnsureModifiable();
            int index = GetFieldCount();
            string id = schedulableField.ParameterId.Value > 0 ? schedulableField.ParameterId.ToString() : ((BuiltInParameter)schedulableField.ParameterId.Value).ToString();
            schedule.Put("field:" + index, schedulableField.Name + "|" + id + "|0.1");
            return GetField(index);
        }
    }

    public class DimensionType : ElementType { }

    public class Reference
    {
        internal Reference(ElementId id) { ElementId = id; }
        public ElementId ElementId { get; }
    }

    public class ReferenceArray : IEnumerable<Reference>
    {
        private readonly List<Reference> items = new List<Reference>();
        public void Append(Reference reference) => items.Add(reference);
        public int Size => items.Count;
        public IEnumerator<Reference> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DimensionSegment
    {
        private readonly Dimension owner;
        private readonly int index;
        internal DimensionSegment(Dimension owner, int index) { this.owner = owner; this.index = index; }

        /// <summary>Defaults to the middle of the segment's two references on the dimension line.</summary>
        public XYZ TextPosition
        {
            get => owner.GetXYZ("segmentText:" + index) ?? owner.PointAt(index + 0.5);
            set { owner.doc.EnsureModifiable(); owner.PutXYZ("segmentText:" + index, value); }
        }
    }

    public class DimensionSegmentArray : IEnumerable<DimensionSegment>
    {
        private readonly List<DimensionSegment> items;
        internal DimensionSegmentArray(List<DimensionSegment> items) { this.items = items; }
        public IEnumerator<DimensionSegment> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// A linear dimension between references. As in Revit, a dimension of two references has one
    /// segment and an empty Segments array; n + 1 references give n segments.
    /// </summary>
    public class Dimension : Element
    {
        public View View => doc.GetElement(OwnerViewId) as View;
        public DimensionType DimensionType => doc.GetElement(GetTypeId()) as DimensionType;
        public Curve Curve => Line.Parse(Get("curve"));

        public ReferenceArray References
        {
            get
            {
                var array = new ReferenceArray();
                foreach (string id in (Get("references") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    array.Append(new Reference(new ElementId(long.Parse(id, CultureInfo.InvariantCulture))));
                return array;
            }
        }

        public int NumberOfSegments => References.Size > 2 ? References.Size - 1 : 0;
        public bool HasOneSegment() => NumberOfSegments == 0;

        public DimensionSegmentArray Segments =>
            new DimensionSegmentArray(Enumerable.Range(0, NumberOfSegments).Select(i => new DimensionSegment(this, i)).ToList());

        public XYZ TextPosition
        {
            get => GetXYZ("textPosition") ?? PointAt((References.Size - 1) / 2.0);
            set { doc.EnsureModifiable(); PutXYZ("textPosition", value); }
        }

        /// <summary>The point on the dimension line at a reference index, references evenly spread along the line.</summary>
        internal XYZ PointAt(double referenceIndex)
        {
            Line line = Line.Parse(Get("curve"));
            int count = Math.Max(References.Size - 1, 1);
            return line.GetEndPoint(0) + (line.GetEndPoint(1) - line.GetEndPoint(0)) * (referenceIndex / count);
        }
    }
}
