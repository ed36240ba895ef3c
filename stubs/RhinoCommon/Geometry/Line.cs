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

        public double Length => From.DistanceTo(To);

        /// <summary>Normalised parameter: 0 gives From, 1 gives To.</summary>
        public Point3d PointAt(double t) => From + (To - From) * t;

        public NurbsCurve ToNurbsCurve() => Curve.FromPoints(new[] { From, To }, 1) as NurbsCurve;

        public static bool operator ==(Line a, Line b) => a.From == b.From && a.To == b.To;
        public static bool operator !=(Line a, Line b) => !(a == b);
        public bool Equals(Line other) => this == other;
        public override bool Equals(object obj) => obj is Line l && this == l;
        public override int GetHashCode() => HashCode.Combine(From, To);
        public override string ToString() => From + "," + To;
    }
}
