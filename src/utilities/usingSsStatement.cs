namespace utilities
{
    using Autodesk.Revit.DB;

    using Microsoft.Office.Interop.Excel;

    using System.Drawing.Printing;
    using System.Reflection.Emit;

    using Autodesk.Revit.DB.Mechanical;
    using Autodesk.Revit.DB.Architecture;
    using Autodesk.Revit.DB.Analysis;
    using Autodesk.Revit.DB.Structure;
    using Autodesk.Revit.Creation;
    using Autodesk.Revit.DB.IFC;

    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Selection;
    using Autodesk.Revit.UI.Events;

    using Autodesk.Revit.ApplicationServices;

    using System.Security.Cryptography;


    using Autodesk.Revit.Attributes;

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Markup;
}
