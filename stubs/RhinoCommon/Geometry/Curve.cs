// Part of the plain stand-in for Rhino's SDK: Curve. Approximate: every curve is a polyline of samples (dense for
// smooth shapes); the parameter is arc length from 0, or mapped linearly onto arc length once Domain is set.
// Offset rule: a positive distance moves a closed curve away from its inside, and an open curve to the side
// tangent x plane.Normal (the right of the direction of travel seen from the normal); the offset starts at the
// offset of the start point. Closed means the last sample equals the first.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public abstract partial class Curve : GeometryBase
    {
        // ---- representation (internal; other stand-in parts may read Pts, but change it only through SetShape) ----
        internal Point3d[] Pts = new Point3d[0];   // polyline samples; closed => last == first
        internal Point3d[] Ctrl = new Point3d[0];  // control points (reported by Describe; used for Degree)
        internal int Deg = 1;
        internal int Spans = 1;
        internal int[] Breaks = new int[0];        // sample indices where segments meet (incl. first and last)
        internal Interval? Dom;                    // null => arc length [0, L]
        double[] _cum;

        internal double[] Cum
        {
            get
            {
                if (_cum == null)
                {
                    var c = new double[Pts.Length];
                    for (int i = 1; i < Pts.Length; i++) c[i] = c[i - 1] + Pts[i - 1].DistanceTo(Pts[i]);
                    _cum = c;
                }
                return _cum;
            }
        }

        internal double Len => Pts.Length == 0 ? 0 : Cum[Pts.Length - 1];

        /// <summary>Sets the shape. Consecutive duplicate samples are dropped; a last sample within 1e-9 of the first
        /// is snapped onto it. breaks null => every sample for degree 1, else only the ends.</summary>
        internal void SetShape(IList<Point3d> pts, IList<Point3d> ctrl, int degree, int spans, IList<int> breaks)
        {
            var outPts = new List<Point3d>(pts.Count);
            var map = new int[pts.Count];
            for (int i = 0; i < pts.Count; i++)
            {
                if (outPts.Count == 0 || outPts[outPts.Count - 1].DistanceTo(pts[i]) > 1e-12 || (i == pts.Count - 1 && outPts.Count == 1))
                    outPts.Add(pts[i]);
                map[i] = outPts.Count - 1;
            }
            if (outPts.Count > 2 && outPts[0] != outPts[outPts.Count - 1] && outPts[0].DistanceTo(outPts[outPts.Count - 1]) <= 1e-9)
                outPts[outPts.Count - 1] = outPts[0];
            Pts = outPts.ToArray();
            Ctrl = (ctrl ?? pts).ToArray();
            Deg = Math.Max(1, degree);
            Spans = Math.Max(1, spans);
            var br = new SortedSet<int>();
            if (Pts.Length > 0) { br.Add(0); br.Add(Pts.Length - 1); }
            if (breaks == null) { if (Deg == 1) for (int i = 0; i < Pts.Length; i++) br.Add(i); }
            else foreach (int b in breaks) if (b >= 0 && b < map.Length) br.Add(map[b]);
            Breaks = br.ToArray();
            _cum = null;
        }

        internal static NurbsCurve Make(IList<Point3d> pts, IList<Point3d> ctrl, int degree, int spans, IList<int> breaks)
        {
            var c = new NurbsCurve();
            c.SetShape(pts, ctrl, degree, spans, breaks);
            return c;
        }

        /// <summary>For other stand-in parts: degree 1 gives a polyline through the points (one span per segment);
        /// a higher degree gives a smooth pass-through curve (like CreateInterpolatedCurve).</summary>
        internal static NurbsCurve FromPoints(IEnumerable<Point3d> points, int degree = 1)
        {
            var pts = points.ToList();
            if (degree <= 1 || pts.Count < 3) return Make(pts, pts, 1, Math.Max(1, pts.Count - 1), null);
            return (NurbsCurve)CreateInterpolatedCurve(pts, degree);
        }

        /// <summary>A copy of the polyline samples.</summary>
        internal Point3d[] GetSamples() => (Point3d[])Pts.Clone();

        internal Curve CopyInto(Curve c)
        {
            c.Pts = (Point3d[])Pts.Clone(); c.Ctrl = (Point3d[])Ctrl.Clone(); c.Deg = Deg; c.Spans = Spans;
            c.Breaks = (int[])Breaks.Clone(); c.Dom = Dom; c._cum = _cum;
            return c;
        }

        // ---- parameter mapping ----
        internal double SFromT(double t)
        {
            if (Dom == null) return t;
            Interval d = Dom.Value;
            return d.Length == 0 ? 0 : (t - d.T0) / d.Length * Len;
        }

        internal double TFromS(double s)
        {
            if (Dom == null) return s;
            Interval d = Dom.Value;
            double l = Len;
            return l == 0 ? d.T0 : d.T0 + s / l * d.Length;
        }

        // clamps (open) or wraps (closed) an arc length into [0, L]
        internal double FixS(double s)
        {
            double l = Len;
            if (IsClosed && l > 0 && (s < 0 || s > l)) { s %= l; if (s < 0) s += l; }
            return Math.Max(0, Math.Min(l, s));
        }

        // segment index i and fraction u in [0,1] of the arc length s
        internal void Locate(double s, out int i, out double u)
        {
            double[] c = Cum;
            int n = Pts.Length;
            if (n < 2) { i = 0; u = 0; return; }
            s = FixS(s);
            int k = Array.BinarySearch(c, s);
            if (k < 0) k = ~k - 1;
            i = Math.Max(0, Math.Min(n - 2, k));
            double sl = c[i + 1] - c[i];
            u = sl > 0 ? (s - c[i]) / sl : 0;
            u = Math.Max(0, Math.Min(1, u));
        }

        internal Point3d PointAtS(double s)
        {
            if (Pts.Length == 0) return Point3d.Unset;
            if (Pts.Length == 1) return Pts[0];
            Locate(s, out int i, out double u);
            if (u == 0) return Pts[i];
            if (u == 1) return Pts[i + 1];
            return Pts[i] + (Pts[i + 1] - Pts[i]) * u;
        }

        Vector3d SegDir(int i) { Vector3d d = Pts[i + 1] - Pts[i]; d.Unitize(); return d; }

        internal Vector3d TangentAtS(double s)
        {
            int n = Pts.Length;
            if (n < 2) return Vector3d.Zero;
            Locate(s, out int i, out double u);
            if (u == 1) { i++; u = 0; }
            if (i >= n - 1) return IsClosed ? Avg(SegDir(n - 2), SegDir(0)) : SegDir(n - 2);
            if (u == 0)
            {
                if (i > 0) return Avg(SegDir(i - 1), SegDir(i));
                return IsClosed ? Avg(SegDir(n - 2), SegDir(0)) : SegDir(0);
            }
            return SegDir(i);
        }

        static Vector3d Avg(Vector3d a, Vector3d b) { Vector3d v = a + b; if (!v.Unitize()) v = b; return v; }

        // ---- GeometryBase ----
        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Pts);

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < Pts.Length; i++) Pts[i] = xform * Pts[i];
            for (int i = 0; i < Ctrl.Length; i++) Ctrl[i] = xform * Ctrl[i];
            if (Pts.Length > 2 && Pts[0].DistanceTo(Pts[Pts.Length - 1]) <= 1e-9) Pts[Pts.Length - 1] = Pts[0];
            _cum = null;
            return true;
        }

        internal override string Describe() =>
            "curve, " + (IsClosed ? "closed" : "open") + ", degree " + Deg + ", " + Ctrl.Length + " control points, length " + Num(GetLength());

        internal override bool SameGeometry(GeometryBase other) =>
            other is Curve c && c.Deg == Deg && c.Pts.SequenceEqual(Pts) && c.Ctrl.SequenceEqual(Ctrl) && c.Dom == Dom;

        // ---- properties ----
        public bool IsClosed => Pts.Length > 2 && Pts[0] == Pts[Pts.Length - 1];
        public int Degree => Deg;
        public int SpanCount => Spans;
        public Point3d PointAtStart => Pts.Length > 0 ? Pts[0] : Point3d.Unset;
        public Point3d PointAtEnd => Pts.Length > 0 ? Pts[Pts.Length - 1] : Point3d.Unset;
        public Vector3d TangentAtStart => TangentAtS(0);
        public Vector3d TangentAtEnd => TangentAtS(Len);

        /// <summary>Arc length [0, L] until set; setting maps the new interval linearly onto arc length.</summary>
        public Interval Domain
        {
            get => Dom ?? new Interval(0, Len);
            set => Dom = value;
        }

        // ---- evaluation ----
        public double GetLength() => Len;
        public double GetLength(Interval subdomain) => Math.Abs(SFromT(subdomain.T1) - SFromT(subdomain.T0));
        public Point3d PointAt(double t) => PointAtS(SFromT(t));
        public Vector3d TangentAt(double t) => TangentAtS(SFromT(t));
        /// <summary>Point at an arc length from the start (independent of Domain).</summary>
        public Point3d PointAtLength(double length) => PointAtS(Math.Max(0, Math.Min(Len, length)));
        public Point3d PointAtNormalizedLength(double length) => PointAtS(Math.Max(0, Math.Min(1, length)) * Len);

        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            t = 0;
            if (Pts.Length == 0) return false;
            double best = double.MaxValue, bestS = 0;
            double[] c = Cum;
            for (int i = 0; i + 1 < Pts.Length; i++)
            {
                Vector3d d = Pts[i + 1] - Pts[i];
                double l2 = d * d;
                double u = l2 > 0 ? Math.Max(0, Math.Min(1, ((testPoint - Pts[i]) * d) / l2)) : 0;
                double dist = (Pts[i] + d * u).DistanceTo(testPoint);
                if (dist < best) { best = dist; bestS = c[i] + u * (c[i + 1] - c[i]); }
            }
            if (Pts.Length == 1) bestS = 0;
            if (IsClosed && bestS >= Len) bestS = 0;
            t = TFromS(bestS);
            return true;
        }

        /// <summary>Parameters of count equal arc-length divisions: count points on a closed curve; count+1
        /// (or count-1 without the ends) on an open one.</summary>
        public double[] DivideByCount(int segmentCount, bool includeEnds)
        {
            if (segmentCount < 1 || Pts.Length < 2) return null;
            double l = Len;
            var r = new List<double>();
            if (IsClosed) for (int i = 0; i < segmentCount; i++) r.Add(TFromS(l * i / segmentCount));
            else
            {
                int a = includeEnds ? 0 : 1, b = includeEnds ? segmentCount : segmentCount - 1;
                for (int i = a; i <= b; i++) r.Add(TFromS(i == segmentCount ? l : l * i / segmentCount));
            }
            return r.ToArray();
        }

        // ---- planarity ----
        public bool IsPlanar() => IsPlanar(1e-8 * Math.Max(1, GetBoundingBox(true).Diagonal.Length));
        public bool IsPlanar(double tolerance) => TryGetPlane(out _, tolerance);

        /// <summary>Plane of a planar curve: origin at the start point, normal seeing the curve counter-clockwise
        /// (for an open curve, as closed by its chord). A straight curve gets a plane containing it.</summary>
        public bool TryGetPlane(out Plane plane, double tolerance)
        {
            plane = Plane.Unset;
            if (Pts.Length < 2) return false;
            Vector3d n = CurveMath.Newell(Pts);
            double size = GetBoundingBox(true).Diagonal.Length;
            if (n.Length <= 1e-12 * size * size)
            {
                if (!CurveMath.BestPlane(Pts, out _, out n))
                {
                    Vector3d dir = PointAtEnd - PointAtStart;
                    if (dir.Length == 0) dir = Pts.Select(p => p - Pts[0]).OrderByDescending(v => v.Length).First();
                    if (dir.Length == 0) return false;
                    Vector3d perp = new Vector3d(); perp.PerpendicularTo(dir);
                    plane = new Plane(PointAtStart, dir, Vector3d.CrossProduct(perp, dir));
                    return true;
                }
            }
            n.Unitize();
            Plane pl = new Plane(PointAtStart, n);
            foreach (Point3d p in Pts) if (Math.Abs(pl.DistanceTo(p)) > tolerance) return false;
            plane = pl;
            return true;
        }

        public CurveOrientation ClosedCurveOrientation(Plane plane) => ClosedCurveOrientation(plane.ZAxis);

        public CurveOrientation ClosedCurveOrientation(Vector3d upDirection)
        {
            if (!IsClosed) return CurveOrientation.Undefined;
            double d = CurveMath.Newell(Pts) * upDirection;
            if (Math.Abs(d) < 1e-14) return CurveOrientation.Undefined;
            return d > 0 ? CurveOrientation.CounterClockwise : CurveOrientation.Clockwise;
        }

        /// <summary>True when the closed curve's samples lie on one circle (within 1e-6 relative) and no segment spans
        /// more than 1/16 of a turn (so a polygon inscribed in a circle, such as a rectangle, is not one).</summary>
        public bool TryGetCircle(out Circle circle) => TryGetCircle(out circle, 1e-6);

        public bool TryGetCircle(out Circle circle, double tolerance)
        {
            circle = default;
            if (!IsClosed || Pts.Length < 4) return false;
            if (!Circle.TryFitCircleToPoints(Pts, out Circle c)) return false;
            double tol = tolerance * Math.Max(1, c.Radius);
            for (int i = 0; i + 1 < Pts.Length; i++)
                if (Pts[i].DistanceTo(Pts[i + 1]) > 2 * c.Radius * Math.Sin(Math.PI / 16) + tol) return false;
            foreach (Point3d p in Pts)
                if (Math.Abs(p.DistanceTo(c.Center) - c.Radius) > tol || Math.Abs(c.Plane.DistanceTo(p)) > tol) return false;
            circle = c;
            return true;
        }

        // ---- editing ----
        public bool Reverse()
        {
            Array.Reverse(Pts); Array.Reverse(Ctrl);
            int last = Pts.Length - 1;
            Breaks = Breaks.Select(b => last - b).OrderBy(b => b).ToArray();
            if (Dom != null) Dom = new Interval(-Dom.Value.T1, -Dom.Value.T0);
            _cum = null;
            return true;
        }

        /// <summary>Moves the start of a closed curve to parameter t; the domain becomes [t, t + old length].</summary>
        public bool ChangeClosedCurveSeam(double t)
        {
            if (!IsClosed) return false;
            Interval oldDom = Domain;
            double s = FixS(SFromT(t)), l = Len;
            if (s >= l) s = 0;
            Locate(s, out int i, out double u);
            if (u == 1) { i++; u = 0; }
            int m = Pts.Length - 1; // distinct vertices V[0..m-1]; Pts[m] == Pts[0]
            var pts = new List<Point3d>();
            var brk = new List<int> { 0 };
            if (u == 0)
            {
                i %= m;
                for (int k = 0; k <= m; k++) pts.Add(Pts[(i + k) % m]);
                foreach (int b in Breaks) brk.Add(((b % m) - i + m) % m);
            }
            else
            {
                Point3d start = Pts[i] + (Pts[i + 1] - Pts[i]) * u;
                pts.Add(start);
                for (int k = 1; k <= m; k++) pts.Add(Pts[(i + k) % m]);
                pts.Add(start);
                foreach (int b in Breaks) brk.Add(((b % m) - i - 1 + m) % m + 1);
            }
            brk.Add(pts.Count - 1);
            SetShape(pts, Ctrl, Deg, Spans, brk);
            Dom = new Interval(t, t + oldDom.Length);
            return true;
        }

        public Curve DuplicateCurve() => (Curve)Duplicate();

        public NurbsCurve ToNurbsCurve()
        {
            var c = (NurbsCurve)CopyInto(new NurbsCurve());
            return c;
        }

        /// <summary>The pieces between kinks: each segment of a polyline, each joined part, each offset corner arc.</summary>
        public Curve[] DuplicateSegments()
        {
            if (Breaks.Length < 2) return new Curve[] { DuplicateCurve() };
            if (Breaks.Length == 2) return new Curve[] { ToNurbsCurve() };
            var r = new List<Curve>();
            for (int k = 0; k + 1 < Breaks.Length; k++)
            {
                var seg = new List<Point3d>();
                for (int i = Breaks[k]; i <= Breaks[k + 1]; i++) seg.Add(Pts[i]);
                if (seg.Count == 2) r.Add(Make(seg, seg, 1, 1, null));
                else r.Add(Make(seg, new[] { seg[0], seg[seg.Count / 2], seg[seg.Count - 1] }, Math.Max(2, Deg), 1, new[] { 0, seg.Count - 1 }));
            }
            return r.ToArray();
        }

        /// <summary>pointCount control points of the given degree sampled by arc length from the start; the new
        /// curve passes through them (degree 1: straight between them). Closed curves stay closed.</summary>
        public NurbsCurve Rebuild(int pointCount, int degree, bool preserveTangents)
        {
            if (pointCount < 2 || Pts.Length < 2) return null;
            bool closed = IsClosed;
            double l = Len;
            var q = new List<Point3d>();
            if (closed) { for (int i = 0; i < pointCount; i++) q.Add(PointAtS(l * i / pointCount)); }
            else for (int i = 0; i < pointCount; i++) q.Add(i == pointCount - 1 ? PointAtEnd : PointAtS(l * i / (pointCount - 1)));
            int d = Math.Max(1, Math.Min(degree, pointCount - 1));
            if (d == 1)
            {
                if (closed) q.Add(q[0]);
                return Make(q, q, 1, q.Count - 1, null);
            }
            var through = new List<Point3d>(q);
            if (closed) through.Add(q[0]);
            var samples = CurveMath.CatmullRom(through, closed, 24);
            var ctrl = new List<Point3d>(q);
            if (closed) ctrl.Add(q[0]);
            return Make(samples, ctrl, d, closed ? pointCount : Math.Max(1, pointCount - d), null);
        }

        /// <summary>Offsets in the plane (see the rule at the top of the file). Null on failure.</summary>
        public Curve[] Offset(Plane plane, double distance, double tolerance, CurveOffsetCornerStyle cornerStyle)
        {
            if (Pts.Length < 2) return null;
            if (distance == 0) return new Curve[] { DuplicateCurve() };
            NurbsCurve c = CurveMath.OffsetCurve(this, plane.ZAxis, distance, cornerStyle);
            return c == null ? null : new Curve[] { c };
        }

        // ---- creation ----
        public static Curve CreateControlPointCurve(IEnumerable<Point3d> points) => CreateControlPointCurve(points, 3);

        /// <summary>Clamped B-spline with uniform knots (starts and ends at the first and last point); degree is
        /// reduced to count-1 if needed. Null for fewer than 2 points.</summary>
        public static Curve CreateControlPointCurve(IEnumerable<Point3d> points, int degree)
        {
            var pts = points?.ToList() ?? new List<Point3d>();
            if (pts.Count < 2) return null;
            int d = Math.Max(1, Math.Min(degree, pts.Count - 1));
            if (d == 1) return Make(pts, pts, 1, pts.Count - 1, null);
            var samples = CurveMath.ClampedBSpline(pts, d);
            return Make(samples, pts, d, pts.Count - d, null);
        }

        /// <summary>Through the points: degree 1 a polyline, higher degrees a smooth pass-through spline
        /// (closed and smooth at the seam when the last point equals the first).</summary>
        public static Curve CreateInterpolatedCurve(IEnumerable<Point3d> points, int degree)
        {
            var pts = points?.ToList() ?? new List<Point3d>();
            var clean = new List<Point3d>();
            foreach (Point3d p in pts) if (clean.Count == 0 || clean[clean.Count - 1] != p) clean.Add(p);
            if (clean.Count < 2) return null;
            if (degree <= 1 || clean.Count == 2) return Make(clean, clean, 1, clean.Count - 1, null);
            bool closed = clean.Count > 3 && clean[0] == clean[clean.Count - 1];
            var samples = CurveMath.CatmullRom(clean, closed, 24);
            int d = Math.Min(degree, clean.Count - 1);
            return Make(samples, clean, d, Math.Max(1, clean.Count - 1), null);
        }

        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves) => JoinCurves(inputCurves, 0.001, false);
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance) => JoinCurves(inputCurves, joinTolerance, false);

        /// <summary>Chains curves whose ends meet within the tolerance (reversing pieces unless preserveDirection).</summary>
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance, bool preserveDirection) =>
            CurveMath.Join(inputCurves, joinTolerance, preserveDirection);

        /// <summary>A cubic from startPt leaving along startDir to endPt arriving along endDir; handle lengths are
        /// those of a circular arc of the same turn, times controlPointLengthRatio.</summary>
        public static Curve CreateArcBlend(Point3d startPt, Vector3d startDir, Point3d endPt, Vector3d endDir, double controlPointLengthRatio)
        {
            Vector3d a = startDir, b = endDir;
            if (!a.Unitize() || !b.Unitize()) return null;
            double chord = startPt.DistanceTo(endPt);
            if (chord == 0) return null;
            double theta = Vector3d.VectorAngle(a, b);
            double k = theta < 1e-6 ? chord / 3 : (4.0 / 3.0) * Math.Tan(theta / 4) * chord / (2 * Math.Sin(theta / 2));
            if (theta > Math.PI - 1e-6) k = 2.0 / 3.0 * chord;
            k *= controlPointLengthRatio;
            var ctrl = new[] { startPt, startPt + a * k, endPt - b * k, endPt };
            return Make(CurveMath.ClampedBSpline(ctrl, 3), ctrl, 3, 1, null);
        }

        /// <summary>Union of closed planar curves (as polygons, in the first curve's plane).</summary>
        public static Curve[] CreateBooleanUnion(IEnumerable<Curve> curves, double tolerance) => CurveMath.BooleanUnion(curves, tolerance);

        /// <summary>numCurves curves between a and b: both are sampled at numSamples equal arc-length points and
        /// blended; the results pass through the blended points.</summary>
        public static Curve[] CreateTweenCurvesWithSampling(Curve curve0, Curve curve1, int numCurves, int numSamples, double tolerance)
        {
            if (curve0 == null || curve1 == null || numCurves < 1) return new Curve[0];
            int n = Math.Max(2, numSamples);
            bool closed = curve0.IsClosed && curve1.IsClosed;
            var r = new List<Curve>();
            for (int k = 1; k <= numCurves; k++)
            {
                double f = (double)k / (numCurves + 1);
                var pts = new List<Point3d>();
                int count = closed ? n : n;
                for (int i = 0; i < count; i++)
                {
                    double g = closed ? (double)i / n : (double)i / (n - 1);
                    Point3d p0 = curve0.PointAtNormalizedLength(g), p1 = curve1.PointAtNormalizedLength(g);
                    pts.Add(p0 + (p1 - p0) * f);
                }
                if (closed) pts.Add(pts[0]);
                r.Add(CreateInterpolatedCurve(pts, 3));
            }
            return r.ToArray();
        }
    }
}
