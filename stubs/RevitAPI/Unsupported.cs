// Revit API stand-in (not Autodesk's code): members reached only by the ribbon start-up and the
// two commands that open a WPF dialog first (Dynamo Scripts At Once, General Criteria). They are
// declared so the add-in compiles; those that need real CAD geometry throw NotSupportedException.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;

namespace Autodesk.Revit.DB
{
    internal static class Unsupported
    {
        /// <summary>
        /// Builds the NotSupportedException that each geometry member below throws in place of the
        /// result that Revit computes.
        /// </summary>
        internal static NotSupportedException Geometry(string member) =>
            new NotSupportedException("The Revit API stand-in lacks " + member + ": it needs real CAD geometry.");
    }

    public class Material : Element
    {
        /// <summary>
        /// Kept only on this object and not in the element's Data, so a rollback or a save loses
        /// it, unlike Revit, where a material's color is stored in the document.
        /// </summary>
        public Color Color { get; set; }

        public ElementId AppearanceAssetId
        {
            get => GetId("appearanceAsset");
            set { doc.EnsureModifiable(); PutId("appearanceAsset", value); }
        }

        /// <summary>
        /// The name is not checked for uniqueness, unlike Revit, which throws ArgumentException
        /// when the name is already in use.
        /// </summary>
        public static ElementId Create(Document document, string name) => document.AddElement(new Material(), name, BuiltInCategory.OST_Materials).Id;
    }

    /// <summary>Named by a using alias in the add-in.</summary>
    public class Group : Element { }

    public class SpatialElementBoundaryOptions
    {
        public SpatialElementBoundaryLocation SpatialElementBoundaryLocation { get; set; }
    }

    public enum SpatialElementBoundaryLocation { Finish }

    public enum SubfaceType { Side }

    public class SpatialElementBoundarySubface
    {
        internal SpatialElementBoundarySubface() { }
        public SubfaceType SubfaceType => throw Unsupported.Geometry("SpatialElementBoundarySubface");
        public Face GetBoundingElementFace() => throw Unsupported.Geometry("SpatialElementBoundarySubface.GetBoundingElementFace");
        public LinkElementId SpatialBoundaryElement => throw Unsupported.Geometry("SpatialElementBoundarySubface.SpatialBoundaryElement");
    }

    public class LinkElementId
    {
        internal LinkElementId() { }
        public ElementId HostElementId => throw Unsupported.Geometry("LinkElementId.HostElementId");
    }

    public class SpatialElementGeometryResults
    {
        internal SpatialElementGeometryResults() { }
        public Solid GetGeometry() => throw Unsupported.Geometry("SpatialElementGeometryResults.GetGeometry");
        public IList<SpatialElementBoundarySubface> GetBoundaryFaceInfo(Face face) => throw Unsupported.Geometry("SpatialElementGeometryResults.GetBoundaryFaceInfo");
    }

    public class SpatialElementGeometryCalculator
    {
        /// <summary>
        /// Both arguments are discarded. The calculation below throws in every case.
        /// </summary>
        public SpatialElementGeometryCalculator(Document document, SpatialElementBoundaryOptions options) { }
        public SpatialElementGeometryResults CalculateSpatialElementGeometry(SpatialElement spatialElement) => throw Unsupported.Geometry("SpatialElementGeometryCalculator");
    }

    public enum BooleanOperationsType { Union, Difference, Intersect }

    public static class BooleanOperationsUtils
    {
        public static Solid ExecuteBooleanOperation(Solid solid0, Solid solid1, BooleanOperationsType booleanType) => throw Unsupported.Geometry("BooleanOperationsUtils.ExecuteBooleanOperation");
    }

