// Revit API stand-in: namespaces the add-in imports that hold nothing it calls.
namespace Autodesk.Revit.DB.Analysis { internal static class NamespaceAnchor { } }
namespace Autodesk.Revit.DB.Electrical { internal static class NamespaceAnchor { } }
namespace Autodesk.Revit.DB.ExtensibleStorage { internal static class NamespaceAnchor { } }
namespace Autodesk.Revit.DB.Mechanical { internal static class NamespaceAnchor { } }
namespace Autodesk.Revit.DB.Plumbing { internal static class NamespaceAnchor { } }
