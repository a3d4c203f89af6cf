using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace utilities
{
    /// <summary>
    /// The utilities the Dynamo scripts command uses: everything quariTorUtilitiesG holds, what
    /// quariTorUtilitiesS holds (through one instance of it, so its state is kept between calls),
    /// and the geometry helpers for openings, casework, finishes and baseboards.
    /// </summary>
    class quariTorUtilities : quariTorUtilitiesG
    {
        private readonly quariTorUtilitiesS sheetUtilities = new quariTorUtilitiesS();

        public double getScheduleWidthOnSheet(ViewSchedule schEle) => sheetUtilities.getScheduleWidthOnSheet(schEle);
        public Tuple<List<string>, double> getRoomNamesFromData(ViewSchedule viewSchedule, Document doc) => sheetUtilities.getRoomNamesFromData(viewSchedule, doc);
        public void CreateFamilyAndInsertItIntoDoc(Document doc, List<string> scheduleData, double height, XYZ location) => sheetUtilities.CreateFamilyAndInsertItIntoDoc(doc, scheduleData, height, location);
        public void createShareParameters(Document doc) => sheetUtilities.createShareParameters(doc);
        public void populateDataForCheckBoxFam(Document doc) => sheetUtilities.populateDataForCheckBoxFam(doc);
        public void populateDataForGeneral(Document doc, FamilyInstance titleBlock) => sheetUtilities.populateDataForGeneral(doc, titleBlock);
        public void populateDataForKitchen(Document doc, FamilyInstance titleBlock) => sheetUtilities.populateDataForKitchen(doc, titleBlock);
        public void populateDataForBathroom(Document doc, FamilyInstance titleBlock, bool existBath3) => sheetUtilities.populateDataForBathroom(doc, titleBlock, existBath3);
        public XYZ getCentroidFromElement(Element element) => sheetUtilities.getCentroidFromElement(element);
        public XYZ getCentroidForMirror(Element mirror) => sheetUtilities.getCentroidForMirror(mirror);

        /// <summary>
        /// The outline of an opening in a wall. A rectangular one gives the rectangle through its two
        /// opposite corners (BoundaryRect, lower and upper, in the wall's plane); any other gives its
        /// sketch curves in their order.
        /// </summary>
        public CurveLoop getCurveLoopFromOpennings(Opening openning)
        {
            if (openning.IsRectBoundary)
            {
                XYZ low = openning.BoundaryRect[0];
                XYZ high = openning.BoundaryRect[1];
                return closedLoop(low, new XYZ(high.X, high.Y, low.Z), high, new XYZ(low.X, low.Y, high.Z));
            }
            CurveLoop curveLoop = new CurveLoop();
            foreach (Curve curve in openning.BoundaryCurves)
            {
                curveLoop.Append(curve);
            }
            return curveLoop;
        }

        /// <summary>
        /// The union of every solid of the element above 0.01 cubic ft, both its own and those of its
        /// family instance geometry. Null when it has none.
        /// </summary>
        public Solid getAcumSolidFromElement(Element element)
        {
            Solid acumSolid = null;
            GeometryElement gElems = element.get_Geometry(new Options());
            if (gElems == null)
            {
                return null;
            }
            foreach (GeometryObject item in gElems)
            {
                IEnumerable<GeometryObject> objects = item is GeometryInstance inst ? inst.GetInstanceGeometry() : new[] { item };
                foreach (Solid solidIn in objects.OfType<Solid>().Where(x => x.Volume > 0.01))
                {
                    acumSolid = acumSolid == null ? solidIn : BooleanOperationsUtils.ExecuteBooleanOperation(acumSolid, solidIn, BooleanOperationsType.Union);
                }
            }
            return acumSolid;
        }

        /// <summary>
        /// Draws the face as a Generic Model DirectShape: its triangles, each carrying the material.
        /// Needs an open transaction; Revit's exceptions are left to the caller.
        /// </summary>
        public void tessellateFace(Face face, Document doc, Material material)
        {
            TessellatedShapeBuilder builder = new TessellatedShapeBuilder();
            builder.OpenConnectedFaceSet(false);
            Mesh mesh = face.Triangulate();
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                MeshTriangle triangle = mesh.get_Triangle(i);
                builder.AddFace(new TessellatedFace(new List<XYZ> { triangle.get_Vertex(0), triangle.get_Vertex(1), triangle.get_Vertex(2) }, material.Id));
            }
            builder.CloseConnectedFaceSet();
            // A single face is an open shell, so the builder may fall back to a mesh.
            builder.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            builder.Fallback = TessellatedShapeBuilderFallback.Mesh;
            builder.Build();
            DirectShape ds = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
            ds.SetShape(builder.GetBuildResult().GetGeometricalObjects());
        }

        /// <summary>
        /// The baseboard of a wall face in the room: the face pushed offset into the room (its normal
        /// points there), trimmed to the room solid, then kept from its lowest point up to height.
        /// Null when nothing is left or Revit's geometry operations fail.
        /// </summary>
        public Solid createSkirtingBoardSolidFromWall(PlanarFace wallFace, Solid roomSolid, double height, double offset)
        {
            try
            {
                Solid slab = GeometryCreationUtilities.CreateExtrusionGeometry(wallFace.GetEdgesAsCurveLoops(), wallFace.FaceNormal, offset);
                slab = BooleanOperationsUtils.ExecuteBooleanOperation(roomSolid, slab, BooleanOperationsType.Intersect);
                if (slab == null || slab.Volume <= 0)
                {
                    return null;
                }
                // The cutter box is 1 ft wider than the slab all round and starts 1 ft below it, so
                // only its top plane cuts: the band keeps the slab's own underside.
                BoundingBoxXYZ box = slab.GetBoundingBox();
                XYZ low = box.Transform.OfPoint(box.Min) - new XYZ(1, 1, 1);
                XYZ high = box.Transform.OfPoint(box.Max) + new XYZ(1, 1, 0);
                CurveLoop bottom = closedLoop(low, new XYZ(high.X, low.Y, low.Z), new XYZ(high.X, high.Y, low.Z), new XYZ(low.X, high.Y, low.Z));
                Solid cutter = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { bottom }, XYZ.BasisZ, height + 1);
                Solid band = BooleanOperationsUtils.ExecuteBooleanOperation(slab, cutter, BooleanOperationsType.Intersect);
                return band != null && band.Volume > 0 ? band : null;
            }
            catch (Autodesk.Revit.Exceptions.ApplicationException)
            {
                return null;
            }
        }

        /// <summary>
        /// The closed loop of straight lines through the points in order.
        /// </summary>
        private static CurveLoop closedLoop(params XYZ[] points)
        {
            CurveLoop curveLoop = new CurveLoop();
            for (int i = 0; i < points.Length; i++)
            {
                curveLoop.Append(Line.CreateBound(points[i], points[(i + 1) % points.Length]));
            }
            return curveLoop;
        }
    }
}
