// Part of the plain stand-in for Rhino's SDK (RhinoCommon): brep splits, edge curves, closest points, offsets
// and moving a face. Approximate, and plain, like the booleans (BrepBoolean.cs): no face is cut.
// - Split by curves: the cutters are joined into closed loops (cutters left open are not used); each face is
//   first refined so its cells are at most an eighth of the loops' middle extent (up to 8 x 8 per cell); each
//   cell goes to the first loop around its centre (in that loop's plane), or to none; the pieces are the
//   connected groups of cells that went to the same loop, in the order of their first cell. Edges are jagged
//   at cell size.
// - Split by a brep: each cell goes to the side of the cutter its centre lies on (along the normal at its
//   closest point); two pieces, the side of the first cell first.
// - Edge curves are the closed loops of open cell edges: of the brep (naked) or of each face (all); a loop
//   stands in for the smooth curve of a cut, so it is degree 3 unless straight. Builders keep its points.
// - An offset brep moves each grid point along the normal of its cells; solid adds the original face first,
//   then the offset, then a wall along the grid's border (the mask is not followed).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public partial class Brep
    {
        // ---------------------------------------------------------------- splits

        public Brep[] Split(IEnumerable<Curve> cutters, double intersectionTolerance)
        {
            var loops = Curve.JoinCurves(cutters.Where(c => c != null), Math.Max(intersectionTolerance, 1e-6))
                .Where(c => c.IsClosed).Select(c => new LoopTest(c)).ToList();
            if (loops.Count == 0) return new Brep[0];
            var ext = new BoundingBox(loops.SelectMany(l => l.Curve.Pts)).Diagonal;
            var sides = new[] { ext.X, ext.Y, ext.Z }.OrderBy(x => x).ToArray();
            double cell = (sides[1] > 0 ? sides[1] : sides[2]) / 8;
            var result = new List<Brep>();
            foreach (var face in Faces)
            {
                var f = Refined(face, cell);
                var label = new int[f.CellCount];
                for (int j = 0; j < f.Nv - 1; j++)
                    for (int i = 0; i < f.Nu - 1; i++)
                    {
                        int c = i + (f.Nu - 1) * j;
                        var p = SrfMath.Centroid4(f.P(i, j), f.P(i + 1, j), f.P(i + 1, j + 1), f.P(i, j + 1));
                        label[c] = f.Kept(c) ? loops.FindIndex(l => l.Inside(p)) : -2;
                    }
                result.AddRange(Groups(f, label));
            }
            return result.ToArray();
        }

        public Brep[] Split(Brep cutter, double intersectionTolerance)
        {
            if (cutter == null || cutter.Faces.Count == 0) return new Brep[0];
            var masks = new List<bool[]>[] { new List<bool[]>(), new List<bool[]>() };   // removed, per side and face
            int first = -1;
            foreach (var f in Faces)
            {
                var m0 = new bool[f.CellCount]; var m1 = new bool[f.CellCount];
                for (int j = 0; j < f.Nv - 1; j++)
                    for (int i = 0; i < f.Nu - 1; i++)
                    {
                        int c = i + (f.Nu - 1) * j;
                        if (!f.Kept(c)) { m0[c] = m1[c] = true; continue; }
                        var p = SrfMath.Centroid4(f.P(i, j), f.P(i + 1, j), f.P(i + 1, j + 1), f.P(i, j + 1));
                        int side = SideOf(cutter, p);
                        if (first < 0) first = side;
                        (side == 0 ? m1 : m0)[c] = true;
                    }
                masks[0].Add(m0); masks[1].Add(m1);
            }
            var result = new List<Brep>();
            foreach (int side in first == 1 ? new[] { 1, 0 } : new[] { 0, 1 })
            {
                var b = new Brep();
                for (int k = 0; k < Faces.Count; k++)
                    if (masks[side][k].Any(r => !r)) b.AddFace(Faces[k]).Removed = masks[side][k];
                if (b.Faces.Count > 0) result.Add(b);
            }
            return result.ToArray();
        }

        /// <summary>0 behind the cutter (against the normal at the closest point), 1 in front.</summary>
        static int SideOf(Brep cutter, Point3d p)
        {
            double best = double.MaxValue, dot = 0;
            foreach (var f in cutter.Faces)
            {
                if (!f.ClosestPoint(p, out double u, out double v)) continue;
                var q = f.PointAt(u, v);
                double d = SrfMath.Dist(p, q);
                if (d < best) { best = d; dot = SrfMath.Dot(SrfMath.Sub(p, q), f.NormalAt(u, v)); }
            }
            return dot < 0 ? 0 : 1;
        }

        /// <summary>A copy of the face with each cell divided k x k, k so that cells are at most the given size.</summary>
        static Surface Refined(Surface f, double cell)
        {
            double size = 0;
            for (int j = 0; j < f.Nv; j++)
                for (int i = 0; i < f.Nu; i++)
                {
                    if (i + 1 < f.Nu) size = Math.Max(size, SrfMath.Dist(f.P(i, j), f.P(i + 1, j)));
                    if (j + 1 < f.Nv) size = Math.Max(size, SrfMath.Dist(f.P(i, j), f.P(i, j + 1)));
                }
            int k = cell > 0 ? Math.Max(1, Math.Min(8, (int)Math.Ceiling(size / cell - 1e-9))) : 1;
            var s = new NurbsSurface();
            s.CopyGridFrom(f);
            if (k == 1) return s;
            int nu = (f.Nu - 1) * k + 1, nv = (f.Nv - 1) * k + 1;
            var pts = new Point3d[nu * nv];
            for (int J = 0; J < nv; J++)
                for (int I = 0; I < nu; I++)
                {
                    int i = Math.Min(I / k, f.Nu - 2), j = Math.Min(J / k, f.Nv - 2);
                    pts[I + nu * J] = I % k == 0 && J % k == 0 ? f.P(I / k, J / k)
                        : SrfMath.Bilerp(f.P(i, j), f.P(i + 1, j), f.P(i + 1, j + 1), f.P(i, j + 1), (I - i * k) / (double)k, (J - j * k) / (double)k);
                }
            s.SetGrid(nu, nv, pts);
            if (f.Removed != null)
            {
                s.Removed = new bool[(nu - 1) * (nv - 1)];
                for (int J = 0; J < nv - 1; J++)
                    for (int I = 0; I < nu - 1; I++) s.Removed[I + (nu - 1) * J] = f.Removed[I / k + (f.Nu - 1) * (J / k)];
            }
            return s;
        }

        /// <summary>One brep per connected group of kept cells with the same label, in the order of their first cell.</summary>
        static IEnumerable<Brep> Groups(Surface f, int[] label)
        {
            int cu = f.Nu - 1, cv = f.Nv - 1;
            var seen = new bool[label.Length];
            for (int start = 0; start < label.Length; start++)
            {
                if (seen[start] || label[start] == -2) continue;
                var removed = Enumerable.Repeat(true, label.Length).ToArray();
                var stack = new Stack<int>();
                stack.Push(start); seen[start] = true;
                while (stack.Count > 0)
                {
                    int c = stack.Pop(); removed[c] = false;
                    int i = c % cu, j = c / cu;
                    foreach (var (ni, nj) in new[] { (i - 1, j), (i + 1, j), (i, j - 1), (i, j + 1) })
                    {
                        if (ni < 0 || nj < 0 || ni >= cu || nj >= cv) continue;
                        int n = ni + cu * nj;
                        if (!seen[n] && label[n] == label[start]) { seen[n] = true; stack.Push(n); }
                    }
                }
                var b = new Brep();
                b.AddFace(f).Removed = removed;
                yield return b;
            }
        }

        /// <summary>Point-in-loop test in the loop's own plane (even-odd).</summary>
        sealed class LoopTest
        {
            internal readonly Curve Curve;
            readonly Plane plane;
            readonly double[] xs, ys;

            internal LoopTest(Curve c)
            {
                Curve = c;
                CurveMath.BestPlane(c.Pts, out Point3d o, out Vector3d n);
                plane = new Plane(o, n);
                xs = new double[c.Pts.Length]; ys = new double[c.Pts.Length];
                for (int k = 0; k < c.Pts.Length; k++) plane.ClosestParameter(c.Pts[k], out xs[k], out ys[k]);
            }

            internal bool Inside(Point3d p)
            {
                plane.ClosestParameter(p, out double x, out double y);
                bool inside = false;
                for (int a = 0, b = xs.Length - 1; a < xs.Length; b = a++)
                    if ((ys[a] > y) != (ys[b] > y) && x < xs[b] + (xs[a] - xs[b]) * (y - ys[b]) / (ys[a] - ys[b]))
                        inside = !inside;
                return inside;
            }
        }

        // ---------------------------------------------------------------- edges

        public Curve[] DuplicateEdgeCurves() => DuplicateEdgeCurves(false);

        public Curve[] DuplicateEdgeCurves(bool nakedOnly)
        {
            if (nakedOnly) return EdgeLoops(this).ToArray();
            var r = new List<Curve>();
            foreach (var f in Faces)
            {
                var b = new Brep();
                b.AddFace(f);
                r.AddRange(EdgeLoops(b));
            }
            return r.ToArray();
        }

        /// <summary>Outer loops, and inner ones: a loop whose box lies in another loop's box is inner.</summary>
        public Curve[] DuplicateNakedEdgeCurves(bool outer, bool inner)
        {
            var loops = EdgeLoops(this);
            var boxes = loops.Select(l => l.GetBoundingBox(true)).ToList();
            bool IsInner(int a) => boxes.Where((b, k) => k != a && b.Contains(boxes[a].Min) && b.Contains(boxes[a].Max)
                && b.Diagonal.Length > boxes[a].Diagonal.Length).Any();
            return loops.Where((l, k) => IsInner(k) ? inner : outer).ToArray();
        }

        static List<Curve> EdgeLoops(Brep b)
        {
            var s = new CellSoup(b);
            var r = new List<Curve>();
            foreach (var loop in s.NakedLoops(out _))
            {
                var pts = loop.Select(id => s.IdPoint[id]).ToList();
                int deg = CurveMath.BestPlane(pts, out _, out _) ? 3 : 1;
                var c = Curve.Make(pts, pts, deg, pts.Count - 1, null);
                c.KeepSamples = true;
                r.Add(c);
            }
            return r;
        }

        /// <summary>Normalised lengths where the curve's segments meet (a loft records them on its face).</summary>
        static double[] KinksOf(Curve c) =>
            c.Breaks.Where(k => k > 0 && k < c.Pts.Length - 1).Select(k => c.Cum[k] / c.Len).ToArray();

        // ---------------------------------------------------------------- closest point

        public Point3d ClosestPoint(Point3d testPoint)
        {
            Point3d best = Point3d.Unset; double bd = double.MaxValue;
            foreach (var f in Faces)
            {
                if (!f.ClosestPoint(testPoint, out double u, out double v)) continue;
                var q = f.PointAt(u, v);
                if (SrfMath.Dist(q, testPoint) < bd) { bd = SrfMath.Dist(q, testPoint); best = q; }
            }
            return best;
        }

        // ---------------------------------------------------------------- offsets

        public static Brep[] CreateOffsetBrep(Brep brep, double distance, bool solid, bool extend, double tolerance,
            out Brep[] outBlends, out Brep[] outWalls)
        {
            outBlends = new Brep[0]; outWalls = new Brep[0];
            if (brep == null || brep.Faces.Count == 0) return new Brep[0];
            var offsets = brep.Faces.Select(f => OffsetFace(f, distance)).ToList();
            var b = new Brep();
            if (solid) foreach (var f in brep.Faces) b.AddFace(f);
            foreach (var o in offsets) b.AddFace(o);
            if (solid)
                for (int k = 0; k < offsets.Count; k++)
                {
                    var f = brep.Faces[k];
                    var border = new List<(int, int)>();
                    for (int i = 0; i < f.Nu; i++) border.Add((i, 0));
                    for (int j = 1; j < f.Nv; j++) border.Add((f.Nu - 1, j));
                    for (int i = f.Nu - 2; i >= 0; i--) border.Add((i, f.Nv - 1));
                    for (int j = f.Nv - 2; j >= 0; j--) border.Add((0, j));
                    b.AddFace(GridBuild.FromRows<NurbsSurface>(new List<Point3d[]> {
                        border.Select(q => f.P(q.Item1, q.Item2)).ToArray(),
                        border.Select(q => offsets[k].P(q.Item1, q.Item2)).ToArray() }));
                }
            return new[] { b };
        }

        /// <summary>Each grid point moved by the distance along the mean normal of its cells.</summary>
        static Surface OffsetFace(Surface f, double distance)
        {
            var o = new NurbsSurface();
            o.CopyGridFrom(f);
            for (int j = 0; j < f.Nv; j++)
                for (int i = 0; i < f.Nu; i++)
                {
                    var n = new Vector3d(0, 0, 0);
                    for (int cj = Math.Max(0, j - 1); cj <= Math.Min(f.Nv - 2, j); cj++)
                        for (int ci = Math.Max(0, i - 1); ci <= Math.Min(f.Nu - 2, i); ci++)
                            n = SrfMath.Add(n, SrfMath.Unit(SrfMath.CellNormal(f.P(ci, cj), f.P(ci + 1, cj), f.P(ci + 1, cj + 1), f.P(ci, cj + 1))));
                    if (SrfMath.Len(n) < 1e-12) n = f.NormalAt(f.U0 + (f.U1 - f.U0) * i / Math.Max(1, f.Nu - 1), f.V0 + (f.V1 - f.V0) * j / Math.Max(1, f.Nv - 1));
                    o.Pts[i + f.Nu * j] = SrfMath.Add(f.P(i, j), SrfMath.Mul(SrfMath.Unit(n), distance));
                }
            return o;
        }

        /// <summary>Moves the named faces; points of other faces that lay on a moved point follow it.</summary>
        public bool TransformComponent(IEnumerable<ComponentIndex> components, Transform xform, double tolerance,
            double timeLimit, bool useMultipleThreads)
        {
            var moved = new Dictionary<(long, long, long), Point3d>();
            var faces = new HashSet<int>();
            foreach (var ci in components)
            {
                if (ci.ComponentIndexType != ComponentIndexType.BrepFace || ci.Index < 0 || ci.Index >= Faces.Count) continue;
                faces.Add(ci.Index);
                var f = Faces[ci.Index];
                for (int k = 0; k < f.Pts.Length; k++)
                {
                    var p = f.Pts[k]; p.Transform(xform);
                    moved[CellSoup.Key(f.Pts[k])] = p;
                    f.Pts[k] = p;
                }
            }
            for (int fi = 0; fi < Faces.Count; fi++)
            {
                if (faces.Contains(fi)) continue;
                var f = Faces[fi];
                for (int k = 0; k < f.Pts.Length; k++)
                    if (moved.TryGetValue(CellSoup.Key(f.Pts[k]), out var q)) f.Pts[k] = q;
            }
            return faces.Count > 0;
        }
    }
}
