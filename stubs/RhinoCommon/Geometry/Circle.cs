// Part of the plain stand-in for Rhino's SDK: Circle and Ellipse. ToNurbsCurve gives a 128-segment polyline
// sample (start at centre + r·X, counter-clockwise about the plane normal) that reports degree 2 and 9 control points.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    public struct Circle
    {
        internal const int Segments = 128;
        Plane _plane;
        public double Radius { get; set; }

        /// <summary>The circle's plane; its origin is the centre.</summary>
        public Plane Plane { get => _plane; set => _plane = value; }
        public Point3d Center { get => _plane.Origin; set => _plane.Origin = value; }
        public Vector3d Normal => _plane.ZAxis;
        public double Diameter { get => 2 * Radius; set => Radius = value / 2; }

        public Circle(double radius) : this(Plane.WorldXY, radius) { }
        public Circle(Plane plane, double radius) { _plane = plane; Radius = radius; }
        /// <summary>Parallel to plane, centred at center.</summary>
        public Circle(Plane plane, Point3d center, double radius) { _plane = plane; _plane.Origin = center; Radius = radius; }
        /// <summary>Parallel to world XY.</summary>
        public Circle(Point3d center, double radius) { _plane = Plane.WorldXY; _plane.Origin = center; Radius = radius; }

        public Point3d PointAt(double t) => _plane.Origin + _plane.XAxis * (Radius * Math.Cos(t)) + _plane.YAxis * (Radius * Math.Sin(t));

        internal Point3d[] Samples(int n)
        {
            var pts = new Point3d[n + 1];
            for (int i = 0; i < n; i++) pts[i] = PointAt(2 * Math.PI * i / n);
            pts[n] = pts[0];
            return pts;
        }

        // the 9 control points of the rational quadratic circle (for the count the host prints)
        internal Point3d[] ControlPoints()
        {
            var c = new Point3d[9];
            for (int k = 0; k < 9; k++)
            {
                double a = Math.PI / 4 * k, r = (k % 2 == 1) ? Radius * Math.Sqrt(2) : Radius;
                c[k] = _plane.Origin + _plane.XAxis * (r * Math.Cos(a)) + _plane.YAxis * (r * Math.Sin(a));
            }
            c[8] = c[0];
            return c;
        }

        public NurbsCurve ToNurbsCurve() => Curve.Make(Samples(Segments), ControlPoints(), 2, 1, null);

        /// <summary>Least-squares circle in the points' best plane; normal sees the points counter-clockwise,
        /// X axis towards the first point. False for fewer than 3 points or collinear points.</summary>
        public static bool TryFitCircleToPoints(IEnumerable<Point3d> points, out Circle circle)
        {
            circle = default;
            var pts = new List<Point3d>(points ?? Array.Empty<Point3d>());
            if (pts.Count > 1 && pts[0] == pts[pts.Count - 1]) pts.RemoveAt(pts.Count - 1);
            if (pts.Count < 3) return false;
            if (!CurveMath.BestPlane(pts, out Point3d centroid, out Vector3d n)) return false;
            Plane pl = new Plane(centroid, n);
            // Kasa fit: x² + y² + a x + b y + c = 0
            double sxx = 0, sxy = 0, syy = 0, sx = 0, sy = 0, sxz = 0, syz = 0, sz = 0; int m = pts.Count;
            foreach (Point3d p in pts)
            {
                pl.ClosestParameter(p, out double x, out double y);
                double z = x * x + y * y;
                sxx += x * x; sxy += x * y; syy += y * y; sx += x; sy += y; sxz += x * z; syz += y * z; sz += z;
            }
            // [sxx sxy sx][a]   [-sxz]
            // [sxy syy sy][b] = [-syz]
            // [sx  sy  m ][c]   [-sz ]
            double[,] A = { { sxx, sxy, sx }, { sxy, syy, sy }, { sx, sy, m } };
            double[] B = { -sxz, -syz, -sz };
            if (!CurveMath.Solve3(A, B, out double[] s)) return false;
            double cx = -s[0] / 2, cy = -s[1] / 2, r2 = cx * cx + cy * cy - s[2];
            if (!(r2 > 0)) return false;
            Point3d center = pl.PointAt(cx, cy);
            Vector3d xdir = pts[0] - center; xdir = xdir - n * (xdir * n);
            Plane cp = new Plane(center, xdir, Vector3d.CrossProduct(n, xdir));
            circle = new Circle(cp, Math.Sqrt(r2));
            return true;
        }

        public override string ToString() => "Circle(" + Center + ", r=" + Radius + ")";
    }

    public struct Ellipse
    {
        public Plane Plane { get; set; }
        public double Radius1 { get; set; }
        public double Radius2 { get; set; }

        /// <summary>Centred at the plane's origin; radius1 along its X axis, radius2 along its Y axis.</summary>
        public Ellipse(Plane plane, double radius1, double radius2) { Plane = plane; Radius1 = radius1; Radius2 = radius2; }

        public Point3d PointAt(double t) => Plane.Origin + Plane.XAxis * (Radius1 * Math.Cos(t)) + Plane.YAxis * (Radius2 * Math.Sin(t));

        public NurbsCurve ToNurbsCurve()
        {
            int n = Circle.Segments;
            var pts = new Point3d[n + 1];
            for (int i = 0; i < n; i++) pts[i] = PointAt(2 * Math.PI * i / n);
            pts[n] = pts[0];
            var c = new Point3d[9];
            for (int k = 0; k < 9; k++)
            {
                double a = Math.PI / 4 * k, f = (k % 2 == 1) ? Math.Sqrt(2) : 1;
                c[k] = Plane.Origin + Plane.XAxis * (f * Radius1 * Math.Cos(a)) + Plane.YAxis * (f * Radius2 * Math.Sin(a));
            }
            c[8] = c[0];
            return Curve.Make(pts, c, 2, 4, null);
        }
    }
}
