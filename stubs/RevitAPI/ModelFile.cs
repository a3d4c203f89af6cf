// Revit API stand-in (not Autodesk's code): the stand-in's own plain text format for project
// models and .rfa family files alike. One line a record, fields separated by tabs:
//   doc      <key> <value>                 document data (title, activeView, familyCategory, types, ...)
//   element  <id> <class>                  starts an element; class is a stand-in class name (Room, Wall, ...)
//   data     <key> <value>                 the element's data (name, category, ownerView, type, point, ...)
//   param    <name> <storage> <value> [<built-in parameter or shared parameter element id>]
//   box      <minX> <minY> <minZ> <maxX> <maxY> <maxZ>   one box solid of the element's geometry
// Lines starting with # are comments.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Autodesk.Revit.DB
{
    internal static class ModelFile
    {
        private static readonly string[] Namespaces = { "Autodesk.Revit.DB.", "Autodesk.Revit.DB.Architecture.", "Autodesk.Revit.DB.Structure." };

        internal static string Write(Document doc)
        {
            var sb = new StringBuilder("# Revit stand-in model\n");
            foreach (var kv in doc.Data) sb.Append("doc\t").Append(kv.Key).Append('\t').Append(Escape(kv.Value)).Append('\n');
            foreach (Element e in doc.All)
            {
                sb.Append("element\t").Append(e.id.ToString(CultureInfo.InvariantCulture)).Append('\t').Append(e.GetType().Name).Append('\n');
                foreach (var kv in e.Data) sb.Append("data\t").Append(kv.Key).Append('\t').Append(Escape(kv.Value)).Append('\n');
                foreach (Parameter p in e.parameterList)
                {
                    string source = p.BuiltIn != BuiltInParameter.INVALID ? p.BuiltIn.ToString() : p.DefinitionId > 0 ? p.DefinitionId.ToString(CultureInfo.InvariantCulture) : "";
                    sb.Append("param\t").Append(p.Definition.Name).Append('\t').Append(p.StorageType).Append('\t').Append(Escape(p.RawValue ?? "")).Append('\t').Append(source).Append('\n');
                }
                foreach (double[] b in e.Boxes) sb.Append("box\t").Append(string.Join(" ", b.Select(x => x.ToString("R", CultureInfo.InvariantCulture)))).Append('\n');
            }
            return sb.ToString();
        }

        internal static Document Read(ApplicationServices.Application app, string text)
        {
            var doc = new Document(app);
            Restore(doc, text);
            return doc;
        }

        /// <summary>Replaces the document's whole content with the content the text describes.</summary>
        internal static void Restore(Document doc, string text)
        {
            foreach (Element e in doc.All.ToList()) e.doc = null;
            doc.Clear();
            Element current = null;
            int lineNumber = 0;
            foreach (string raw in text.Replace("\r", "").Split('\n'))
            {
                lineNumber++;
                if (raw.Trim().Length == 0 || raw.StartsWith("#")) continue;
                string[] f = raw.Split('\t');
                try
                {
                    switch (f[0])
                    {
                        case "doc": doc.Data[f[1]] = Unescape(f[2]); break;
                        case "element":
                            current = Create(f[2]);
                            current.id = long.Parse(f[1], CultureInfo.InvariantCulture);
                            doc.Attach(current);
                            break;
                        case "data": current.Data[f[1]] = Unescape(f[2]); break;
                        case "param":
                            var storage = (StorageType)Enum.Parse(typeof(StorageType), f[2]);
                            string source = f.Length > 4 ? f[4] : "";
                            BuiltInParameter builtIn = BuiltInParameter.INVALID;
                            long definitionId = 0;
                            if (source.Length > 0 && !long.TryParse(source, NumberStyles.Integer, CultureInfo.InvariantCulture, out definitionId))
                                builtIn = (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), source);
                            current.AddParameter(f[1], storage, Unescape(f[3]), builtIn, definitionId);
                            break;
                        case "box":
                            current.Boxes.Add(f[1].Split(' ').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray());
                            break;
                        default: throw new FormatException("unknown record '" + f[0] + "'");
                    }
                }
                catch (Exception ex) when (!(ex is Exceptions.ApplicationException))
                {
                    throw new Exceptions.ArgumentException("Model file line " + lineNumber + " can't be read: " + ex.Message);
                }
            }
        }

        private static Element Create(string className)
        {
            Type type = Namespaces.Select(n => typeof(Element).Assembly.GetType(n + className)).FirstOrDefault(t => t != null);
            if (type == null || !typeof(Element).IsAssignableFrom(type)) throw new FormatException("unknown element class '" + className + "'");
            return (Element)Activator.CreateInstance(type, true);
        }

        private static string Escape(string value) => value.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");

        private static string Unescape(string value)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                {
                    char n = value[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n);
                }
                else sb.Append(value[i]);
            }
            return sb.ToString();
        }
    }
}
