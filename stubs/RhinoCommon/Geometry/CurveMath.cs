// Part of the plain stand-in for Rhino's SDK: internal helpers for curves (spline sampling, plane fit, offset,
// join, planar boolean union). Approximate: polyline offsets (no self-intersection clean-up; a closed one
// that collapses inward is none), polygon unions.
using System;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

namespace Rhino.Geometry
{
    internal static class CurveMath
    {
        internal const int SamplesPerSpan = 24;

        /// <summary>Area-weighted normal of the polygon (closed by its chord); it sees the points counter-clockwise.</summary>
        internal static Vector3d Newell(IList<Point3d> p)
        {
            double x = 0, y = 0, z = 0;
            int n = p.Count;
            if (n < 3) return Vector3d.Zero;
            Point3d o = p[0];
            for (int i = 0; i < n; i++)
            {
                Point3d a = p[i], b = p[(i + 1) % n];
                double ax = a.X - o.X, ay = a.Y - o.Y, az = a.Z - o.Z, bx = b.X - o.X, by = b.Y - o.Y, bz = b.Z - o.Z;
                x += (ay - by) * (az + bz); y += (az - bz) * (ax + bx); z += (ax - bx) * (ay + by);
            }
            return new Vector3d(x, y, z) * 0.5;
        }

        /// <summary>Centroid and a unit normal: Newell's if it is not zero, else the normal through the point farthest
        /// from the line of the two farthest points. False when all points are collinear.</summary>
        internal static bool BestPlane(IList<Point3d> pts, out Point3d centroid, out Vector3d normal)
        {
            double sx = 0, sy = 0, sz = 0;
            foreach (Point3d p in pts) { sx += p.X; sy += p.Y; sz += p.Z; }
            int n = Math.Max(1, pts.Count);
            centroid = new Point3d(sx / n, sy / n, sz / n);
            normal = Newell(pts);
            double size = new BoundingBox(pts).Diagonal.Length;
            if (size == 0) return false;
            if (normal.Length > 1e-12 * size * size) { normal.Unitize(); return true; }
            Point3d a = pts[0];
            Point3d b = pts.OrderByDescending(p => p.DistanceTo(a)).First();
            Vector3d ab = b - a;
            if (ab.Length == 0) return false;
            Vector3d best = Vector3d.Zero;
            foreach (Point3d p in pts)
            {
                Vector3d c = Vector3d.CrossProduct(ab, p - a);
                if (c.Length > best.Length) best = c;
            }
            if (best.Length <= 1e-12 * size * size) return false;
            best.Unitize(); normal = best;
            return true;
        }

