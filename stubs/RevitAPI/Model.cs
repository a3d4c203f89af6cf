// Revit API stand-in (not Autodesk's code): an in-memory model of elements, parameters and
// categories, written from the add-in's calls so that its commands can run without Revit.
// Documents are kept in one plain text format of the stand-in's own (see ModelFile.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementId : IEquatable<ElementId>, IComparable<ElementId>
    {
        public static ElementId InvalidElementId => new ElementId(-1L);

        public ElementId(int id) { Value = id; }
        public ElementId(long id) { Value = id; }
        public ElementId(BuiltInCategory category) { Value = (long)category; }
        public ElementId(BuiltInParameter parameter) { Value = (long)parameter; }

        public long Value { get; }
        public int IntegerValue => (int)Value;

        public bool Equals(ElementId other) => !(other is null) && other.Value == Value;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => Value.GetHashCode();
        public int CompareTo(ElementId other) => Value.CompareTo(other.Value);
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);

        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public enum StorageType { Integer, Double, String, ElementId }

    /// <summary>The category numbers follow Revit where they are known; names are Revit's display names.</summary>
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Walls = -2000011,
        OST_Doors = -2000023,
        OST_Floors = -2000032,
        OST_Furniture = -2000080,
        OST_GenericAnnotation = -2000150,
        OST_GenericModel = -2000151,
        OST_Rooms = -2000160,
        OST_Levels = -2000240,
        OST_Dimensions = -2000260,
        OST_Viewers = -2000278,
        OST_TitleBlocks = -2000280,
        OST_TextNotes = -2000300,
        OST_ScheduleGraphics = -2000570,
        OST_Schedules = -2000573,
        OST_Viewports = -2000510,
        OST_Lines = -2000051,
        OST_DetailComponents = -2002000,
        OST_Casework = -2001000,
        OST_LightingFixtures = -2001120,
        OST_PlumbingFixtures = -2001160,
        OST_SpecialityEquipment = -2001350,
        OST_EdgeSlab = -2001392,
        OST_Sheets = -2003100,
        OST_ProjectInformation = -2003101,
        OST_DataDevices = -2008083,
        OST_Materials = -2000700,
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        ROOM_NAME = -1001000,
        ROOM_NUMBER = -1001001,
        ROOM_AREA = -1001002,
        IS_VISIBLE_PARAM = -1001004,
        CEILING_HEIGHTABOVELEVEL_PARAM = -1001005,
        WALL_ATTR_ROOM_BOUNDING = -1001006,
        WALL_BASE_CONSTRAINT = -1001007,
    }

    internal static class CategoryNames
    {
        internal static string Of(BuiltInCategory c)
        {
            switch (c)
            {
                case BuiltInCategory.OST_Walls: return "Walls";
                case BuiltInCategory.OST_Doors: return "Doors";
                case BuiltInCategory.OST_Floors: return "Floors";
                case BuiltInCategory.OST_Furniture: return "Furniture";
                case BuiltInCategory.OST_GenericAnnotation: return "Generic Annotations";
                case BuiltInCategory.OST_GenericModel: return "Generic Models";
                case BuiltInCategory.OST_Rooms: return "Rooms";
                case BuiltInCategory.OST_Levels: return "Levels";
                case BuiltInCategory.OST_Dimensions: return "Dimensions";
                case BuiltInCategory.OST_Viewers: return "Views";
                case BuiltInCategory.OST_TitleBlocks: return "Title Blocks";
                case BuiltInCategory.OST_TextNotes: return "Text Notes";
                case BuiltInCategory.OST_ScheduleGraphics: return "Schedule Graphics";
                case BuiltInCategory.OST_Schedules: return "Schedules";
                case BuiltInCategory.OST_Viewports: return "Viewports";
                case BuiltInCategory.OST_Lines: return "Lines";
                case BuiltInCategory.OST_DetailComponents: return "Detail Items";
                case BuiltInCategory.OST_Casework: return "Casework";
                case BuiltInCategory.OST_LightingFixtures: return "Lighting Fixtures";
                case BuiltInCategory.OST_PlumbingFixtures: return "Plumbing Fixtures";
                case BuiltInCategory.OST_SpecialityEquipment: return "Specialty Equipment";
                case BuiltInCategory.OST_EdgeSlab: return "Slab Edges";
                case BuiltInCategory.OST_Sheets: return "Sheets";
                case BuiltInCategory.OST_ProjectInformation: return "Project Information";
                case BuiltInCategory.OST_DataDevices: return "Data Devices";
                case BuiltInCategory.OST_Materials: return "Materials";
                default: return c.ToString();
            }
        }
    }

    public class Category
    {
        internal Category(Document doc, BuiltInCategory bic, string name, Category parent)
        {
            Document = doc; BuiltInCategory = bic; Name = name; Parent = parent;
        }

        internal Document Document { get; }
        public BuiltInCategory BuiltInCategory { get; }
        public string Name { get; }
        public Category Parent { get; }
        /// <summary>
        /// A subcategory's id here is computed from the hash of its name and falls between -3000000
        /// and -3099999, since abs(hash % 100000) lies in 0 to 99999. In Revit it is the id of a
        /// stored subcategory element.
        /// </summary>
        public ElementId Id => Parent == null ? new ElementId(BuiltInCategory) : new ElementId(-3000000L - Math.Abs(Name.GetHashCode() % 100000));
        /// <summary>
        /// Kept only on this Category object and not in the document's Data. A rollback or a save
        /// drops it, and the new object that NewSubcategory returns starts without it, unlike
        /// Revit, where setting it changes the category in the document.
        /// </summary>
        public Color LineColor { get; set; }

        /// <summary>
        /// Both arguments are ignored and nothing changes, unlike Revit, which sets the category's
        /// line weight.
        /// </summary>
        public void SetLineWeight(int lineWeight, GraphicsStyleType graphicsStyleType) { }

        /// <summary>The category's own graphics style, created in the document the first time it is asked for.</summary>
        public GraphicsStyle GetGraphicsStyle(GraphicsStyleType graphicsStyleType)
        {
            // The style type argument is ignored, so projection and cut give the same style,
            // matched only by name among all graphics styles. In Revit the argument chooses
            // between the category's projection and cut styles.
            GraphicsStyle style = Document.All.OfType<GraphicsStyle>().FirstOrDefault(s => s.Name == Name);
            if (style == null)
            {
                style = Document.AddElement(new GraphicsStyle(), Name, BuiltInCategory.OST_Lines);
            }
            return style;
        }
    }

    public class Categories : IEnumerable<Category>
    {
        private readonly Document doc;
        private readonly Dictionary<BuiltInCategory, Category> byBuiltIn = new Dictionary<BuiltInCategory, Category>();

        internal Categories(Document doc) { this.doc = doc; }

        public Category get_Item(BuiltInCategory category)
        {
            if (!byBuiltIn.TryGetValue(category, out Category c))
            {
                c = new Category(doc, category, CategoryNames.Of(category), null);
                byBuiltIn[category] = c;
            }
            return c;
        }

        /// <summary>Subcategories are kept in the document's data so that a rollback or a save keeps them.</summary>
        public Category NewSubcategory(Category parentCategory, string name)
        {
            doc.EnsureModifiable();
            string key = "subcategory:" + name;
            if (doc.Data.ContainsKey(key))
            {
                throw new Exceptions.ArgumentException("The name '" + name + "' is already in use.");
            }
            doc.Data[key] = parentCategory.BuiltInCategory.ToString();
            return new Category(doc, parentCategory.BuiltInCategory, name, parentCategory);
        }

        /// <summary>
        /// Yields only the categories that get_Item has already built on request, unlike Revit,
        /// where enumerating the categories covers every category of the document.
        /// </summary>
        public IEnumerator<Category> GetEnumerator() => byBuiltIn.Values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Settings
    {
        internal Settings(Document doc) { Categories = new Categories(doc); }
        public Categories Categories { get; }
    }

    public class CategorySet : IEnumerable<Category>
    {
        internal readonly List<Category> items = new List<Category>();
        public bool Insert(Category category)
        {
            if (category == null || items.Contains(category)) return false;
            items.Add(category);
            return true;
        }
        public IEnumerator<Category> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ElementSet : IEnumerable<Element>
    {
        /// <summary>
        /// The stub has no Insert, so a set starts empty and stays empty, unlike Revit's
        /// ElementSet, which can be filled.
        /// </summary>
        private readonly List<Element> items = new List<Element>();
        public IEnumerator<Element> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Every element keeps its state in Data (text values by key), its parameters and its boxes,
    /// so that a transaction rollback or a save can write and read it back whole.
    /// </summary>
    public class Element
    {
        internal Document doc;
        internal long id;
        internal readonly Dictionary<string, string> Data = new Dictionary<string, string>();
        internal readonly List<Parameter> parameterList = new List<Parameter>();
        internal readonly List<double[]> Boxes = new List<double[]>();

        internal Element() { }

        public ElementId Id => new ElementId(id);

        internal string Get(string key) => Data.TryGetValue(key, out string v) ? v : null;
        internal void Put(string key, string value)
        {
            if (value == null) Data.Remove(key); else Data[key] = value;
        }
        internal ElementId GetId(string key) => Get(key) == null ? ElementId.InvalidElementId : new ElementId(long.Parse(Get(key), CultureInfo.InvariantCulture));
        internal void PutId(string key, ElementId value) => Put(key, value == null || value == ElementId.InvalidElementId ? null : value.ToString());
        internal double GetDouble(string key) => Get(key) == null ? 0 : double.Parse(Get(key), CultureInfo.InvariantCulture);
        internal void PutDouble(string key, double value) => Put(key, value.ToString("R", CultureInfo.InvariantCulture));
        internal XYZ GetXYZ(string key) => Get(key) == null ? null : XYZ.Parse(Get(key));
        internal void PutXYZ(string key, XYZ value) => Put(key, value?.Format());

        public virtual string Name
        {
            get => Get("name") ?? "";
            set { doc?.EnsureModifiable(); Put("name", value); }
        }

        internal BuiltInCategory BuiltInCategoryValue
        {
            get => Get("category") == null ? BuiltInCategory.INVALID : (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), Get("category"));
            set => Put("category", value == BuiltInCategory.INVALID ? null : value.ToString());
        }

        public Category Category => BuiltInCategoryValue == BuiltInCategory.INVALID ? null : doc.Settings.Categories.get_Item(BuiltInCategoryValue);

        public ElementId OwnerViewId => GetId("ownerView");
        public ElementId LevelId => GetId("level");
        public ElementId GetTypeId() => GetId("type");

        public void ChangeTypeId(ElementId typeId) { doc.EnsureModifiable(); PutId("type", typeId); }

        public Location Location
        {
            get
            {
                if (Get("point") != null) return new LocationPoint(this);
                if (Get("curve") != null) return new LocationCurve(this);
                return null;
            }
        }

        public ParameterSet Parameters => new ParameterSet(parameterList);

        public Parameter LookupParameter(string name) => parameterList.FirstOrDefault(p => p.Definition.Name == name);

        public Parameter get_Parameter(BuiltInParameter parameterId) => parameterList.FirstOrDefault(p => p.BuiltIn == parameterId);

        /// <summary>The element's geometry: one box solid for each box its model gives.</summary>
        public GeometryElement get_Geometry(Options options) => new GeometryElement(Boxes.Select(b => (GeometryObject)Solid.FromBox(b)).ToList());

        /// <summary>
        /// The view argument is ignored. The box spans all of the element's boxes in every view,
        /// and null means the element has no boxes.
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            if (Boxes.Count == 0) return null;
            return new BoundingBoxXYZ
            {
                Min = new XYZ(Boxes.Min(b => b[0]), Boxes.Min(b => b[1]), Boxes.Min(b => b[2])),
                Max = new XYZ(Boxes.Max(b => b[3]), Boxes.Max(b => b[4]), Boxes.Max(b => b[5]))
            };
        }

        internal Parameter AddParameter(string name, StorageType storage, string value, BuiltInParameter builtIn = BuiltInParameter.INVALID, long definitionId = 0)
        {
            var p = new Parameter(this, name, storage, builtIn, definitionId) { RawValue = value };
            parameterList.Add(p);
            return p;
        }
    }

    public class ElementType : Element
    {
        public string FamilyName => Get("familyName") ?? "";

        /// <summary>A copy of the type under a new name, with the same data and parameters.</summary>
        public ElementType Duplicate(string name)
        {
            // The new name is not checked against other types, unlike Revit, which throws
            // ArgumentException for a name already in use.
            var copy = (ElementType)Activator.CreateInstance(GetType(), true);
            foreach (var kv in Data) copy.Data[kv.Key] = kv.Value;
            doc.AddElement(copy, name, BuiltInCategoryValue);
            foreach (Parameter p in parameterList.Where(p => !copy.parameterList.Any(c => c.Definition.Name == p.Definition.Name)))
                copy.AddParameter(p.Definition.Name, p.StorageType, p.RawValue, p.BuiltIn, p.DefinitionId);
            return copy;
        }
    }

    public class ParameterSet : IEnumerable<Parameter>
    {
        private readonly List<Parameter> items;
        internal ParameterSet(List<Parameter> items) { this.items = items.ToList(); }
        public IEnumerator<Parameter> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class Definition
    {
        public abstract string Name { get; }
    }

    public class InternalDefinition : Definition
    {
        private readonly string name;
        internal InternalDefinition(string name) { this.name = name; }
        public override string Name => name;
    }

    public class Parameter
    {
        private readonly Element owner;
        private readonly string name;

        internal Parameter(Element owner, string name, StorageType storage, BuiltInParameter builtIn, long definitionId)
        {
            this.owner = owner; this.name = name; StorageType = storage; BuiltIn = builtIn; DefinitionId = definitionId;
        }

        internal string RawValue { get; set; }
        internal BuiltInParameter BuiltIn { get; }
        internal long DefinitionId { get; }

        public Definition Definition => new InternalDefinition(name);
        public StorageType StorageType { get; }
        public Element Element => owner;
        public bool HasValue => !string.IsNullOrEmpty(RawValue);

        /// <summary>A shared parameter's id is its ParameterElement; a built-in one's is its enum value.</summary>
        public ElementId Id => BuiltIn != BuiltInParameter.INVALID ? new ElementId(BuiltIn) : new ElementId(DefinitionId > 0 ? DefinitionId : -1L);

        public int AsInteger() => StorageType == StorageType.Integer && HasValue ? int.Parse(RawValue, CultureInfo.InvariantCulture) : 0;
        public double AsDouble() => StorageType == StorageType.Double && HasValue ? double.Parse(RawValue, CultureInfo.InvariantCulture) : 0;
        public string AsString() => StorageType == StorageType.String ? RawValue ?? "" : null;
        public ElementId AsElementId() => StorageType == StorageType.ElementId && HasValue ? new ElementId(long.Parse(RawValue, CultureInfo.InvariantCulture)) : ElementId.InvalidElementId;
        /// <summary>
        /// A double comes out as its bare stored number with no unit formatting, and any other
        /// storage type comes out as its raw text, so an ElementId gives its number. Revit formats
        /// the value for display instead.
        /// </summary>
        public string AsValueString() => StorageType == StorageType.Double ? AsDouble().ToString(CultureInfo.InvariantCulture) : RawValue ?? "";

        public bool Set(int value) => Store(StorageType.Integer, value.ToString(CultureInfo.InvariantCulture));
        public bool Set(double value) => Store(StorageType.Double, value.ToString("R", CultureInfo.InvariantCulture));
        public bool Set(string value) => Store(StorageType.String, value ?? "");

        /// <summary>A value of the wrong storage type is refused and changes nothing, as in Revit.</summary>
        private bool Store(StorageType type, string value)
        {
            if (type != StorageType) return false;
            owner.doc?.EnsureModifiable();
            RawValue = value;
            return true;
        }
    }
}
