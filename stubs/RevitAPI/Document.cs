// Revit API stand-in (not Autodesk's code): documents, transactions and element collectors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        private SortedDictionary<long, Element> elements = new SortedDictionary<long, Element>();
        internal Dictionary<string, string> Data = new Dictionary<string, string>();
        internal Transaction OpenTransaction;

        internal Document(ApplicationServices.Application application)
        {
            Application = application;
            Settings = new Settings(this);
            ParameterBindings = new BindingMap(this);
            Create = new Creation.Document(this);
            FamilyCreate = new Creation.FamilyItemFactory(this);
        }

        public ApplicationServices.Application Application { get; }
        public Settings Settings { get; }
        public BindingMap ParameterBindings { get; }
        public Creation.Document Create { get; }
        public Creation.FamilyItemFactory FamilyCreate { get; }
        public bool IsFamilyDocument => Data.ContainsKey("familyCategory");
        public FamilyManager FamilyManager => IsFamilyDocument ? new FamilyManager(this) : null;
        public ProjectInfo ProjectInformation => All.OfType<ProjectInfo>().FirstOrDefault();

        public View ActiveView
        {
            get => Data.TryGetValue("activeView", out string v) ? GetElement(new ElementId(long.Parse(v, CultureInfo.InvariantCulture))) as View : null;
            internal set => Data["activeView"] = value.Id.ToString();
        }

        internal IEnumerable<Element> All => elements.Values;
        internal void Clear() { elements.Clear(); Data.Clear(); }

        public Element GetElement(ElementId id) => id != null && elements.TryGetValue(id.Value, out Element e) ? e : null;

        /// <summary>For the host: rolls back a transaction a command left open.</summary>
        internal void RollBackOpenTransaction() => OpenTransaction?.RollBack();

        internal void EnsureModifiable()
        {
            if (OpenTransaction == null)
                throw new Exceptions.ModificationOutsideTransactionException("Attempt to modify the model outside of transaction.");
        }

        internal long NextId()
        {
            long next = Data.TryGetValue("nextId", out string n) ? long.Parse(n, CultureInfo.InvariantCulture) : 1;
            if (elements.Count > 0) next = Math.Max(next, elements.Keys.Max() + 1);
            Data["nextId"] = (next + 1).ToString(CultureInfo.InvariantCulture);
            return next;
        }

        /// <summary>Adds a new element in an open transaction; bound shared parameters are added to it.</summary>
        internal T AddElement<T>(T element, string name, BuiltInCategory category) where T : Element
        {
            EnsureModifiable();
            element.doc = this;
            element.id = NextId();
            element.Put("name", name);
            element.BuiltInCategoryValue = category;
            elements[element.id] = element;
            ParameterBindings.ApplyTo(element);
            return element;
        }

        internal void Attach(Element element)
        {
            element.doc = this;
            elements[element.id] = element;
        }

        /// <summary>Deletes the element and everything that depends on it: a family's types, a type's instances, a view's own elements.</summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            EnsureModifiable();
            var deleted = new List<ElementId>();
            if (!elements.TryGetValue(elementId.Value, out Element e))
                throw new Exceptions.ArgumentException("The element does not exist in the document.");
            var queue = new Queue<Element>();
            queue.Enqueue(e);
            while (queue.Count > 0)
            {
                Element current = queue.Dequeue();
                if (!elements.Remove(current.id)) continue;
                deleted.Add(current.Id);
                string idText = current.Id.ToString();
                foreach (Element dependent in elements.Values.Where(x => x.Get("family") == idText || x.Get("type") == idText
                    || x.Get("ownerView") == idText || x.Get("schedule") == idText || x.Get("host") == idText).ToList())
                {
                    queue.Enqueue(dependent);
                }
            }
            return deleted;
        }

        public void Regenerate() { }

        public void SaveAs(string filepath, SaveAsOptions options)
        {
            if (File.Exists(filepath) && !options.OverwriteExistingFile)
                throw new Exceptions.FileArgumentAlreadyExistsException("The file already exists: " + filepath);
            File.WriteAllText(filepath, ModelFile.Write(this));
        }

        public bool Close(bool saveModified) => true;

        /// <summary>Loads a family file (.rfa in the stand-in's text format) and makes a Family with its types.</summary>
        public bool LoadFamily(string filename, IFamilyLoadOptions familyLoadOptions, out Family family)
        {
            EnsureModifiable();
            family = null;
            if (!File.Exists(filename))
                throw new Exceptions.FileNotFoundException("The family file was not found: " + filename);
            Document familyDoc = ModelFile.Read(Application, File.ReadAllText(filename));
            string familyName = Path.GetFileNameWithoutExtension(filename);
            Family loaded = All.OfType<Family>().FirstOrDefault(f => f.Name == familyName);
            if (loaded != null)
            {
                if (!familyLoadOptions.OnFamilyFound(false, out bool overwrite)) return false;
            }
            else
            {
                loaded = AddElement(new Family(), familyName, BuiltInCategory.INVALID);
            }
            family = loaded;
            var category = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), familyDoc.Data["familyCategory"]);
            loaded.Put("familyCategory", category.ToString());
            List<FamilyParameterData> parameters = FamilyParameterData.ReadAll(familyDoc.Data).ToList();
            foreach (FamilyParameterData p in parameters) loaded.Put(FamilyParameterData.Prefix + p.Name, p.Format());
            List<string> typeNames = familyDoc.Data.TryGetValue("types", out string t) && t.Length > 0 ? t.Split('|').ToList() : new List<string> { familyName };
            foreach (string typeName in typeNames.Where(n => !loaded.GetFamilySymbolIds().Any(s => GetElement(s).Name == n)))
            {
                FamilySymbol symbol = AddElement(new FamilySymbol(), typeName, category);
                symbol.PutId("family", loaded.Id);
                symbol.Put("familyName", familyName);
                foreach (FamilyParameterData p in parameters.Where(x => !x.IsInstance))
                    symbol.AddParameter(p.Name, p.Storage, p.Value);
            }
            return true;
        }
    }

    public class SaveAsOptions
    {
        public bool OverwriteExistingFile { get; set; }
        public int MaximumBackups { get; set; }
    }

    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed }

    /// <summary>RollBack restores the document exactly as it was at Start.</summary>
    public class Transaction : IDisposable
    {
        private readonly Document doc;
        private string snapshot;
        private TransactionStatus status = TransactionStatus.Uninitialized;

        public Transaction(Document document) : this(document, null) { }
        public Transaction(Document document, string name) { doc = document; }

        public TransactionStatus Start(string name) => Start();

        public TransactionStatus Start()
        {
            if (doc.OpenTransaction != null)
                throw new Exceptions.InvalidOperationException("Another transaction is already open in this document.");
            snapshot = ModelFile.Write(doc);
            doc.OpenTransaction = this;
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            if (status != TransactionStatus.Started)
                throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            doc.OpenTransaction = null;
            return status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            if (status != TransactionStatus.Started)
                throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            ModelFile.Restore(doc, snapshot);
            doc.OpenTransaction = null;
            return status = TransactionStatus.RolledBack;
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
        }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> query;

        public FilteredElementCollector(Document document)
        {
            query = document.All.ToList();
        }

        /// <summary>Elements seen in a view: those it owns and, in a model view, the model's own elements.</summary>
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            var view = document.GetElement(viewId) as View;
            bool modelView = view is ViewPlan || view is ViewSection || view is View3D;
            query = document.All.Where(e => e.OwnerViewId == viewId
                || (modelView && e.OwnerViewId == ElementId.InvalidElementId && !(e is ElementType) && !(e is View) && e.Category != null)).ToList();
        }

        public FilteredElementCollector OfClass(Type type) { query = query.Where(type.IsInstanceOfType); return this; }
        public FilteredElementCollector OfCategory(BuiltInCategory category) { query = query.Where(e => e.BuiltInCategoryValue == category); return this; }
        public FilteredElementCollector WhereElementIsNotElementType() { query = query.Where(e => !(e is ElementType)); return this; }
        public FilteredElementCollector WhereElementIsElementType() { query = query.Where(e => e is ElementType); return this; }

        public Element FirstElement() => query.FirstOrDefault();
        public IList<Element> ToElements() => query.ToList();

        public IEnumerator<Element> GetEnumerator() => query.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class ApplicationException : System.Exception
    {
        public ApplicationException(string message) : base(message) { }
    }
    public class ArgumentException : ApplicationException { public ArgumentException(string message) : base(message) { } }
    public class InvalidOperationException : ApplicationException { public InvalidOperationException(string message) : base(message) { } }
    public class ModificationOutsideTransactionException : InvalidOperationException { public ModificationOutsideTransactionException(string message) : base(message) { } }
    public class FileNotFoundException : ApplicationException { public FileNotFoundException(string message) : base(message) { } }
    public class FileArgumentAlreadyExistsException : ApplicationException { public FileArgumentAlreadyExistsException(string message) : base(message) { } }
}
