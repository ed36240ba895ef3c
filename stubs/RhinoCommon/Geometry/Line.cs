// Part of the plain stand-in for Rhino's SDK: Line (a finite segment From -> To), exact arithmetic.
using System;

namespace Rhino.Geometry
{
    public struct Line : IEquatable<Line>
    {
        public Point3d From { get; set; }
        public Point3d To { get; set; }

        public Line(Point3d from, Point3d to) { From = from; To = to; }
        /// <summary>From start along the unitised direction for the given length.</summary>
        public Line(Point3d start, Vector3d direction, double length)
        {
            Vector3d d = direction; d.Unitize();
            From = start; To = start + d * length;
        }
        public Line(double x0, double y0, double z0, double x1, double y1, double z1)
        { From = new Point3d(x0, y0, z0); To = new Point3d(x1, y1, z1); }

        public double Length => From.DistanceTo(To);
        public Vector3d Direction => To - From;
        public Vector3d UnitTangent { get { Vector3d d = To - From; d.Unitize(); return d; } }
        public bool IsValid => From.IsValid && To.IsValid && From != To;

        /// <summary>Normalised parameter: 0 gives From, 1 gives To.</summary>
        public Point3d PointAt(double t) => From + (To - From) * t;

        public double ClosestParameter(Point3d point)
        {
            Vector3d d = To - From;
            double l2 = d * d;
            return l2 == 0 ? 0 : ((point - From) * d) / l2;
        }

        public Point3d ClosestPoint(Point3d point, bool limitToFiniteSegment)
        {
            double t = ClosestParameter(point);
            if (limitToFiniteSegment) t = Math.Max(0, Math.Min(1, t));
            return PointAt(t);
        }

        public double DistanceTo(Point3d point, bool limitToFiniteSegment) => ClosestPoint(point, limitToFiniteSegment).DistanceTo(point);

        public void Flip() { Point3d a = From; From = To; To = a; }

        public bool Transform(Transform xform) { From = xform * From; To = xform * To; return true; }

        public BoundingBox BoundingBox => new BoundingBox(new[] { From, To });

        public NurbsCurve ToNurbsCurve() => Curve.FromPoints(new[] { From, To }, 1) as NurbsCurve;

        public static bool operator ==(Line a, Line b) => a.From == b.From && a.To == b.To;
        public static bool operator !=(Line a, Line b) => !(a == b);
        public bool Equals(Line other) => this == other;
        public override bool Equals(object obj) => obj is Line l && this == l;
        public override int GetHashCode() => HashCode.Combine(From, To);
        public override string ToString() => From + "," + To;
    }
}
