// Revit API stand-in: namespaces the add-in imports.
namespace Autodesk.Revit.UI { internal static class NamespaceAnchor { } }
namespace Autodesk.Revit.UI.Events { internal static class NamespaceAnchor { } }
namespace Autodesk.Revit.UI.Selection { internal static class NamespaceAnchor { } }