    public static class GeometryCreationUtilities
    {
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist) => throw Unsupported.Geometry("GeometryCreationUtilities.CreateExtrusionGeometry");
    }

    public class Plane : GeometryObject
    {
        private Plane() { }
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => throw Unsupported.Geometry("Plane.CreateByNormalAndOrigin");
    }

    public static class ElementTransformUtils
    {
        public static void MirrorElement(Document document, ElementId elementToMirror, Plane plane) => throw Unsupported.Geometry("ElementTransformUtils.MirrorElement");
    }

    public enum JoinType { Abut, Miter }

    public class IntersectionResult
    {
        internal IntersectionResult() { }
        public XYZ XYZPoint => throw Unsupported.Geometry("IntersectionResult.XYZPoint");
    }

    public class Edge : GeometryObject
    {
        internal Edge() { }
        public IList<XYZ> Tessellate() => throw Unsupported.Geometry("Edge.Tessellate");
        public Curve AsCurve() => throw Unsupported.Geometry("Edge.AsCurve");
        public double ApproximateLength => throw Unsupported.Geometry("Edge.ApproximateLength");
    }

    public class EdgeArray : List<Edge> { }

    public class EdgeArrayArray : List<EdgeArray> { }

    public class Opening : Element
    {
        public bool IsRectBoundary => throw Unsupported.Geometry("Opening.IsRectBoundary");
        public IList<XYZ> BoundaryRect => throw Unsupported.Geometry("Opening.BoundaryRect");
        public CurveArray BoundaryCurves => throw Unsupported.Geometry("Opening.BoundaryCurves");
    }

    public class AppearanceAssetElement : Element
    {
        public AppearanceAssetElement Duplicate(string name) => throw Unsupported.Geometry("AppearanceAssetElement.Duplicate");
    }

    public class AppearanceAssetEditScope : IDisposable
    {
        public AppearanceAssetEditScope(Document document) { }
        public Visual.Asset Start(ElementId assetElementId) => throw Unsupported.Geometry("AppearanceAssetEditScope.Start");
        public void Commit(bool updateRenderingAppearance) => throw Unsupported.Geometry("AppearanceAssetEditScope.Commit");
        /// <summary>
        /// Does nothing, unlike Revit, where disposing an edit scope that is still open cancels the
        /// edit.
        /// </summary>
        public void Dispose() { }
    }

    public class CompoundStructure
    {
        internal CompoundStructure() { }
        public int GetFirstCoreLayerIndex() => throw Unsupported.Geometry("CompoundStructure");
        public void SetLayerWidth(int layerIdx, double width) => throw Unsupported.Geometry("CompoundStructure");
    }

    public class DirectShape : Element
    {
        public static DirectShape CreateElement(Document document, ElementId categoryId) => throw Unsupported.Geometry("DirectShape.CreateElement");
        public void SetShape(IList<GeometryObject> shape) => throw Unsupported.Geometry("DirectShape.SetShape");
    }
}

namespace Autodesk.Revit.DB.Visual
{
    public class Asset
    {
        internal Asset() { }
        public AssetProperty FindByName(string name) => throw Unsupported.Geometry("Asset.FindByName");
    }

    public class AssetProperty
    {
        internal AssetProperty() { }
    }

    public class AssetPropertyDoubleArray4d : AssetProperty
    {
        internal AssetPropertyDoubleArray4d() { }
        public void SetValueAsColor(Color color) => throw Unsupported.Geometry("AssetPropertyDoubleArray4d.SetValueAsColor");
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural }
}

namespace Autodesk.Revit.DB.IFC
{
    public static class ExporterIFCUtils
    {
        public static CurveLoop GetInstanceCutoutFromWall(Document document, Wall wallElement, FamilyInstance instance, out XYZ cutDir) => throw Unsupported.Geometry("ExporterIFCUtils.GetInstanceCutoutFromWall");
    }
}

namespace Autodesk.Revit.DB
{
    public class CurveArray : List<Curve> { }

    public class Mesh : GeometryObject
    {
        internal Mesh() { }
        public int NumTriangles => throw Unsupported.Geometry("Mesh.NumTriangles");
        public MeshTriangle get_Triangle(int idx) => throw Unsupported.Geometry("Mesh.Triangle");
    }

    public class MeshTriangle
    {
        internal MeshTriangle() { }
        public XYZ get_Vertex(int idx) => throw Unsupported.Geometry("MeshTriangle.Vertex");
    }

    public class TessellatedFace
    {
        /// <summary>
        /// The vertices and material id are discarded, unlike Revit, which keeps them for the shape
        /// builder.
        /// </summary>
        public TessellatedFace(IList<XYZ> loopVertices, ElementId materialId) { }
    }

    public enum TessellatedShapeBuilderTarget { AnyGeometry }

    public enum TessellatedShapeBuilderFallback { Mesh }

    public class TessellatedShapeBuilderResult
    {
        internal TessellatedShapeBuilderResult() { }
        public IList<GeometryObject> GetGeometricalObjects() => throw Unsupported.Geometry("TessellatedShapeBuilderResult.GetGeometricalObjects");
    }

    public class TessellatedShapeBuilder
    {
        public TessellatedShapeBuilderTarget Target { get; set; }
        public TessellatedShapeBuilderFallback Fallback { get; set; }
        public void OpenConnectedFaceSet(bool isSolid) => throw Unsupported.Geometry("TessellatedShapeBuilder.OpenConnectedFaceSet");
        public void AddFace(TessellatedFace face) => throw Unsupported.Geometry("TessellatedShapeBuilder.AddFace");
        public void CloseConnectedFaceSet() => throw Unsupported.Geometry("TessellatedShapeBuilder.CloseConnectedFaceSet");
        public void Build() => throw Unsupported.Geometry("TessellatedShapeBuilder.Build");
        public TessellatedShapeBuilderResult GetBuildResult() => throw Unsupported.Geometry("TessellatedShapeBuilder.GetBuildResult");
    }
}
