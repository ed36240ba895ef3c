// Part of the plain stand-in for Rhino's SDK: Plane (origin + orthonormal frame), exact arithmetic.
using System;

namespace Rhino.Geometry
{
    public struct Plane : IEquatable<Plane>
    {
        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; }
        public Vector3d YAxis { get; set; }
        public Vector3d ZAxis { get; set; }
        public Vector3d Normal => ZAxis;

        public Plane(Plane other) { Origin = other.Origin; XAxis = other.XAxis; YAxis = other.YAxis; ZAxis = other.ZAxis; }

        /// <summary>Normal world Z gives WorldXY's axes; otherwise X = unit(Z x normal), Y = normal x X.</summary>
        public Plane(Point3d origin, Vector3d normal)
        {
            Vector3d z = normal; z.Unitize();
            Vector3d x = new Vector3d(); x.PerpendicularTo(z);
            Origin = origin; XAxis = x; ZAxis = z; YAxis = Vector3d.CrossProduct(z, x);
        }

        /// <summary>X = unit(xDir); normal = unit(xDir x yDir); Y completes the right-handed frame.</summary>
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            Vector3d x = xDirection; x.Unitize();
            Vector3d z = Vector3d.CrossProduct(x, yDirection); z.Unitize();
            Origin = origin; XAxis = x; ZAxis = z; YAxis = Vector3d.CrossProduct(z, x);
        }

        public Plane(Point3d origin, Point3d xPoint, Point3d yPoint) : this(origin, xPoint - origin, yPoint - origin) { }

        public static Plane WorldXY => new Plane { Origin = Point3d.Origin, XAxis = Vector3d.XAxis, YAxis = Vector3d.YAxis, ZAxis = Vector3d.ZAxis };
        public static Plane WorldYZ => new Plane { Origin = Point3d.Origin, XAxis = Vector3d.YAxis, YAxis = Vector3d.ZAxis, ZAxis = Vector3d.XAxis };
        public static Plane WorldZX => new Plane { Origin = Point3d.Origin, XAxis = Vector3d.ZAxis, YAxis = Vector3d.XAxis, ZAxis = Vector3d.YAxis };
        public static Plane Unset => new Plane { Origin = Point3d.Unset, XAxis = Vector3d.Unset, YAxis = Vector3d.Unset, ZAxis = Vector3d.Unset };

        /// <summary>Swaps X and Y and reverses the normal (in place).</summary>
        public bool Flip()
        {
            Vector3d x = XAxis; XAxis = YAxis; YAxis = x; ZAxis = -ZAxis;
            return true;
        }

        public bool Translate(Vector3d delta) { Origin = Origin + delta; return true; }

        public Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;

        public bool ClosestParameter(Point3d point, out double s, out double t)
        {
            Vector3d d = point - Origin;
            s = d * XAxis; t = d * YAxis; return true;
        }

        /// <summary>Signed distance along the normal.</summary>
        public double DistanceTo(Point3d point) => (point - Origin) * ZAxis;

        public static bool operator ==(Plane a, Plane b) => a.Origin == b.Origin && a.XAxis == b.XAxis && a.YAxis == b.YAxis && a.ZAxis == b.ZAxis;
        public static bool operator !=(Plane a, Plane b) => !(a == b);
        public bool Equals(Plane other) => this == other;
        public override bool Equals(object obj) => obj is Plane p && this == p;
        public override int GetHashCode() => HashCode.Combine(Origin, XAxis, YAxis, ZAxis);
        public override string ToString() => "Origin=" + Origin + " XAxis=" + XAxis + " YAxis=" + YAxis + " ZAxis=" + ZAxis;
    }
}
