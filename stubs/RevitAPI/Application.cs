// Revit API stand-in (not Autodesk's code): the application, shared parameter files in Revit's
// tab-separated text form, and instance bindings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public Application() { Create = new Creation.Application(); }

        public Creation.Application Create { get; }
        public string SharedParametersFilename { get; set; } = "";

        /// <summary>Reads the shared parameter file; null when no file is set or it does not exist.</summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            if (string.IsNullOrEmpty(SharedParametersFilename) || !File.Exists(SharedParametersFilename)) return null;
            return DefinitionFile.Parse(File.ReadAllLines(SharedParametersFilename));
        }

        public Document OpenDocumentFile(string fileName)
        {
            if (!File.Exists(fileName)) throw new Exceptions.FileNotFoundException("The model file was not found: " + fileName);
            return ModelFile.Read(this, File.ReadAllText(fileName));
        }

        /// <summary>
        /// A new family document from a family template. The templates are the host's own content,
        /// so the stand-in builds what an annotation (or model) template holds: a view to draw in,
        /// a sample text note, a filled region type and the invisible line style.
        /// </summary>
        public Document NewFamilyDocument(string templateFileName)
        {
            var doc = new Document(this);
            doc.Data["familyCategory"] = (templateFileName.Contains("Annotation") ? BuiltInCategory.OST_GenericAnnotation : BuiltInCategory.OST_GenericModel).ToString();
            using (var t = new Transaction(doc, "template"))
            {
                t.Start();
                ViewSheet view = doc.AddElement(new ViewSheet(), "Ref. Level", BuiltInCategory.OST_Sheets);
                doc.ActiveView = view;
                doc.AddElement(new TextNote(), "Note", BuiltInCategory.OST_TextNotes).PutId("ownerView", view.Id);
                doc.AddElement(new FilledRegionType(), "Solid Fill", BuiltInCategory.INVALID);
                doc.AddElement(new GraphicsStyle(), "<Invisible lines>", BuiltInCategory.OST_Lines);
                t.Commit();
            }
            return doc;
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        internal Application() { }
        public CategorySet NewCategorySet() => new CategorySet();
        public InstanceBinding NewInstanceBinding(CategorySet categorySet) => new InstanceBinding(categorySet);
    }
}

namespace Autodesk.Revit.DB
{
    public class DefinitionFile
    {
        public DefinitionGroups Groups { get; } = new DefinitionGroups();

        /// <summary>Revit's shared parameter file: *GROUP ID NAME and *PARAM GUID NAME DATATYPE DATACATEGORY GROUP ... rows.</summary>
        internal static DefinitionFile Parse(string[] lines)
        {
            var file = new DefinitionFile();
            var groupsById = new Dictionary<string, DefinitionGroup>();
            foreach (string line in lines)
            {
                string[] f = line.Split('\t');
                if (f[0] == "GROUP" && f.Length >= 3)
                {
                    var group = new DefinitionGroup(f[2]);
                    groupsById[f[1]] = group;
                    file.Groups.items.Add(group);
                }
                else if (f[0] == "PARAM" && f.Length >= 6 && groupsById.TryGetValue(f[5], out DefinitionGroup owner))
                {
                    owner.Definitions.items.Add(new ExternalDefinition(f[2], new Guid(f[1]), f[3]));
                }
            }
            return file;
        }
    }

    public class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        internal readonly List<DefinitionGroup> items = new List<DefinitionGroup>();
        public DefinitionGroup get_Item(string name) => items.FirstOrDefault(g => g.Name == name);
        public IEnumerator<DefinitionGroup> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DefinitionGroup
    {
        internal DefinitionGroup(string name) { Name = name; }
        public string Name { get; }
        public Definitions Definitions { get; } = new Definitions();
    }

    public class Definitions : IEnumerable<Definition>
    {
        internal readonly List<Definition> items = new List<Definition>();
        public IEnumerator<Definition> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ExternalDefinition : Definition
    {
        private readonly string name;
        internal ExternalDefinition(string name, Guid guid, string dataType)
        {
            this.name = name; GUID = guid; DataTypeName = dataType;
        }
        public override string Name => name;
        public Guid GUID { get; }
        internal string DataTypeName { get; }

        /// <summary>How a parameter of this data type stores its value.</summary>
        internal StorageType Storage
        {
            get
            {
                switch (DataTypeName)
                {
                    case "TEXT": case "URL": case "MULTILINETEXT": return StorageType.String;
                    case "INTEGER": case "YESNO": return StorageType.Integer;
                    case "MATERIAL": case "FAMILYTYPE": return StorageType.ElementId;
                    default: return StorageType.Double;
                }
            }
        }
    }

    public abstract class Binding { }

    public abstract class ElementBinding : Binding
    {
        internal ElementBinding(CategorySet categories) { Categories = categories; }
        public CategorySet Categories { get; set; }
    }

    public class InstanceBinding : ElementBinding
    {
        public InstanceBinding(CategorySet categorySet) : base(categorySet) { }
    }

    /// <summary>
    /// The document's parameter bindings. Each bound shared parameter is a SharedParameterElement
    /// whose data names its categories, so bindings are saved and rolled back with the model.
    /// </summary>
    public class BindingMap
    {
        private readonly Document doc;
        internal BindingMap(Document doc) { this.doc = doc; }

        private SharedParameterElement Find(Definition key) =>
            doc.All.OfType<SharedParameterElement>().FirstOrDefault(p => p.Get("categories") != null && p.Name == key.Name);

        /// <summary>Binds the definition; false, and nothing changes, when it is already bound.</summary>
        public bool Insert(Definition key, Binding item)
        {
            var definition = key as ExternalDefinition;
            var binding = item as ElementBinding;
            if (definition == null || binding == null) throw new Exceptions.ArgumentException("Only external definitions and element bindings are supported.");
            if (Find(key) != null) return false;
            SharedParameterElement element = doc.AddElement(new SharedParameterElement(), definition.Name, BuiltInCategory.INVALID);
            element.Put("guid", definition.GUID.ToString());
            element.Put("storage", definition.Storage.ToString());
            element.Put("categories", string.Join(",", binding.Categories.Select(c => c.BuiltInCategory.ToString())));
            foreach (Element e in doc.All.ToList()) ApplyTo(e);
            return true;
        }

        /// <summary>Adds every bound parameter the element's category takes and it lacks yet.</summary>
        internal void ApplyTo(Element element)
        {
            if (element is ElementType || element.BuiltInCategoryValue == BuiltInCategory.INVALID) return;
            foreach (SharedParameterElement p in doc.All.OfType<SharedParameterElement>().Where(x => x.Get("categories") != null).ToList())
            {
                if (!p.Get("categories").Split(',').Contains(element.BuiltInCategoryValue.ToString())) continue;
                if (element.parameterList.Any(x => x.DefinitionId == p.id)) continue;
                var storage = (StorageType)Enum.Parse(typeof(StorageType), p.Get("storage"));
                element.AddParameter(p.Name, storage, storage == StorageType.String ? "" : null, BuiltInParameter.INVALID, p.id);
            }
        }
    }

    public class ParameterElement : Element { }

    public class SharedParameterElement : ParameterElement { }
}
