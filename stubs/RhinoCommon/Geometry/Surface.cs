// Part of the plain stand-in for Rhino's SDK (RhinoCommon): surfaces.
// A surface here is a grid of points (u count x v count) evaluated bilinearly over its domain, with an
// optional mask of grid cells that are cut away. Approximate: no NURBS evaluation; normals, closest points
// and splits are taken from the grid cells (flat quads); an extrusion to a point is a grid of straight rows
// (from the profile's own points when it is a brep edge, so that it closes on that brep, else from 128 samples).
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    /// <summary>A surface: a grid of points, bilinear between them.</summary>
    public abstract class Surface : GeometryBase
    {
        internal int Nu, Nv;                 // point counts in u and in v
        internal Point3d[] Pts;              // Pts[i + Nu * j]
        internal bool[] Removed;             // per cell (Nu-1)*(Nv-1), true = cut away; null = none
        internal double U0 = 0, U1 = 1, V0 = 0, V1 = 1;
        internal double[] Kinks;             // u parameters where a loft's curves have kinks (see SplitKinkyFaces)

        internal Point3d P(int i, int j) => Pts[i + Nu * j];
        internal int CellCount => (Nu - 1) * (Nv - 1);
        internal bool Kept(int cell) => Removed == null || !Removed[cell];

        internal void SetGrid(int nu, int nv, Point3d[] pts)
        {
            Nu = nu; Nv = nv; Pts = pts; Removed = null;
        }

        internal void CopyGridFrom(Surface s)
        {
            Nu = s.Nu; Nv = s.Nv; Pts = (Point3d[])s.Pts.Clone();
            Removed = s.Removed == null ? null : (bool[])s.Removed.Clone();
            U0 = s.U0; U1 = s.U1; V0 = s.V0; V1 = s.V1;
        }

        /// <summary>Reverses the u direction (flips the normal).</summary>
        internal void ReverseU()
        {
            var np = new Point3d[Pts.Length];
            for (int j = 0; j < Nv; j++)
                for (int i = 0; i < Nu; i++) np[i + Nu * j] = Pts[(Nu - 1 - i) + Nu * j];
            Pts = np;
            if (Removed != null)
            {
                int cu = Nu - 1;
                var nr = new bool[Removed.Length];
                for (int j = 0; j < Nv - 1; j++)
                    for (int i = 0; i < cu; i++) nr[i + cu * j] = Removed[(cu - 1 - i) + cu * j];
                Removed = nr;
            }
        }

        double NormU(double u) => U1 == U0 ? 0 : (u - U0) / (U1 - U0);
        double NormV(double v) => V1 == V0 ? 0 : (v - V0) / (V1 - V0);

        void Locate(double s, double t, out int i, out int j, out double fu, out double fv)
        {
            double x = Math.Max(0, Math.Min(1, s)) * (Nu - 1), y = Math.Max(0, Math.Min(1, t)) * (Nv - 1);
            i = Math.Min(Nu - 2, (int)Math.Floor(x)); j = Math.Min(Nv - 2, (int)Math.Floor(y));
            if (i < 0) i = 0; if (j < 0) j = 0;
            fu = x - i; fv = y - j;
        }

        public Point3d PointAt(double u, double v)
        {
            Locate(NormU(u), NormV(v), out int i, out int j, out double a, out double b);
            if (Nu < 2 || Nv < 2) return Pts[0];
            return SrfMath.Bilerp(P(i, j), P(i + 1, j), P(i + 1, j + 1), P(i, j + 1), a, b);
        }

        public Vector3d NormalAt(double u, double v)
        {
            Locate(NormU(u), NormV(v), out int i, out int j, out _, out _);
            // Try the cell, then its neighbours (poles give degenerate cells).
            for (int r = 0; r < Math.Max(Nu, Nv); r++)
                for (int dj = -r; dj <= r; dj++)
                    for (int di = -r; di <= r; di++)
                    {
                        if (Math.Max(Math.Abs(di), Math.Abs(dj)) != r) continue;
                        int ci = i + di, cj = j + dj;
                        if (ci < 0 || cj < 0 || ci > Nu - 2 || cj > Nv - 2) continue;
                        var n = SrfMath.CellNormal(P(ci, cj), P(ci + 1, cj), P(ci + 1, cj + 1), P(ci, cj + 1));
                        if (SrfMath.Len(n) > 1e-14) return SrfMath.Unit(n);
                    }
            return new Vector3d(0, 0, 1);
        }

        /// <summary>
        /// Cells marked as cut away are skipped, so a test point near a removed cell lands on the
        /// nearest kept cell. RhinoCommon's closest point on a surface works on the whole untrimmed
        /// surface. A grid under 2 x 2, or one with every cell removed, returns false with the
        /// domain start.
        /// </summary>
        public bool ClosestPoint(Point3d testPoint, out double u, out double v)
        {
            u = U0; v = V0;
            if (Nu < 2 || Nv < 2) return false;
            double best = double.MaxValue; double bs = 0, bt = 0;
            for (int j = 0; j < Nv - 1; j++)
                for (int i = 0; i < Nu - 1; i++)
                {
                    if (!Kept(i + (Nu - 1) * j)) continue;
                    Point3d p00 = P(i, j), p10 = P(i + 1, j), p11 = P(i + 1, j + 1), p01 = P(i, j + 1);
                    // triangle 1: (0,0),(1,0),(1,1); triangle 2: (0,0),(1,1),(0,1)
                    double d = SrfMath.ClosestOnTriangle(testPoint, p00, p10, p11, out double b0, out double b1, out double b2);
                    if (d < best) { best = d; bs = (i + b1 + b2) / (Nu - 1); bt = (j + b2) / (Nv - 1); }
                    d = SrfMath.ClosestOnTriangle(testPoint, p00, p11, p01, out b0, out b1, out b2);
                    if (d < best) { best = d; bs = (i + b1) / (Nu - 1); bt = (j + b1 + b2) / (Nv - 1); }
                }
            u = U0 + bs * (U1 - U0); v = V0 + bt * (V1 - V0);
            return best < double.MaxValue;
        }

        /// <summary>Splits at a grid line in u (direction 0) or v (direction 1); a row is added where the
        /// parameter falls between grid lines. [0] is the part below the parameter, [1] the part above.</summary>
        public Surface[] Split(int direction, double parameter)
        {
            bool inV = direction != 0;
            int n = inV ? Nv : Nu;
            double s = inV ? NormV(parameter) : NormU(parameter);
            if (!(s > 1e-9 && s < 1 - 1e-9) || n < 2) return new Surface[0];
            double x = s * (n - 1);
            int k = (int)Math.Floor(x); double f = x - k;
            if (f > 1 - 1e-9) { k++; f = 0; }
            // lines (in the split direction) for each part, as (index, fraction) pairs
            var lo = new List<(int, double)>(); var hi = new List<(int, double)>();
            for (int a = 0; a <= k; a++) lo.Add((a, 0));
            if (f > 1e-9) { lo.Add((k, f)); hi.Add((k, f)); } else hi.Add((k, 0));
            for (int a = k + 1; a < n; a++) hi.Add((a, 0));
            double splitParam = inV ? V0 + s * (V1 - V0) : U0 + s * (U1 - U0);
            var p0 = Part(inV, lo, true, splitParam); var p1 = Part(inV, hi, false, splitParam);
            return new Surface[] { p0, p1 };
        }

        Surface Part(bool inV, List<(int idx, double f)> lines, bool lower, double splitParam)
        {
            var s = (Surface)MemberwiseClone();
            int m = lines.Count;
            int nu = inV ? Nu : m, nv = inV ? m : Nv;
            var pts = new Point3d[nu * nv];
            for (int j = 0; j < nv; j++)
                for (int i = 0; i < nu; i++)
                {
                    Point3d p;
                    if (inV)
                    {
                        var (a, f) = lines[j];
                        p = f == 0 ? P(i, a) : SrfMath.Lerp(P(i, a), P(i, a + 1), f);
                    }
                    else
                    {
                        var (a, f) = lines[i];
                        p = f == 0 ? P(a, j) : SrfMath.Lerp(P(a, j), P(a + 1, j), f);
                    }
                    pts[i + nu * j] = p;
                }
            bool[] rem = null;
            if (Removed != null)
            {
                rem = new bool[(nu - 1) * (nv - 1)];
                for (int j = 0; j < nv - 1; j++)
                    for (int i = 0; i < nu - 1; i++)
                    {
                        int oi = inV ? i : lines[i].idx, oj = inV ? lines[j].idx : j;
                        oi = Math.Min(oi, Nu - 2); oj = Math.Min(oj, Nv - 2);
                        rem[i + (nu - 1) * j] = Removed[oi + (Nu - 1) * oj];
                    }
            }
            s.Nu = nu; s.Nv = nv; s.Pts = pts; s.Removed = rem;
            if (inV) { if (lower) s.V1 = splitParam; else s.V0 = splitParam; }
            else { if (lower) s.U1 = splitParam; else s.U0 = splitParam; }
            return s;
        }

        /// <summary>A brep of one face holding a copy of this grid.</summary>
        public virtual Brep ToBrep()
        {
            var b = new Brep();
            b.AddFace(this);
            return b;
        }

        /// <summary>Straight rows from the curve to the apex (a cone-like surface).</summary>
        public static Surface CreateExtrusionToPoint(Curve profile, Point3d apexPoint)
        {
            if (profile == null || !apexPoint.IsValidPoint()) return null;
            int segs = GridBuild.Segs(profile);
            var row = profile.KeepSamples ? profile.GetSamples() : GridBuild.Sample(profile, segs);
            double len = profile.GetLength();
            double h = 0; foreach (var p in row) h = Math.Max(h, SrfMath.Dist(p, apexPoint));
            int rows = GridBuild.Divs(h, len / segs, 2, 32);
            var rowsList = new List<Point3d[]>();
            for (int r = 0; r <= rows; r++)
            {
                var rr = new Point3d[row.Length];
                for (int i = 0; i < row.Length; i++)
                    rr[i] = r == 0 ? row[i] : r == rows ? apexPoint : SrfMath.Lerp(row[i], apexPoint, (double)r / rows);
                rowsList.Add(rr);
            }
            return GridBuild.FromRows<NurbsSurface>(rowsList);
        }

        /// <summary>
        /// The accurate flag is ignored. The box always encloses the grid points of the kept cells,
        /// which lie on this bilinear surface, so it is tight. In RhinoCommon, passing false may
        /// give a looser estimate.
        /// </summary>
        public override BoundingBox GetBoundingBox(bool accurate)
        {
            var acc = new BoxAcc();
            AddToBox(ref acc);
            return acc.ToBox();
        }

        internal void AddToBox(ref BoxAcc acc)
        {
            if (Removed == null) { foreach (var p in Pts) acc.Add(p); return; }
            for (int j = 0; j < Nv - 1; j++)
                for (int i = 0; i < Nu - 1; i++)
                {
                    if (!Kept(i + (Nu - 1) * j)) continue;
                    acc.Add(P(i, j)); acc.Add(P(i + 1, j)); acc.Add(P(i + 1, j + 1)); acc.Add(P(i, j + 1));
                }
        }

        public override bool Transform(Transform xform)
        {
            for (int k = 0; k < Pts.Length; k++) { var p = Pts[k]; p.Transform(xform); Pts[k] = p; }
            return true;
        }

        public override GeometryBase Duplicate()
        {
            var s = (Surface)MemberwiseClone();
            s.CopyGridFrom(this);
            return s;
        }

        internal override string Describe() => "surface, 1 face";
    }

    /// <summary>A surface given by its grid of points (the stand-in keeps no NURBS data).</summary>
    public class NurbsSurface : Surface
    {
        public NurbsSurface() { SetGrid(1, 1, new Point3d[] { new Point3d(0, 0, 0) }); }
    }

    /// <summary>A planar closed or open curve moved along its plane's normal; capped ends when asked.</summary>
    public class Extrusion : Surface
    {
        internal Surface[] Caps;

        /// <summary>
        /// When the curve's plane cannot be found, the curve is extruded along world Z here.
        /// RhinoCommon requires a planar profile and returns null otherwise.
        /// </summary>
        public static Extrusion Create(Curve planarCurve, double height, bool cap)
        {
            if (planarCurve == null || height == 0) return null;
            Vector3d n = new Vector3d(0, 0, 1);
            if (planarCurve.TryGetPlane(out Plane pl, 1e-6)) n = SrfMath.Unit(pl.Normal);
            var dir = SrfMath.Mul(n, height);
            int segs = GridBuild.Segs(planarCurve);
            var row = GridBuild.Sample(planarCurve, segs);
            int rows = GridBuild.Divs(Math.Abs(height), planarCurve.GetLength() / segs, 1, 64);
            var list = new List<Point3d[]>();
            for (int r = 0; r <= rows; r++)
            {
                var rr = new Point3d[row.Length];
                for (int i = 0; i < row.Length; i++) rr[i] = SrfMath.Add(row[i], SrfMath.Mul(dir, (double)r / rows));
                list.Add(rr);
            }
            var e = GridBuild.FromRows<Extrusion>(list);
            if (cap && planarCurve.IsClosed)
                e.Caps = new Surface[] { GridBuild.PolarCap(list[0]), GridBuild.PolarCap(list[rows]) };
            return e;
        }

        public override Brep ToBrep()
        {
            var b = new Brep();
            b.AddFace(this);
            if (Caps != null) foreach (var c in Caps) b.AddFace(c);
            return b;
        }

        public override bool Transform(Transform xform)
        {
            base.Transform(xform);
            if (Caps != null) foreach (var c in Caps) c.Transform(xform);
            return true;
        }

        public override GeometryBase Duplicate()
        {
            var e = (Extrusion)base.Duplicate();
            if (Caps != null) e.Caps = new Surface[] { (Surface)Caps[0].Duplicate(), (Surface)Caps[1].Duplicate() };
            return e;
        }

        internal override string Describe() => Caps != null ? "extrusion, closed" : "extrusion";
    }

    /// <summary>Bounding box accumulator.</summary>
    internal struct BoxAcc
    {
        double x0, y0, z0, x1, y1, z1; bool any;
        public void Add(Point3d p)
        {
            if (!any) { x0 = x1 = p.X; y0 = y1 = p.Y; z0 = z1 = p.Z; any = true; return; }
            if (p.X < x0) x0 = p.X; if (p.X > x1) x1 = p.X;
            if (p.Y < y0) y0 = p.Y; if (p.Y > y1) y1 = p.Y;
            if (p.Z < z0) z0 = p.Z; if (p.Z > z1) z1 = p.Z;
        }
        public BoundingBox ToBox() => any ? new BoundingBox(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1)) : BoundingBox.Empty;
    }

    /// <summary>Grid construction helpers.</summary>
    internal static class GridBuild
    {
        internal const int ClosedSegs = 128, OpenSegs = 64, CapRings = 16;

        internal static int Segs(Curve c) => c.IsClosed ? ClosedSegs : OpenSegs;

        /// <summary>segs+1 points at equal normalised lengths; a closed curve's last point is its first.</summary>
        internal static Point3d[] Sample(Curve c, int segs)
        {
            var pts = new Point3d[segs + 1];
            for (int k = 0; k <= segs; k++) pts[k] = c.PointAtNormalizedLength((double)k / segs);
            if (c.IsClosed) pts[segs] = pts[0];
            return pts;
        }

        internal static int Divs(double length, double cell, int min, int max)
        {
            if (!(cell > 0) || double.IsNaN(length)) return min;
            double d = Math.Round(length / cell);
            if (d < min) d = min; if (d > max) d = max;
            return (int)d;
        }

        internal static T FromRows<T>(List<Point3d[]> rows) where T : Surface, new()
        {
            int nu = rows[0].Length, nv = rows.Count;
            var pts = new Point3d[nu * nv];
            for (int j = 0; j < nv; j++) for (int i = 0; i < nu; i++) pts[i + nu * j] = rows[j][i];
            var s = new T();
            s.SetGrid(nu, nv, pts);
            return s;
        }

        /// <summary>A planar cap on a closed loop (last point = first): rings from the centroid out to the loop.</summary>
        internal static NurbsSurface PolarCap(Point3d[] loop)
        {
            int n = loop.Length;
            double cx = 0, cy = 0, cz = 0; int m = n - 1;
            for (int i = 0; i < m; i++) { cx += loop[i].X; cy += loop[i].Y; cz += loop[i].Z; }
            var c = new Point3d(cx / m, cy / m, cz / m);
            var rows = new List<Point3d[]>();
            for (int r = 0; r <= CapRings; r++)
            {
                var rr = new Point3d[n];
                for (int i = 0; i < n; i++)
                    rr[i] = r == 0 ? c : r == CapRings ? loop[i] : SrfMath.Lerp(c, loop[i], (double)r / CapRings);
                rows.Add(rr);
            }
            return FromRows<NurbsSurface>(rows);
        }
    }

    /// <summary>Small vector helpers on the value types (component-wise).</summary>
    internal static class SrfMath
    {
        internal static Vector3d Sub(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        internal static Point3d Add(Point3d a, Vector3d v) => new Point3d(a.X + v.X, a.Y + v.Y, a.Z + v.Z);
        internal static Vector3d Add(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        internal static Vector3d Mul(Vector3d v, double s) => new Vector3d(v.X * s, v.Y * s, v.Z * s);
        internal static double Dot(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        internal static Vector3d Cross(Vector3d a, Vector3d b) =>
            new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        internal static double Len(Vector3d v) => Math.Sqrt(Dot(v, v));
        internal static Vector3d Unit(Vector3d v) { double l = Len(v); return l > 0 ? Mul(v, 1 / l) : v; }
        internal static double Dist(Point3d a, Point3d b) => Len(Sub(a, b));
        internal static Point3d Lerp(Point3d a, Point3d b, double t) =>
            new Point3d(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t, a.Z + (b.Z - a.Z) * t);
        internal static Point3d Bilerp(Point3d p00, Point3d p10, Point3d p11, Point3d p01, double a, double b) =>
            Lerp(Lerp(p00, p10, a), Lerp(p01, p11, a), b);
        internal static Point3d Mid(Point3d a, Point3d b) => Lerp(a, b, 0.5);
        internal static Vector3d CellNormal(Point3d p00, Point3d p10, Point3d p11, Point3d p01) =>
            Cross(Sub(p11, p00), Sub(p01, p10));
        internal static Point3d Centroid4(Point3d a, Point3d b, Point3d c, Point3d d) =>
            new Point3d((a.X + b.X + c.X + d.X) / 4, (a.Y + b.Y + c.Y + d.Y) / 4, (a.Z + b.Z + c.Z + d.Z) / 4);

        /// <summary>Distance from p to triangle abc, with the barycentric coordinates of the closest point.</summary>
        internal static double ClosestOnTriangle(Point3d p, Point3d a, Point3d b, Point3d c, out double wa, out double wb, out double wc)
        {
            Vector3d ab = Sub(b, a), ac = Sub(c, a), ap = Sub(p, a);
            double d1 = Dot(ab, ap), d2 = Dot(ac, ap);
            if (d1 <= 0 && d2 <= 0) { wa = 1; wb = 0; wc = 0; return Dist(p, a); }
            Vector3d bp = Sub(p, b); double d3 = Dot(ab, bp), d4 = Dot(ac, bp);
            if (d3 >= 0 && d4 <= d3) { wa = 0; wb = 1; wc = 0; return Dist(p, b); }
            double vc = d1 * d4 - d3 * d2;
            if (vc <= 0 && d1 >= 0 && d3 <= 0)
            { double v = d1 / (d1 - d3); wa = 1 - v; wb = v; wc = 0; return Dist(p, Lerp(a, b, v)); }
            Vector3d cp = Sub(p, c); double d5 = Dot(ab, cp), d6 = Dot(ac, cp);
            if (d6 >= 0 && d5 <= d6) { wa = 0; wb = 0; wc = 1; return Dist(p, c); }
            double vb = d5 * d2 - d1 * d6;
            if (vb <= 0 && d2 >= 0 && d6 <= 0)
            { double w = d2 / (d2 - d6); wa = 1 - w; wb = 0; wc = w; return Dist(p, Lerp(a, c, w)); }
            double va = d3 * d6 - d5 * d4;
            if (va <= 0 && (d4 - d3) >= 0 && (d5 - d6) >= 0)
            { double w = (d4 - d3) / ((d4 - d3) + (d5 - d6)); wa = 0; wb = 1 - w; wc = w; return Dist(p, Lerp(b, c, w)); }
            double den = va + vb + vc;
            if (Math.Abs(den) < 1e-300) { wa = 1; wb = 0; wc = 0; return Dist(p, a); }
            double vv = vb / den, ww = vc / den;
            wa = 1 - vv - ww; wb = vv; wc = ww;
            var q = new Point3d(a.X + ab.X * vv + ac.X * ww, a.Y + ab.Y * vv + ac.Y * ww, a.Z + ab.Z * vv + ac.Z * ww);
            return Dist(p, q);
        }

        internal static bool IsValidPoint(this Point3d p) =>
            !(double.IsNaN(p.X) || double.IsInfinity(p.X) || Math.Abs(p.X) > 1e300 || Math.Abs(p.Y) > 1e300 || Math.Abs(p.Z) > 1e300);
    }
}
