// Revit API stand-in (not Autodesk's code): points, lines, transforms and plain box solids.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public XYZ Normalize() { double l = GetLength(); return l == 0 ? this : this / l; }
        public double DistanceTo(XYZ source) => (this - source).GetLength();
        public bool IsAlmostEqualTo(XYZ source) => IsAlmostEqualTo(source, 1e-9);
        public bool IsAlmostEqualTo(XYZ source, double tolerance) => DistanceTo(source) <= tolerance;

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator -(XYZ a) => new XYZ(-a.X, -a.Y, -a.Z);
        public static XYZ operator *(XYZ a, double d) => new XYZ(a.X * d, a.Y * d, a.Z * d);
        public static XYZ operator *(double d, XYZ a) => a * d;
        public static XYZ operator /(XYZ a, double d) => new XYZ(a.X / d, a.Y / d, a.Z / d);

        public override string ToString() => "(" + X.ToString(CultureInfo.InvariantCulture) + ", " + Y.ToString(CultureInfo.InvariantCulture) + ", " + Z.ToString(CultureInfo.InvariantCulture) + ")";

        internal string Format() => string.Join(" ", new[] { X, Y, Z }.Select(v => v.ToString("R", CultureInfo.InvariantCulture)));

        internal static XYZ Parse(string text)
        {
            double[] v = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new XYZ(v[0], v[1], v[2]);
        }
    }

    public abstract class GeometryObject { }

    public abstract class Curve : GeometryObject
    {
        public abstract XYZ GetEndPoint(int index);
        public abstract double Length { get; }
        public abstract Curve CreateTransformed(Transform transform);
    }

    public class Line : Curve
    {
        private readonly XYZ start;
        private readonly XYZ end;
        private Line(XYZ start, XYZ end) { this.start = start; this.end = end; }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            if (endpoint1.IsAlmostEqualTo(endpoint2)) throw new Exceptions.ArgumentException("The points are too close to make a line.");
            return new Line(endpoint1, endpoint2);
        }

        public override XYZ GetEndPoint(int index) => index == 0 ? start : end;
        public override double Length => start.DistanceTo(end);
        public XYZ Direction => (end - start).Normalize();
        public XYZ Origin => start;
        public override Curve CreateTransformed(Transform transform) => new Line(transform.OfPoint(start), transform.OfPoint(end));

        internal string Format() => start.Format() + ";" + end.Format();
        internal static Line Parse(string text)
        {
            string[] p = text.Split(';');
            return new Line(XYZ.Parse(p[0]), XYZ.Parse(p[1]));
        }
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        private List<Curve> curves = new List<Curve>();
        public void Append(Curve curve) => curves.Add(curve);
        public void Transform(Transform transform) => curves = curves.Select(c => c.CreateTransformed(transform)).ToList();
        public bool IsCounterclockwise(XYZ normal) => throw Unsupported.Geometry("CurveLoop.IsCounterclockwise");
        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Transform
    {
        public static Transform Identity => new Transform { Origin = XYZ.Zero, BasisX = XYZ.BasisX, BasisY = XYZ.BasisY, BasisZ = XYZ.BasisZ };

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }

        /// <summary>Scales the basis vectors only; the origin stays.</summary>
        public void ScaleBasis(double scale)
        {
            BasisX = BasisX * scale; BasisY = BasisY * scale; BasisZ = BasisZ * scale;
        }

        public XYZ OfPoint(XYZ point) => Origin + BasisX * point.X + BasisY * point.Y + BasisZ * point.Z;
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
        public Transform Transform { get; set; } = Transform.Identity;
    }

    public class Options
    {
        public bool ComputeReferences { get; set; }
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> objects;
        internal GeometryElement(List<GeometryObject> objects) { this.objects = objects; }
        public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class GeometryInstance : GeometryObject
    {
        private readonly GeometryElement geometry;
        internal GeometryInstance(GeometryElement geometry) { this.geometry = geometry; }
        public GeometryElement GetInstanceGeometry() => geometry;
    }

    public abstract class Face : GeometryObject
    {
        public abstract double Area { get; }
        public IList<CurveLoop> GetEdgesAsCurveLoops() => throw Unsupported.Geometry("Face.GetEdgesAsCurveLoops");
        public IntersectionResult Project(XYZ point) => throw Unsupported.Geometry("Face.Project");
        public Mesh Triangulate() => throw Unsupported.Geometry("Face.Triangulate");
        public EdgeArrayArray EdgeLoops => throw Unsupported.Geometry("Face.EdgeLoops");
        public Reference Reference => throw Unsupported.Geometry("Face.Reference");
    }

    /// <summary>One side of a box solid.</summary>
    public class PlanarFace : Face
    {
        private readonly double area;
        internal PlanarFace(XYZ normal, double area) { FaceNormal = normal; this.area = area; }
        public XYZ FaceNormal { get; }
        public override double Area => area;
    }

    public class FaceArray : IEnumerable<Face>
    {
        private readonly List<Face> faces;
        internal FaceArray(List<Face> faces) { this.faces = faces; }
        public IEnumerator<Face> GetEnumerator() => faces.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>An axis-aligned box solid: volume, centroid, faces and bounding box computed from the box.</summary>
    public class Solid : GeometryObject
    {
        private readonly XYZ min;
        private readonly XYZ max;
        private Solid(XYZ min, XYZ max) { this.min = min; this.max = max; }

        internal static Solid FromBox(double[] b) => new Solid(new XYZ(b[0], b[1], b[2]), new XYZ(b[3], b[4], b[5]));

        private double DX => max.X - min.X;
        private double DY => max.Y - min.Y;
        private double DZ => max.Z - min.Z;

        public double Volume => DX * DY * DZ;
        public double SurfaceArea => 2 * (DX * DY + DY * DZ + DX * DZ);
        public XYZ ComputeCentroid() => (min + max) / 2;
        public BoundingBoxXYZ GetBoundingBox() => new BoundingBoxXYZ { Min = min, Max = max };
        public EdgeArray Edges => throw Unsupported.Geometry("Solid.Edges");

        public FaceArray Faces
        {
            get
            {
                return new FaceArray(new List<Face>
                {
                    new PlanarFace(XYZ.BasisX, DY * DZ),
                    new PlanarFace(-XYZ.BasisX, DY * DZ),
                    new PlanarFace(XYZ.BasisY, DX * DZ),
                    new PlanarFace(-XYZ.BasisY, DX * DZ),
                    new PlanarFace(XYZ.BasisZ, DX * DY),
                    new PlanarFace(-XYZ.BasisZ, DX * DY),
                });
            }
        }
    }

    public abstract class Location { }

    public class LocationPoint : Location
    {
        private readonly Element owner;
        internal LocationPoint(Element owner) { this.owner = owner; }
        public XYZ Point => owner.GetXYZ("point");
    }

    public class LocationCurve : Location
    {
        private readonly Element owner;
        internal LocationCurve(Element owner) { this.owner = owner; }
        public Curve Curve => Line.Parse(owner.Get("curve"));
        public void set_JoinType(int end, JoinType type) => throw Unsupported.Geometry("LocationCurve.JoinType");
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue) { }
    }

    public enum GraphicsStyleType { Projection }

    /// <summary>A type id; the stand-in's spec ids also say how a parameter of that spec stores its value.</summary>
    public class ForgeTypeId
    {
        internal ForgeTypeId(string typeId, StorageType storage = StorageType.Double) { TypeId = typeId; Storage = storage; }
        public string TypeId { get; }
        internal StorageType Storage { get; }
        public override bool Equals(object obj) => obj is ForgeTypeId f && f.TypeId == TypeId;
        public override int GetHashCode() => TypeId.GetHashCode();
    }

    public static class GroupTypeId
    {
        public static ForgeTypeId Graphics => new ForgeTypeId("autodesk.parameter.group:graphics");
    }

    public static class SpecTypeId
    {
        public static class Boolean
        {
            public static ForgeTypeId YesNo => new ForgeTypeId("autodesk.spec:spec.bool", StorageType.Integer);
        }

        /// <summary>Empty: the add-in imports it with using static.</summary>
        public static class Reference
        {
        }
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Inches => new ForgeTypeId("autodesk.unit.unit:inches");
    }

    public static class UnitUtils
    {
        private static double FeetPer(ForgeTypeId unit)
        {
            switch (unit.TypeId)
            {
                case "autodesk.unit.unit:inches": return 1.0 / 12;
                default: throw new Exceptions.ArgumentException("Unknown unit " + unit.TypeId);
            }
        }

        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value * FeetPer(unitTypeId);
    }
}
