// Part of a plain stand-in for Revit's API, used to compile and test the add-in without Revit; it is not Revit itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ() { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public double DistanceTo(XYZ p) => (this - p).GetLength();
        public double DotProduct(XYZ p) => X * p.X + Y * p.Y + Z * p.Z;
        public bool IsAlmostEqualTo(XYZ p) => DistanceTo(p) <= 1e-9;

        public XYZ Normalize()
        {
            double length = GetLength();
            return length == 0 ? new XYZ() : new XYZ(X / length, Y / length, Z / length);
        }

        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        internal XYZ Add(XYZ p) => new XYZ(X + p.X, Y + p.Y, Z + p.Z);
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = new XYZ();
        public XYZ Max { get; set; } = new XYZ();

        internal static BoundingBoxXYZ Around(IEnumerable<XYZ> points)
        {
            var list = points.ToList();
            if (list.Count == 0) return null;
            return new BoundingBoxXYZ
            {
                Min = new XYZ(list.Min(p => p.X), list.Min(p => p.Y), list.Min(p => p.Z)),
                Max = new XYZ(list.Max(p => p.X), list.Max(p => p.Y), list.Max(p => p.Z)),
            };
        }
    }

    public abstract class Curve
    {
        internal Curve() { }

        public abstract double Length { get; }
        public abstract XYZ GetEndPoint(int index);
        public abstract IList<XYZ> Tessellate();
        internal abstract Curve Moved(XYZ offset);
    }

    public class Line : Curve
    {
        // Revit refuses curves shorter than its short-curve tolerance (1/32 inch, about 0.0026 ft).
        internal const double ShortCurveTolerance = 1.0 / 384.0;

        readonly XYZ start, end;

        Line(XYZ start, XYZ end) { this.start = start; this.end = end; }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            if (endpoint1 == null || endpoint2 == null)
                throw new Exceptions.ArgumentNullException("Line end point is null.");
            if (endpoint1.DistanceTo(endpoint2) < ShortCurveTolerance)
                throw new Exceptions.ArgumentException("Curve length is too small for Revit's tolerance.");
            return new Line(endpoint1, endpoint2);
        }

        public override double Length => start.DistanceTo(end);

        public override XYZ GetEndPoint(int index)
        {
            if (index == 0) return start;
            if (index == 1) return end;
            throw new Exceptions.ArgumentException("The end point index must be 0 or 1.");
        }

        public override IList<XYZ> Tessellate() => new List<XYZ> { start, end };

        internal override Curve Moved(XYZ offset) => new Line(start.Add(offset), end.Add(offset));
    }

    public class Arc : Curve
    {
        readonly XYZ center, xAxis, yAxis;
        readonly double radius, startAngle, endAngle;

        Arc(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            this.center = center; this.radius = radius; this.startAngle = startAngle; this.endAngle = endAngle; this.xAxis = xAxis; this.yAxis = yAxis;
        }

        /// <summary>
        /// Only null and length checks are made here; Revit's Arc.Create also refuses axes that are
        /// not unit length and orthogonal, so an arc this stub accepts may throw in Revit.
        /// </summary>
        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            if (center == null || xAxis == null || yAxis == null)
                throw new Exceptions.ArgumentNullException("Arc center or axis is null.");
            if (radius * (endAngle - startAngle) < Line.ShortCurveTolerance)
                throw new Exceptions.ArgumentException("Curve length is too small for Revit's tolerance.");
            return new Arc(center, radius, startAngle, endAngle, xAxis, yAxis);
        }

        XYZ At(double angle)
        {
            double x = radius * Math.Cos(angle), y = radius * Math.Sin(angle);
            return new XYZ(center.X + x * xAxis.X + y * yAxis.X, center.Y + x * xAxis.Y + y * yAxis.Y, center.Z + x * xAxis.Z + y * yAxis.Z);
        }

        public override double Length => radius * (endAngle - startAngle);

        public override XYZ GetEndPoint(int index)
        {
            if (index == 0) return At(startAngle);
            if (index == 1) return At(endAngle);
            throw new Exceptions.ArgumentException("The end point index must be 0 or 1.");
        }

        // A point every sixteenth of the sweep.
        public override IList<XYZ> Tessellate() => Enumerable.Range(0, 17).Select(i => At(startAngle + (endAngle - startAngle) * i / 16)).ToList();

        internal override Curve Moved(XYZ offset) => new Arc(center.Add(offset), radius, startAngle, endAngle, xAxis, yAxis);
    }

    public class PolyLine
    {
        readonly List<XYZ> coordinates;

        PolyLine(List<XYZ> coordinates) { this.coordinates = coordinates; }

        public static PolyLine Create(IList<XYZ> coordinates)
        {
            if (coordinates == null) throw new Exceptions.ArgumentNullException("coordinates");
            if (coordinates.Count < 2) throw new Exceptions.ArgumentException("A polyline needs at least two points.");
            return new PolyLine(coordinates.ToList());
        }
    }

    /// <summary>
    /// Empty here, while Revit's CurveArray has members to append, count and read curves.
    /// </summary>
    public class CurveArray
    {
    }

    /// <summary>
    /// No members here, unlike Revit's Point, which has a public Coord property and a static
    /// Create.
    /// </summary>
    public class Point
    {
        Point() { }
    }

    /// <summary>
    /// Only a translation with an internal origin here; Revit's Transform exposes its origin and
    /// basis vectors publicly and can apply itself to points and vectors.
    /// </summary>
    public class Transform
    {
        Transform() { }

        internal XYZ Origin { get; private set; }

        public static Transform CreateTranslation(XYZ vector) => new Transform { Origin = vector };
    }
}