        internal static bool Solve3(double[,] a, double[] b, out double[] x)
        {
            x = new double[3];
            double det(double[,] m) =>
                m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1]) - m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0]) + m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);
            double d = det(a);
            if (Math.Abs(d) < 1e-300) return false;
            for (int c = 0; c < 3; c++)
            {
                var m = (double[,])a.Clone();
                for (int r = 0; r < 3; r++) m[r, c] = b[r];
                x[c] = det(m) / d;
            }
            return true;
        }

        // de Boor evaluation of a B-spline with the given knot vector at u
        static Point3d DeBoor(IList<Point3d> ctrl, double[] knots, int degree, double u)
        {
            int n = ctrl.Count;
            int k = degree;
            while (k < n - 1 && u >= knots[k + 1]) k++;
            var d = new Point3d[degree + 1];
            for (int j = 0; j <= degree; j++) d[j] = ctrl[k - degree + j];
            for (int r = 1; r <= degree; r++)
                for (int j = degree; j >= r; j--)
                {
                    int i = k - degree + j;
                    double den = knots[i + degree - r + 1] - knots[i];
                    double alpha = den == 0 ? 0 : (u - knots[i]) / den;
                    d[j] = d[j - 1] + (d[j] - d[j - 1]) * alpha;
                }
            return d[degree];
        }

        /// <summary>Samples of the clamped uniform B-spline (starts at the first, ends at the last control point).</summary>
        internal static List<Point3d> ClampedBSpline(IList<Point3d> ctrl, int degree)
        {
            int n = ctrl.Count, spans = n - degree;
            var knots = new double[n + degree + 1];
            for (int i = 0; i < knots.Length; i++) knots[i] = Math.Max(0, Math.Min(spans, i - degree));
            var r = new List<Point3d>();
            int total = Math.Max(SamplesPerSpan * spans, 32);
            for (int s = 0; s < total; s++) r.Add(DeBoor(ctrl, knots, degree, spans * (double)s / total));
            r.Add(ctrl[n - 1]);
            return r;
        }

        /// <summary>Samples of the closed uniform periodic B-spline over the points (last sample equals the first).</summary>
        internal static List<Point3d> PeriodicBSpline(IList<Point3d> pts, int degree)
        {
            int m = pts.Count;
            var ctrl = new List<Point3d>(pts);
            for (int i = 0; i < degree; i++) ctrl.Add(pts[i]);
            var knots = new double[ctrl.Count + degree + 1];
            for (int i = 0; i < knots.Length; i++) knots[i] = i;
            var r = new List<Point3d>();
            int total = SamplesPerSpan * m;
            for (int s = 0; s < total; s++) r.Add(DeBoor(ctrl, knots, degree, degree + m * (double)s / total));
            r.Add(r[0]);
            return r;
        }

        /// <summary>Samples of a centripetal Catmull-Rom spline through the points (closed: last point equals first,
        /// smooth across the seam). Every input point is a sample.</summary>
        internal static List<Point3d> CatmullRom(IList<Point3d> q, bool closed, int perSegment)
        {
            var p = new List<Point3d>(q);
            int n = p.Count;
            var r = new List<Point3d>();
            if (n < 2) return r;
            Point3d At(int i)
            {
                if (closed) { int m = n - 1; return p[((i % m) + m) % m]; }
                if (i < 0) return p[0] + (p[0] - p[1]);
                if (i >= n) return p[n - 1] + (p[n - 1] - p[n - 2]);
                return p[i];
            }
            for (int i = 0; i + 1 < n; i++)
            {
                Point3d p0 = At(i - 1), p1 = At(i), p2 = At(i + 1), p3 = At(i + 2);
                double t0 = 0;
                double t1 = t0 + Math.Max(1e-9, Math.Sqrt(p0.DistanceTo(p1)));
                double t2 = t1 + Math.Max(1e-9, Math.Sqrt(p1.DistanceTo(p2)));
                double t3 = t2 + Math.Max(1e-9, Math.Sqrt(p2.DistanceTo(p3)));
                r.Add(p1);
                for (int s = 1; s < perSegment; s++)
                {
                    double t = t1 + (t2 - t1) * s / perSegment;
                    Point3d a1 = p0 * ((t1 - t) / (t1 - t0)) + p1 * ((t - t0) / (t1 - t0));
                    Point3d a2 = p1 * ((t2 - t) / (t2 - t1)) + p2 * ((t - t1) / (t2 - t1));
                    Point3d a3 = p2 * ((t3 - t) / (t3 - t2)) + p3 * ((t - t2) / (t3 - t2));
                    Point3d b1 = a1 * ((t2 - t) / (t2 - t0)) + a2 * ((t - t0) / (t2 - t0));
                    Point3d b2 = a2 * ((t3 - t) / (t3 - t1)) + a3 * ((t - t1) / (t3 - t1));
                    r.Add(b1 * ((t2 - t) / (t2 - t1)) + b2 * ((t - t1) / (t2 - t1)));
                }
            }
            r.Add(p[n - 1]);
            return r;
        }

        /// <summary>Polyline offset. Gentle vertices (turn under 15°) move by d along the bisector (exact for the
        /// samples of a circle); sharper ones get a miter (Sharp/None), a chord (Chamfer) or an arc (Round/Smooth)
        /// on their outer side. Null when no segment midpoint of a closed curve's offset lies at the distance
        /// from it (an inward offset past its middle turns inside out).</summary>
        internal static NurbsCurve OffsetCurve(Curve c, Vector3d normal, double distance, CurveOffsetCornerStyle style)
        {
            Vector3d nz = normal; if (!nz.Unitize()) return null;
            var P = c.Pts;
            bool closed = c.IsClosed;
            int n = closed ? P.Length - 1 : P.Length;   // distinct vertices
            if (n < 2) return null;
            double d = distance;
            if (closed && Newell(P) * nz < 0) d = -d;   // closed: positive is always outward
            // segment j: V[j] -> V[j+1]; right-side normal m = t x n
            int segs = closed ? n : n - 1;
            var m = new Vector3d[segs];
            var t = new Vector3d[segs];
            for (int j = 0; j < segs; j++)
            {
                Vector3d tj = P[j + 1] - P[j];
                tj = tj - nz * (tj * nz);
                tj.Unitize();
                t[j] = tj; m[j] = Vector3d.CrossProduct(tj, nz);
            }
            var outPts = new List<Point3d>();
            var brk = new List<int>();
            var breakSet = new HashSet<int>(c.Breaks);
            if (closed && breakSet.Contains(P.Length - 1)) breakSet.Add(0);
            int arcs = 0;
            for (int i = 0; i < n; i++)
            {
                bool isBreak = breakSet.Contains(i);
                if (!closed && (i == 0 || i == n - 1))
                {
                    Vector3d mm = i == 0 ? m[0] : m[segs - 1];
                    brk.Add(outPts.Count);
                    outPts.Add(P[i] + mm * d);
                    continue;
                }
                Vector3d ma = m[(i - 1 + segs) % segs], mb = m[i % segs];
                Vector3d ta = t[(i - 1 + segs) % segs], tb = t[i % segs];
                Vector3d bis = ma + mb;
                double turn = Vector3d.VectorAngle(ta, tb);
                if (!bis.Unitize()) { bis = ma; }
                if (turn < Math.PI / 12)
                {
                    if (isBreak) brk.Add(outPts.Count);
                    outPts.Add(P[i] + bis * d);
                    continue;
                }
                bool outer = (Vector3d.CrossProduct(ta, tb) * nz) * d > 0;
                if (outer && style != CurveOffsetCornerStyle.Sharp && style != CurveOffsetCornerStyle.None)
                {
                    Point3d a = P[i] + ma * d, b = P[i] + mb * d;
                    brk.Add(outPts.Count);
                    outPts.Add(a);
                    if (style != CurveOffsetCornerStyle.Chamfer)
                    {
                        int k = Math.Max(2, (int)Math.Ceiling(turn / (Math.PI / 32)));
                        double sgn = Math.Sign(Vector3d.CrossProduct(ma, mb) * nz);
                        for (int s = 1; s < k; s++)
                        {
                            Transform rot = Transform.Rotation(sgn * turn * s / k, nz, P[i]);
                            outPts.Add(rot * a);
                        }
                    }
                    brk.Add(outPts.Count);
                    outPts.Add(b);
                    arcs++;
                }
                else
                {
                    double cosHalf = Math.Max(0.1, bis * ma);
                    brk.Add(outPts.Count);
                    outPts.Add(P[i] + bis * (d / cosHalf));
                }
            }
            if (closed) { brk.Add(outPts.Count); outPts.Add(outPts[0]); }
            if (closed && d < 0 && Enumerable.Range(0, outPts.Count - 1).Select(i => outPts[i] + (outPts[i + 1] - outPts[i]) * 0.5)
                    .All(q => c.ClosestPoint(q, out double s) && c.PointAt(s).DistanceTo(q) < Math.Abs(d) * 0.9)) return null;
            int spans = c.Deg == 1 ? Math.Max(1, brk.Distinct().Count() - 1) : c.Spans + 2 * arcs;
            Point3d[] ctrl = c.Deg == 1 ? brk.Distinct().Select(b => outPts[b]).ToArray() : (Point3d[])c.Ctrl.Clone();
            return Curve.Make(outPts, ctrl, c.Deg, spans, brk);
        }

        /// <summary>Greedy chaining of curve ends within tol; the joined curve's segments are the pieces.</summary>
        internal static Curve[] Join(IEnumerable<Curve> input, double tol, bool preserveDirection)
        {
            var pieces = (input ?? Enumerable.Empty<Curve>()).Where(c => c != null && c.Pts.Length > 1).Select(c => c.DuplicateCurve()).ToList();
            var used = new bool[pieces.Count];
            var result = new List<Curve>();
            for (int s = 0; s < pieces.Count; s++)
            {
                if (used[s]) continue;
                used[s] = true;
                var chain = new List<Curve> { pieces[s] };
                if (!pieces[s].IsClosed)
                {
                    bool grew = true;
                    while (grew)
                    {
                        grew = false;
                        Point3d end = chain[chain.Count - 1].PointAtEnd, start = chain[0].PointAtStart;
                        if (start.DistanceTo(end) <= tol && chain.Count > 1) break;
                        for (int k = 0; k < pieces.Count && !grew; k++)
                        {
                            if (used[k] || pieces[k].IsClosed) continue;
                            Curve c = pieces[k];
                            if (c.PointAtStart.DistanceTo(end) <= tol) { chain.Add(c); }
                            else if (!preserveDirection && c.PointAtEnd.DistanceTo(end) <= tol) { c.Reverse(); chain.Add(c); }
                            else if (c.PointAtEnd.DistanceTo(start) <= tol) { chain.Insert(0, c); }
                            else if (!preserveDirection && c.PointAtStart.DistanceTo(start) <= tol) { c.Reverse(); chain.Insert(0, c); }
                            else continue;
                            used[k] = true; grew = true;
                        }
                    }
                }
                if (chain.Count == 1) { result.Add(chain[0]); continue; }
                var pts = new List<Point3d>(); var ctrl = new List<Point3d>(); var brk = new List<int>();
                int spans = 0, deg = 1;
                foreach (Curve c in chain)
                {
                    int offset = pts.Count == 0 ? 0 : pts.Count - 1;
                    if (pts.Count > 0) pts.RemoveAt(pts.Count - 1);
                    pts.AddRange(c.Pts);
                    foreach (int b in c.Breaks) brk.Add(offset + b);
                    if (ctrl.Count > 0) ctrl.RemoveAt(ctrl.Count - 1);
                    ctrl.AddRange(c.Ctrl);
                    spans += c.Spans; deg = Math.Max(deg, c.Deg);
                }
                if (pts.Count > 2 && pts[0].DistanceTo(pts[pts.Count - 1]) <= tol) pts[pts.Count - 1] = pts[0];
                result.Add(Curve.Make(pts, ctrl, deg, spans, brk));
            }
            return result.ToArray();
        }

        /// <summary>Polygon union (Clipper2) of the closed curves in the first curve's plane; results are closed
        /// degree-1 curves turning counter-clockwise about that plane's normal.</summary>
        internal static Curve[] BooleanUnion(IEnumerable<Curve> curves, double tolerance)
        {
            var list = (curves ?? Enumerable.Empty<Curve>()).Where(c => c != null && c.IsClosed).ToList();
            if (list.Count == 0) return new Curve[0];
            if (!list[0].TryGetPlane(out Plane pl, Math.Max(tolerance, 1e-6) * 10)) pl = new Plane(list[0].PointAtStart, Vector3d.ZAxis);
            const int precision = 6;
            var paths = new PathsD();
            foreach (Curve c in list)
            {
                var path = new PathD();
                for (int i = 0; i + 1 < c.Pts.Length; i++)
                {
                    pl.ClosestParameter(c.Pts[i], out double u, out double v);
                    path.Add(new PointD(u, v));
                }
                paths.Add(path);
            }
            // Rhino's curve boolean union returns joined pieces of the input curves, arcs
            // included. Here the result is the Clipper2 polygon union, with coordinates rounded to
            // six decimals in plane units, so smooth inputs come back as outlines made of straight
            // segments.
            PathsD res = Clipper.Union(paths, new PathsD(), FillRule.NonZero, precision);
            var output = new List<Curve>();
            foreach (PathD path in res)
            {
                if (path.Count < 3 || !Clipper.IsPositive(path)) continue;
                var pts = path.Select(p => pl.PointAt(p.x, p.y)).ToList();
                pts.Add(pts[0]);
                output.Add(Curve.Make(pts, pts, 1, pts.Count - 1, new[] { 0, pts.Count - 1 }));
            }
            return output.ToArray();
        }
    }
}
