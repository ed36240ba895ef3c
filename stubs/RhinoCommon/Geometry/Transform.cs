// Part of the plain stand-in for Rhino's SDK: Transform, a 4x4 matrix acting on column vectors (exact arithmetic).
using System;

namespace Rhino.Geometry
{
    public struct Transform : IEquatable<Transform>
    {
        public double M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23, M30, M31, M32, M33;

        /// <summary>A diagonal matrix with the given value (1 gives the identity).</summary>
        public Transform(double diagonalValue) : this()
        {
            M00 = M11 = M22 = diagonalValue; M33 = 1;
        }

        public double this[int row, int column]
        {
            get
            {
                switch (row * 4 + column)
                {
                    case 0: return M00; case 1: return M01; case 2: return M02; case 3: return M03;
                    case 4: return M10; case 5: return M11; case 6: return M12; case 7: return M13;
                    case 8: return M20; case 9: return M21; case 10: return M22; case 11: return M23;
                    case 12: return M30; case 13: return M31; case 14: return M32; case 15: return M33;
                }
                throw new IndexOutOfRangeException();
            }
            set
            {
                switch (row * 4 + column)
                {
                    case 0: M00 = value; break; case 1: M01 = value; break; case 2: M02 = value; break; case 3: M03 = value; break;
                    case 4: M10 = value; break; case 5: M11 = value; break; case 6: M12 = value; break; case 7: M13 = value; break;
                    case 8: M20 = value; break; case 9: M21 = value; break; case 10: M22 = value; break; case 11: M23 = value; break;
                    case 12: M30 = value; break; case 13: M31 = value; break; case 14: M32 = value; break; case 15: M33 = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public static Transform Identity => new Transform(1);

        public static Transform Translation(Vector3d motion)
        {
            Transform t = Identity; t.M03 = motion.X; t.M13 = motion.Y; t.M23 = motion.Z; return t;
        }

        /// <summary>Uniform scale about an anchor point.</summary>
        public static Transform Scale(Point3d anchor, double scaleFactor)
        {
            Transform t = new Transform(scaleFactor);
            t.M03 = anchor.X * (1 - scaleFactor); t.M13 = anchor.Y * (1 - scaleFactor); t.M23 = anchor.Z * (1 - scaleFactor);
            return t;
        }

        /// <summary>Scales by x, y, z along the plane's axes, fixing the plane's origin.</summary>
        public static Transform Scale(Plane plane, double xScaleFactor, double yScaleFactor, double zScaleFactor)
        {
            Transform toWorld = ChangeBasis(plane);          // plane coordinates -> world
            Transform s = Identity; s.M00 = xScaleFactor; s.M11 = yScaleFactor; s.M22 = zScaleFactor;
            return toWorld * s * FromBasis(plane);
        }

        /// <summary>Rotation about the world Z axis through center.</summary>
        public static Transform Rotation(double angleRadians, Point3d rotationCenter) =>
            Rotation(angleRadians, Vector3d.ZAxis, rotationCenter);

        /// <summary>Right-handed rotation about an axis through center.</summary>
        public static Transform Rotation(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter)
        {
            Vector3d a = rotationAxis; if (!a.Unitize()) return Identity;
            double c = Math.Cos(angleRadians), s = Math.Sin(angleRadians), t = 1 - c;
            double x = a.X, y = a.Y, z = a.Z;
            Transform r = Identity;
            r.M00 = t * x * x + c; r.M01 = t * x * y - s * z; r.M02 = t * x * z + s * y;
            r.M10 = t * x * y + s * z; r.M11 = t * y * y + c; r.M12 = t * y * z - s * x;
            r.M20 = t * x * z - s * y; r.M21 = t * y * z + s * x; r.M22 = t * z * z + c;
            Vector3d o = new Vector3d(rotationCenter);
            return Translation(o) * r * Translation(-o);
        }

        /// <summary>Maps plane0's frame onto plane1's frame.</summary>
        public static Transform PlaneToPlane(Plane plane0, Plane plane1) => ChangeBasis(plane1) * FromBasis(plane0);

        /// <summary>Reflection through the plane.</summary>
        public static Transform Mirror(Plane mirrorPlane) => Mirror(mirrorPlane.Origin, mirrorPlane.ZAxis);

        public static Transform Mirror(Point3d pointOnMirrorPlane, Vector3d normalToMirrorPlane)
        {
            Vector3d n = normalToMirrorPlane; n.Unitize();
            double d = new Vector3d(pointOnMirrorPlane) * n;
            Transform m = Identity;
            m.M00 = 1 - 2 * n.X * n.X; m.M01 = -2 * n.X * n.Y; m.M02 = -2 * n.X * n.Z; m.M03 = 2 * d * n.X;
            m.M10 = -2 * n.Y * n.X; m.M11 = 1 - 2 * n.Y * n.Y; m.M12 = -2 * n.Y * n.Z; m.M13 = 2 * d * n.Y;
            m.M20 = -2 * n.Z * n.X; m.M21 = -2 * n.Z * n.Y; m.M22 = 1 - 2 * n.Z * n.Z; m.M23 = 2 * d * n.Z;
            return m;
        }

        // plane coordinates (u,v,w) -> world point
        static Transform ChangeBasis(Plane p)
        {
            Transform t = Identity;
            t.M00 = p.XAxis.X; t.M01 = p.YAxis.X; t.M02 = p.ZAxis.X; t.M03 = p.Origin.X;
            t.M10 = p.XAxis.Y; t.M11 = p.YAxis.Y; t.M12 = p.ZAxis.Y; t.M13 = p.Origin.Y;
            t.M20 = p.XAxis.Z; t.M21 = p.YAxis.Z; t.M22 = p.ZAxis.Z; t.M23 = p.Origin.Z;
            return t;
        }

        // world point -> plane coordinates (the plane's axes are orthonormal)
        static Transform FromBasis(Plane p)
        {
            Transform t = Identity;
            Vector3d o = new Vector3d(p.Origin);
            t.M00 = p.XAxis.X; t.M01 = p.XAxis.Y; t.M02 = p.XAxis.Z; t.M03 = -(p.XAxis * o);
            t.M10 = p.YAxis.X; t.M11 = p.YAxis.Y; t.M12 = p.YAxis.Z; t.M13 = -(p.YAxis * o);
            t.M20 = p.ZAxis.X; t.M21 = p.ZAxis.Y; t.M22 = p.ZAxis.Z; t.M23 = -(p.ZAxis * o);
            return t;
        }

        public static Transform operator *(Transform a, Transform b)
        {
            Transform r = new Transform();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j];
                    r[i, j] = s;
                }
            return r;
        }

        public static Point3d operator *(Transform m, Point3d p)
        {
            double x = m.M00 * p.X + m.M01 * p.Y + m.M02 * p.Z + m.M03;
            double y = m.M10 * p.X + m.M11 * p.Y + m.M12 * p.Z + m.M13;
            double z = m.M20 * p.X + m.M21 * p.Y + m.M22 * p.Z + m.M23;
            double w = m.M30 * p.X + m.M31 * p.Y + m.M32 * p.Z + m.M33;
            if (w != 1 && w != 0) { x /= w; y /= w; z /= w; }
            return new Point3d(x, y, z);
        }

        public static bool operator ==(Transform a, Transform b)
        {
            for (int i = 0; i < 16; i++) if (a[i / 4, i % 4] != b[i / 4, i % 4]) return false;
            return true;
        }
        public static bool operator !=(Transform a, Transform b) => !(a == b);
        public bool Equals(Transform other) => this == other;
        public override bool Equals(object obj) => obj is Transform t && this == t;
        public override int GetHashCode() => HashCode.Combine(M00, M11, M22, M03, M13, M23);
    }
}
