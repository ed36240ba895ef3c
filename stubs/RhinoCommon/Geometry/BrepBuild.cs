// Part of the plain stand-in for Rhino's SDK (RhinoCommon): lofts, sweeps and pipes.
// Approximate, and plain: curves are sampled at equal normalised lengths (closed 128 segments, open 64);
// a loft joins the samples of consecutive curves with straight rows (every loft type is straight); a
// one-rail sweep carries each shape along the rail in parallel-transported frames and blends linearly
// between shapes (a rail of no length gives none); a two-rail sweep scales and turns each shape so its ends sit on the two rails; a pipe is
// a ring of 64 points around the rail with its radius interpolated linearly. Start/end points, rebuild,
// refit, blend and miter options are taken but have no effect.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public partial class Brep
    {
        // ---------------------------------------------------------------- lofts

        public static Brep[] CreateFromLoft(IEnumerable<Curve> curves, Point3d start, Point3d end, LoftType loftType, bool closed)
        {
            var list = curves?.Where(c => c != null).ToList();
            if (list == null || list.Count + (start.IsValidPoint() ? 1 : 0) + (end.IsValidPoint() ? 1 : 0) < 2 || list.Count == 0)
                return new Brep[0];
            int segs = list.All(c => c.IsClosed) ? GridBuild.ClosedSegs : GridBuild.OpenSegs;
            var sections = list.Select(c => GridBuild.Sample(c, segs)).ToList();
            if (start.IsValidPoint()) sections.Insert(0, Enumerable.Repeat(start, segs + 1).ToArray());
            if (end.IsValidPoint()) sections.Add(Enumerable.Repeat(end, segs + 1).ToArray());
            if (closed && sections.Count > 2) sections.Add(sections[0]);
            double cell = list.Average(c => c.GetLength()) / segs;
            var rows = Straight(sections, cell);
            var b = new Brep();
            b.AddFace(GridBuild.FromRows<NurbsSurface>(rows)).Kinks = KinksOf(list[0]);
            return new[] { b };
        }

        public static Brep[] CreateFromLoftRefit(IEnumerable<Curve> curves, Point3d start, Point3d end, LoftType loftType, bool closed, double refitTolerance)
            => CreateFromLoft(curves, start, end, loftType, closed);

        /// <summary>Rows through the sections with straight, subdivided spans between them (sections kept exact).</summary>
        static List<Point3d[]> Straight(List<Point3d[]> sections, double cell)
        {
            var rows = new List<Point3d[]>();
            for (int s = 0; s < sections.Count - 1; s++)
            {
                Point3d[] a = sections[s], b = sections[s + 1];
                double d = 0; for (int i = 0; i < a.Length; i++) d = Math.Max(d, SrfMath.Dist(a[i], b[i]));
                int k = GridBuild.Divs(d, cell, 1, 32);
                rows.Add(a);
                for (int r = 1; r < k; r++)
                {
                    var rr = new Point3d[a.Length];
                    for (int i = 0; i < a.Length; i++) rr[i] = SrfMath.Lerp(a[i], b[i], (double)r / k);
                    rows.Add(rr);
                }
            }
            rows.Add(sections[sections.Count - 1]);
            return rows;
        }

        // ---------------------------------------------------------------- frames

        /// <summary>Tangents and parallel-transported normals along sampled points.</summary>
        static void Frames(Point3d[] p, bool closed, out Vector3d[] T, out Vector3d[] N, out Vector3d[] B)
        {
            int n = p.Length; T = new Vector3d[n]; N = new Vector3d[n]; B = new Vector3d[n];
            for (int k = 0; k < n; k++)
            {
                Vector3d t;
                if (closed) { int a = k == 0 ? n - 2 : k - 1, c = k == n - 1 ? 1 : k + 1; t = SrfMath.Sub(p[c], p[a]); }
                else if (k == 0) t = SrfMath.Sub(p[1], p[0]);
                else if (k == n - 1) t = SrfMath.Sub(p[n - 1], p[n - 2]);
                else t = SrfMath.Sub(p[k + 1], p[k - 1]);
                if (SrfMath.Len(t) < 1e-15 && k > 0) t = T[k - 1];
                T[k] = SrfMath.Unit(t);
            }
            var t0 = T[0];
            var refv = Math.Abs(t0.Z) < 0.9 ? new Vector3d(0, 0, 1) : new Vector3d(1, 0, 0);
            var n0 = SrfMath.Unit(SrfMath.Cross(SrfMath.Cross(t0, refv), t0));
            N[0] = n0;
            for (int k = 1; k < n; k++)
            {
                var prev = N[k - 1];
                var nn = SrfMath.Add(prev, SrfMath.Mul(T[k], -SrfMath.Dot(T[k], prev)));
                N[k] = SrfMath.Len(nn) < 1e-12 ? prev : SrfMath.Unit(nn);
            }
            for (int k = 0; k < n; k++) B[k] = SrfMath.Cross(T[k], N[k]);
        }

        static int NearestStation(Point3d[] rail, Point3d[] shape)
        {
            int best = 0; double bd = double.MaxValue;
            for (int k = 0; k < rail.Length; k++)
                foreach (var q in shape)
                {
                    double d = SrfMath.Dist(rail[k], q);
                    if (d < bd) { bd = d; best = k; }
                }
            return best;
        }

        /// <summary>For each station, the two shapes to blend and the weight of the second.</summary>
        static (int a, int b, double w) Blend(int k, int[] st, bool closedRail, int segs)
        {
            int n = st.Length;
            if (n == 1) return (0, 0, 0);
            for (int i = 0; i < n - 1; i++)
                if (k >= st[i] && k <= st[i + 1])
                    return (i, i + 1, st[i + 1] == st[i] ? 0 : (double)(k - st[i]) / (st[i + 1] - st[i]));
            if (!closedRail) return k < st[0] ? (0, 0, 0) : (n - 1, n - 1, 0);
            int span = st[0] + segs - st[n - 1];
            int off = k > st[n - 1] ? k - st[n - 1] : k + segs - st[n - 1];
            return (n - 1, 0, span == 0 ? 0 : (double)off / span);
        }

        // ---------------------------------------------------------------- one-rail sweep

        public static Brep[] CreateFromSweep(Curve rail, IEnumerable<Curve> shapes, Point3d startPoint, Point3d endPoint,
            SweepFrame frameType, Vector3d roadlikeNormal, bool closed, SweepBlend blendType, SweepMiter miterType,
            double tolerance, SweepRebuild rebuildType, int rebuildPointCount, double refitTolerance)
        {
            var sh = shapes?.Where(c => c != null).ToList();
            if (rail == null || rail.GetLength() == 0 || sh == null || sh.Count == 0) return new Brep[0];
            int rs = GridBuild.Segs(rail);
            var R = GridBuild.Sample(rail, rs);
            bool railClosed = rail.IsClosed;
            // Frames here are always parallel-transported, so frameType and roadlikeNormal are
            // ignored, unlike Rhino, where a roadlike frame keeps the shapes upright relative to
            // the given normal; closed and tolerance are also unused in this stub.
            Frames(R, railClosed, out var T, out var N, out var Bn);
            int ss = sh.All(c => c.IsClosed) ? GridBuild.ClosedSegs : GridBuild.OpenSegs;
            bool shapeClosed = sh.All(c => c.IsClosed);
            var samples = sh.Select(c => GridBuild.Sample(c, ss)).ToList();
            var st = samples.Select(s => NearestStation(R, s)).ToArray();
            if (railClosed) for (int i = 0; i < st.Length; i++) if (st[i] == rs) st[i] = 0;
            // order shapes by station
            var order = Enumerable.Range(0, st.Length).OrderBy(i => st[i]).ToArray();
            st = order.Select(i => st[i]).ToArray();
            samples = order.Select(i => samples[i]).ToList();
            // local coordinates (T, N, B) of each shape at its station
            var local = samples.Select((s, si) => s.Select(q =>
            {
                var d = SrfMath.Sub(q, R[st[si]]);
                int k = st[si];
                return new Vector3d(SrfMath.Dot(d, T[k]), SrfMath.Dot(d, N[k]), SrfMath.Dot(d, Bn[k]));
            }).ToArray()).ToList();
            var rows = new List<Point3d[]>();
            for (int k = 0; k <= rs; k++)
            {
                if (railClosed && k == rs) { rows.Add(rows[0]); break; }
                var (a, b, w) = Blend(k, st, railClosed, rs);
                var row = new Point3d[ss + 1];
                for (int i = 0; i <= ss; i++)
                {
                    var la = local[a][i]; var lb = local[b][i];
                    double x = la.X + (lb.X - la.X) * w, y = la.Y + (lb.Y - la.Y) * w, z = la.Z + (lb.Z - la.Z) * w;
                    row[i] = SrfMath.Add(R[k], SrfMath.Add(SrfMath.Add(SrfMath.Mul(T[k], x), SrfMath.Mul(N[k], y)), SrfMath.Mul(Bn[k], z)));
                }
                if (shapeClosed) row[ss] = row[0];
                rows.Add(row);
            }
            var brep = new Brep();
            brep.AddFace(GridBuild.FromRows<NurbsSurface>(rows));
            return new[] { brep };
        }

        // ---------------------------------------------------------------- two-rail sweeps

        public static Brep[] CreateFromSweep(Curve rail1, Curve rail2, Curve shape, bool closed, double tolerance)
            => Sweep2(rail1, rail2, new[] { shape }, false);

        /// <summary>
        /// The closed and tolerance arguments are dropped in this stub, and maintainHeight is
        /// passed as false, so the section height always scales with the distance between the
        /// rails.
        /// </summary>
        public static Brep[] CreateFromSweep(Curve rail1, Curve rail2, IEnumerable<Curve> shapes, bool closed, double tolerance)
            => Sweep2(rail1, rail2, shapes, false);

        /// <summary>
        /// Only maintainHeight reaches Sweep2; the start and end points, closed, tolerance, rebuild
        /// and refit arguments are all dropped here.
        /// </summary>
        public static Brep[] CreateFromSweep(Curve rail1, Curve rail2, IEnumerable<Curve> shapes, Point3d start, Point3d end,
            bool closed, double tolerance, SweepRebuild rebuild, int rebuildPointCount, double refitTolerance, bool maintainHeight)
            => Sweep2(rail1, rail2, shapes, maintainHeight);

        static Brep[] Sweep2(Curve rail1, Curve rail2, IEnumerable<Curve> shapes, bool maintainHeight)
        {
            var sh = shapes?.Where(c => c != null).ToList();
            if (rail1 == null || rail2 == null || sh == null || sh.Count == 0) return new Brep[0];
            bool closedRails = rail1.IsClosed && rail2.IsClosed;
            int rs = closedRails ? GridBuild.ClosedSegs : GridBuild.OpenSegs;
            var A = GridBuild.Sample(rail1, rs);
            var Bp = GridBuild.Sample(rail2, rs);
            if (closedRails) { A[rs] = A[0]; Bp[rs] = Bp[0]; }
            Frames(A, closedRails, out var TA, out _, out _);
            Frames(Bp, closedRails, out var TB, out _, out _);
            // frame at station k: X along the chord, Z the mean rail tangent made normal to X, Y = Z x X
            void Frame(int k, Point3d a, Point3d b, out Vector3d X, out Vector3d Y, out Vector3d Z, out double L)
            {
                var ch = SrfMath.Sub(b, a); L = SrfMath.Len(ch);
                X = L > 0 ? SrfMath.Mul(ch, 1 / L) : new Vector3d(1, 0, 0);
                var t = SrfMath.Add(TA[k], TB[k]);
                var z = SrfMath.Add(t, SrfMath.Mul(X, -SrfMath.Dot(t, X)));
                if (SrfMath.Len(z) < 1e-12) z = Math.Abs(X.Z) < 0.9 ? new Vector3d(0, 0, 1) : new Vector3d(1, 0, 0);
                z = SrfMath.Add(z, SrfMath.Mul(X, -SrfMath.Dot(z, X)));
                Z = SrfMath.Unit(z); Y = SrfMath.Cross(Z, X);
            }
            int ss = sh.All(c => c.IsClosed) ? GridBuild.ClosedSegs : GridBuild.OpenSegs;
            var samples = new List<Point3d[]>();
            var st = new List<int>();
            foreach (var c in sh)
            {
                var s = GridBuild.Sample(c, ss);
                // the shape's start should sit on rail 1
                int k1 = NearestStation(A, new[] { s[0] }), k2 = NearestStation(A, new[] { s[ss] });
                if (SrfMath.Dist(A[k2], s[ss]) < SrfMath.Dist(A[k1], s[0])) { Array.Reverse(s); k1 = k2; }
                samples.Add(s); st.Add(closedRails && k1 == rs ? 0 : k1);
            }
            var order = Enumerable.Range(0, st.Count).OrderBy(i => st[i]).ToArray();
            var sts = order.Select(i => st[i]).ToArray();
            var local = new List<Vector3d[]>();
            foreach (int oi in order)
            {
                var s = samples[oi];
                Frame(st[oi], s[0], s[ss], out var X, out var Y, out var Z, out double L);
                double inv = L > 1e-12 ? 1 / L : 0;
                local.Add(s.Select(q =>
                {
                    var d = SrfMath.Sub(q, s[0]);
                    return new Vector3d(SrfMath.Dot(d, X) * inv, SrfMath.Dot(d, Y) * (maintainHeight ? 1 : inv), SrfMath.Dot(d, Z) * inv);
                }).ToArray());
            }
            var rows = new List<Point3d[]>();
            for (int k = 0; k <= rs; k++)
            {
                if (closedRails && k == rs) { rows.Add(rows[0]); break; }
                var (a, b, w) = Blend(k, sts, closedRails, rs);
                Frame(k, A[k], Bp[k], out var X, out var Y, out var Z, out double L);
                var row = new Point3d[ss + 1];
                for (int i = 0; i <= ss; i++)
                {
                    var la = local[a][i]; var lb = local[b][i];
                    double x = la.X + (lb.X - la.X) * w, y = la.Y + (lb.Y - la.Y) * w, z = la.Z + (lb.Z - la.Z) * w;
                    row[i] = SrfMath.Add(A[k], SrfMath.Add(SrfMath.Add(SrfMath.Mul(X, x * L), SrfMath.Mul(Y, y * (maintainHeight ? 1 : L))), SrfMath.Mul(Z, z * L)));
                }
                row[0] = A[k]; row[ss] = Bp[k];
                rows.Add(row);
            }
            var brep = new Brep();
            brep.AddFace(GridBuild.FromRows<NurbsSurface>(rows));
            return new[] { brep };
        }

        // ---------------------------------------------------------------- pipes

        const int PipeSegs = 64, PipeCapRings = 8;

        public static Brep[] CreatePipe(Curve rail, double radius, bool localBlending, PipeCapMode cap, bool fitRail,
            double absoluteTolerance, double angleToleranceRadians)
            => CreatePipe(rail, new[] { 0.0 }, new[] { radius }, localBlending, cap, fitRail, absoluteTolerance, angleToleranceRadians);

        /// <summary>Radii given at normalised parameters (0..1) along the rail, linear between them.</summary>
        public static Brep[] CreatePipe(Curve rail, IEnumerable<double> railRadiiParameters, IEnumerable<double> radii,
            bool localBlending, PipeCapMode cap, bool fitRail, double absoluteTolerance, double angleToleranceRadians)
        {
            if (rail == null || railRadiiParameters == null || radii == null) return new Brep[0];
            var ts = railRadiiParameters.ToArray(); var rr = radii.ToArray();
            int m = Math.Min(ts.Length, rr.Length);
            if (m == 0 || rr.Take(m).Any(r => !(r > 0))) return new Brep[0];
            var pairs = Enumerable.Range(0, m).Select(i => (t: ts[i], r: rr[i])).OrderBy(p => p.t).ToArray();
            double RadiusAt(double t)
            {
                if (t <= pairs[0].t) return pairs[0].r;
                for (int i = 0; i < pairs.Length - 1; i++)
                    if (t <= pairs[i + 1].t)
                    {
                        double d = pairs[i + 1].t - pairs[i].t;
                        return d <= 0 ? pairs[i + 1].r : pairs[i].r + (pairs[i + 1].r - pairs[i].r) * (t - pairs[i].t) / d;
                    }
                return pairs[pairs.Length - 1].r;
            }
            bool closedRail = rail.IsClosed;
            int rs = GridBuild.Segs(rail);
            var R = GridBuild.Sample(rail, rs);
            Frames(R, closedRail, out var T, out var N, out var B);
            Point3d[] Ring(Point3d c, Vector3d n, Vector3d b, double r)
            {
                var ring = new Point3d[PipeSegs + 1];
                for (int i = 0; i < PipeSegs; i++)
                {
                    double a = 2 * Math.PI * i / PipeSegs;
                    ring[i] = SrfMath.Add(c, SrfMath.Add(SrfMath.Mul(n, r * Math.Cos(a)), SrfMath.Mul(b, r * Math.Sin(a))));
                }
                ring[PipeSegs] = ring[0];
                return ring;
            }
            var rows = new List<Point3d[]>();
            for (int k = 0; k <= rs; k++)
            {
                if (closedRail && k == rs) { rows.Add(rows[0]); break; }
                // Radius is always interpolated linearly between the given parameters, which
                // matches Rhino only when localBlending is false; localBlending, fitRail and both
                // tolerances are ignored by this stub.
                rows.Add(Ring(R[k], N[k], B[k], RadiusAt((double)k / rs)));
            }
            if (!closedRail && cap != PipeCapMode.None)
            {
                var startRows = CapRows(R[0], SrfMath.Mul(T[0], -1), N[0], B[0], RadiusAt(0), cap, Ring);
                var endRows = CapRows(R[rs], T[rs], N[rs], B[rs], RadiusAt(1), cap, Ring);
                startRows.Reverse();
                rows = startRows.Concat(rows).Concat(endRows).ToList();
            }
            var brep = new Brep();
            brep.AddFace(GridBuild.FromRows<NurbsSurface>(rows));
            return new[] { brep };
        }

        /// <summary>Rings beyond an open pipe end, out to a single point: flat (a disc) or round (a half sphere).</summary>
        static List<Point3d[]> CapRows(Point3d c, Vector3d outward, Vector3d n, Vector3d b, double r, PipeCapMode cap,
            Func<Point3d, Vector3d, Vector3d, double, Point3d[]> ring)
        {
            var rows = new List<Point3d[]>();
            for (int q = 1; q <= PipeCapRings; q++)
            {
                if (q == PipeCapRings)
                {
                    var tip = cap == PipeCapMode.Round ? SrfMath.Add(c, SrfMath.Mul(outward, r)) : c;
                    rows.Add(Enumerable.Repeat(tip, PipeSegs + 1).ToArray());
                    break;
                }
                if (cap == PipeCapMode.Round)
                {
                    double phi = 0.5 * Math.PI * q / PipeCapRings;
                    rows.Add(ring(SrfMath.Add(c, SrfMath.Mul(outward, r * Math.Sin(phi))), n, b, r * Math.Cos(phi)));
                }
                else rows.Add(ring(c, n, b, r * (1 - (double)q / PipeCapRings)));
            }
            return rows;
        }
    }
}
