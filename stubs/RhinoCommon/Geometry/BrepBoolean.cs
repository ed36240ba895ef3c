// Part of the plain stand-in for Rhino's SDK (RhinoCommon): brep booleans, joins and planar caps.
// Approximate, with no CSG kernel: a boolean classifies whole grid cells of one operand as inside or outside
// the other (ray parity along the three axes against the other's triangles, majority of the three), tested a
// little to either side of the cell: a cell on the other's surface (coincident faces) is classified by the side
// that matters (a difference's kept operand: its inner side; the cutter and a union: the outer side); no cell
// is cut, so the seam between the two operands' kept cells is jagged at cell size and the result is marked
// closed when both operands were closed. Pieces are the connected groups of kept cells (cells of one operand
// sharing a point; cells of the two operands whose open edges lie within a cell of each other). A join snaps
// the open boundary points of one brep onto those of another within half an edge length; a planar cap is
// a fan of rings from the centroid of each open planar boundary loop.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    /// <summary>The kept grid cells of a brep with quantised point ids.</summary>
    internal sealed class CellSoup
    {
        internal readonly Brep Brep;
        internal readonly List<(int face, int cell)> Cells = new List<(int, int)>();
        internal readonly List<Point3d> Corners = new List<Point3d>();   // 4 per cell: 00, 10, 11, 01
        internal readonly List<int> Ids = new List<int>();               // 4 per cell
        internal readonly List<Point3d> IdPoint = new List<Point3d>();
        readonly Dictionary<(long, long, long), int> idOf = new Dictionary<(long, long, long), int>();
        const double Q = 1e6;

        internal static (long, long, long) Key(Point3d p) =>
            ((long)Math.Round(p.X * Q), (long)Math.Round(p.Y * Q), (long)Math.Round(p.Z * Q));

        internal int Id(Point3d p)
        {
            var k = Key(p);
            if (!idOf.TryGetValue(k, out int id)) { id = IdPoint.Count; idOf[k] = id; IdPoint.Add(p); }
            return id;
        }

        internal CellSoup(Brep b)
        {
            Brep = b;
            for (int fi = 0; fi < b.Faces.Count; fi++)
            {
                var f = b.Faces[fi];
                for (int j = 0; j < f.Nv - 1; j++)
                    for (int i = 0; i < f.Nu - 1; i++)
                    {
                        int c = i + (f.Nu - 1) * j;
                        if (!f.Kept(c)) continue;
                        Cells.Add((fi, c));
                        foreach (var p in new[] { f.P(i, j), f.P(i + 1, j), f.P(i + 1, j + 1), f.P(i, j + 1) })
                        { Corners.Add(p); Ids.Add(Id(p)); }
                    }
            }
        }

        internal int Count => Cells.Count;
        internal Point3d Center(int c) => SrfMath.Centroid4(Corners[4 * c], Corners[4 * c + 1], Corners[4 * c + 2], Corners[4 * c + 3]);

        internal double Size(int c)
        {
            double s = 0;
            for (int e = 0; e < 4; e++) s = Math.Max(s, SrfMath.Dist(Corners[4 * c + e], Corners[4 * c + (e + 1) % 4]));
            return s;
        }

        /// <summary>Edge use counts among the cells selected (all when sel is null).</summary>
        internal Dictionary<(int, int), int> EdgeUse(bool[] sel)
        {
            var use = new Dictionary<(int, int), int>();
            for (int c = 0; c < Count; c++)
            {
                if (sel != null && !sel[c]) continue;
                for (int e = 0; e < 4; e++)
                {
                    int a = Ids[4 * c + e], b = Ids[4 * c + (e + 1) % 4];
                    if (a == b) continue;
                    var k = a < b ? (a, b) : (b, a);
                    use.TryGetValue(k, out int n); use[k] = n + 1;
                }
            }
            return use;
        }

        internal int NakedEdgeCount() => EdgeUse(null).Count(kv => kv.Value == 1);

        /// <summary>Open edges of the selected cells: (cell, midpoint, length).</summary>
        internal List<(int cell, Point3d mid, double len)> NakedEdges(bool[] sel)
        {
            var use = EdgeUse(sel);
            var res = new List<(int, Point3d, double)>();
            for (int c = 0; c < Count; c++)
            {
                if (sel != null && !sel[c]) continue;
                for (int e = 0; e < 4; e++)
                {
                    int a = Ids[4 * c + e], b = Ids[4 * c + (e + 1) % 4];
                    if (a == b) continue;
                    if (use[a < b ? (a, b) : (b, a)] != 1) continue;
                    Point3d pa = IdPoint[a], pb = IdPoint[b];
                    res.Add((c, SrfMath.Mid(pa, pb), SrfMath.Dist(pa, pb)));
                }
            }
            return res;
        }

        /// <summary>Closed loops of open edges, as point-id lists (first id repeated at the end).</summary>
        internal List<List<int>> NakedLoops(out bool openChains)
        {
            openChains = false;
            var adj = new Dictionary<int, List<int>>();
            foreach (var kv in EdgeUse(null))
            {
                if (kv.Value != 1) continue;
                var (a, b) = kv.Key;
                if (!adj.TryGetValue(a, out var la)) adj[a] = la = new List<int>();
                if (!adj.TryGetValue(b, out var lb)) adj[b] = lb = new List<int>();
                la.Add(b); lb.Add(a);
            }
            var usedEdge = new HashSet<(int, int)>();
            var loops = new List<List<int>>();
            foreach (var start in adj.Keys.OrderBy(k => k))
            {
                foreach (var first in adj[start])
                {
                    var e0 = start < first ? (start, first) : (first, start);
                    if (usedEdge.Contains(e0)) continue;
                    var loop = new List<int> { start };
                    int prev = start, cur = first; usedEdge.Add(e0);
                    bool closedLoop = false;
                    while (true)
                    {
                        loop.Add(cur);
                        if (cur == start) { closedLoop = true; break; }
                        int next = -1;
                        foreach (var x in adj[cur])
                        {
                            var e = cur < x ? (cur, x) : (x, cur);
                            if (!usedEdge.Contains(e)) { next = x; usedEdge.Add(e); break; }
                        }
                        if (next < 0) break;
                        prev = cur; cur = next;
                    }
                    if (closedLoop && loop.Count >= 4) loops.Add(loop); else openChains = true;
                }
            }
            return loops;
        }
    }

    /// <summary>Inside test by ray parity along +X, +Y and +Z against a brep's triangles (binned per axis).</summary>
    internal sealed class InsideTester
    {
        readonly double[] tri; readonly int nt;
        readonly BoxAcc box;
        readonly int G;
        readonly List<int>[][] bins = new List<int>[3][];
        readonly double[] lo = new double[3], hi = new double[3];

        internal InsideTester(CellSoup s)
        {
            var t = new List<double>();
            for (int c = 0; c < s.Count; c++)
            {
                Point3d a = s.Corners[4 * c], b = s.Corners[4 * c + 1], cc = s.Corners[4 * c + 2], d = s.Corners[4 * c + 3];
                AddTri(t, a, b, cc); AddTri(t, a, cc, d);
                box.Add(a); box.Add(b); box.Add(cc); box.Add(d);
            }
            tri = t.ToArray(); nt = tri.Length / 9;
            var bb = box.ToBox();
            lo[0] = bb.Min.X; lo[1] = bb.Min.Y; lo[2] = bb.Min.Z; hi[0] = bb.Max.X; hi[1] = bb.Max.Y; hi[2] = bb.Max.Z;
            G = Math.Max(1, Math.Min(128, (int)Math.Sqrt(nt / 2.0)));
            for (int ax = 0; ax < 3; ax++)
            {
                var grid = new List<int>[G * G];
                int ua = (ax + 1) % 3, va = (ax + 2) % 3;
                for (int k = 0; k < nt; k++)
                {
                    double umin = double.MaxValue, umax = double.MinValue, vmin = double.MaxValue, vmax = double.MinValue;
                    for (int q = 0; q < 3; q++)
                    {
                        double u = tri[9 * k + 3 * q + ua], v = tri[9 * k + 3 * q + va];
                        umin = Math.Min(umin, u); umax = Math.Max(umax, u); vmin = Math.Min(vmin, v); vmax = Math.Max(vmax, v);
                    }
                    int i0 = Bin(umin, ua), i1 = Bin(umax, ua), j0 = Bin(vmin, va), j1 = Bin(vmax, va);
                    for (int j = j0; j <= j1; j++)
                        for (int i = i0; i <= i1; i++)
                            (grid[i + G * j] ??= new List<int>()).Add(k);
                }
                bins[ax] = grid;
            }
        }

        static void AddTri(List<double> t, Point3d a, Point3d b, Point3d c)
        {
            if (SrfMath.Len(SrfMath.Cross(SrfMath.Sub(b, a), SrfMath.Sub(c, a))) < 1e-24) return;
            t.Add(a.X); t.Add(a.Y); t.Add(a.Z); t.Add(b.X); t.Add(b.Y); t.Add(b.Z); t.Add(c.X); t.Add(c.Y); t.Add(c.Z);
        }

        int Bin(double x, int axis)
        {
            double w = hi[axis] - lo[axis];
            if (w <= 0) return 0;
            int i = (int)((x - lo[axis]) / w * G);
            return i < 0 ? 0 : i >= G ? G - 1 : i;
        }

        internal bool InBox(Point3d p) =>
            p.X >= lo[0] && p.X <= hi[0] && p.Y >= lo[1] && p.Y <= hi[1] && p.Z >= lo[2] && p.Z <= hi[2];

        internal bool Inside(Point3d p)
        {
            if (nt == 0 || !InBox(p)) return false;
            double scale = Math.Max(1e-3, Math.Max(hi[0] - lo[0], Math.Max(hi[1] - lo[1], hi[2] - lo[2])));
            double[] q = { p.X + 1.23e-7 * scale, p.Y + 2.71e-7 * scale, p.Z + 3.14e-7 * scale };
            int votes = 0;
            for (int ax = 0; ax < 3; ax++) if (Parity(q, ax)) votes++;
            return votes >= 2;
        }

        bool Parity(double[] q, int ax)
        {
            int ua = (ax + 1) % 3, va = (ax + 2) % 3;
            var list = bins[ax][Bin(q[ua], ua) + G * Bin(q[va], va)];
            if (list == null) return false;
            double pu = q[ua], pv = q[va], pa = q[ax];
            int hits = 0;
            foreach (int k in list)
            {
                int o = 9 * k;
                double au = tri[o + ua], av = tri[o + va], bu = tri[o + 3 + ua], bv = tri[o + 3 + va], cu = tri[o + 6 + ua], cv = tri[o + 6 + va];
                double d = (bv - cv) * (au - cu) + (cu - bu) * (av - cv);
                if (Math.Abs(d) < 1e-300) continue;
                double l1 = ((bv - cv) * (pu - cu) + (cu - bu) * (pv - cv)) / d;
                double l2 = ((cv - av) * (pu - cu) + (au - cu) * (pv - cv)) / d;
                double l3 = 1 - l1 - l2;
                if (l1 < 0 || l2 < 0 || l3 < 0) continue;
                double h = l1 * tri[o + ax] + l2 * tri[o + 3 + ax] + l3 * tri[o + 6 + ax];
                if (h > pa) hits++;
            }
            return (hits & 1) == 1;
        }
    }

    public partial class Brep
    {
        // ---------------------------------------------------------------- booleans

        static bool Usable(Brep b) => b != null && b.Faces.Count > 0;

        /// <summary>inside[c] for each cell of s, against t (only cells in t's box are tested).</summary>
        static bool[] Classify(CellSoup s, InsideTester own, InsideTester t)
        {
            var r = new bool[s.Count];
            for (int c = 0; c < s.Count; c++) r[c] = InsideOther(s, own, c, t, true);
            return r;
        }

        /// <summary>Whether cell c of s is inside the other solid, tested just off the cell on both sides; when the
        /// two disagree (the cell lies on the other's surface), the answer on the cell's inner (or outer) side.</summary>
        static bool InsideOther(CellSoup s, InsideTester own, int c, InsideTester other, bool innerSide)
        {
            var p = s.Center(c);
            Point3d c0 = s.Corners[4 * c], c1 = s.Corners[4 * c + 1], c2 = s.Corners[4 * c + 2], c3 = s.Corners[4 * c + 3];
            var n = SrfMath.Cross(SrfMath.Sub(c2, c0), SrfMath.Sub(c3, c1));
            if (SrfMath.Len(n) < 1e-24) return other.Inside(p);
            n = SrfMath.Mul(SrfMath.Unit(n), 0.01 * s.Size(c));
            Point3d a = SrfMath.Add(p, n), b = SrfMath.Add(p, SrfMath.Mul(n, -1));
            bool ia = other.Inside(a), ib = other.Inside(b);
            if (ia == ib) return ia;
            bool aIn = own.Inside(a), bIn = own.Inside(b);
            if (aIn == bIn) return other.Inside(p);
            return aIn == innerSide ? ia : ib;
        }

        /// <summary>Pieces made of the selected cells of the operands (flipped where asked).</summary>
        static List<Brep> Assemble(List<CellSoup> ops, List<bool[]> keep, List<bool> flip, bool solid)
        {
            int n = ops.Count;
            var offset = new int[n + 1];
            for (int i = 0; i < n; i++) offset[i + 1] = offset[i] + ops[i].Count;
            var parent = new int[offset[n]];
            for (int i = 0; i < parent.Length; i++) parent[i] = i;
            int Find(int x) { while (parent[x] != x) { parent[x] = parent[parent[x]]; x = parent[x]; } return x; }
            void Union(int a, int b) { a = Find(a); b = Find(b); if (a != b) parent[a] = b; }
            // within an operand: cells sharing a point
            for (int i = 0; i < n; i++)
            {
                var firstCell = new Dictionary<int, int>();
                for (int c = 0; c < ops[i].Count; c++)
                {
                    if (!keep[i][c]) continue;
                    for (int e = 0; e < 4; e++)
                    {
                        int id = ops[i].Ids[4 * c + e];
                        if (firstCell.TryGetValue(id, out int o)) Union(offset[i] + c, offset[i] + o); else firstCell[id] = c;
                    }
                }
            }
            // across operands: open edges within a cell of each other
            var naked = Enumerable.Range(0, n).Select(i => ops[i].NakedEdges(keep[i])).ToList();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    var ej = naked[j];
                    if (ej.Count == 0) continue;
                    double maxLenJ = ej.Max(x => x.len);
                    var bins = new Dictionary<(long, long, long), List<int>>();
                    double h = Math.Max(1e-9, 2 * maxLenJ);
                    (long, long, long) K(Point3d p) => ((long)Math.Floor(p.X / h), (long)Math.Floor(p.Y / h), (long)Math.Floor(p.Z / h));
                    for (int k = 0; k < ej.Count; k++)
                    {
                        var key = K(ej[k].mid);
                        if (!bins.TryGetValue(key, out var l)) bins[key] = l = new List<int>();
                        l.Add(k);
                    }
                    foreach (var ea in naked[i])
                    {
                        if (ea.len > maxLenJ * 4) { } // still searched in the neighbouring bins only
                        var (bx, by, bz) = K(ea.mid);
                        int reach = (int)Math.Ceiling((ea.len + maxLenJ) / h);
                        for (long dx = -reach; dx <= reach; dx++)
                            for (long dy = -reach; dy <= reach; dy++)
                                for (long dz = -reach; dz <= reach; dz++)
                                {
                                    if (!bins.TryGetValue((bx + dx, by + dy, bz + dz), out var l)) continue;
                                    foreach (int k in l)
                                        if (SrfMath.Dist(ea.mid, ej[k].mid) <= ea.len + ej[k].len)
                                            Union(offset[i] + ea.cell, offset[j] + ej[k].cell);
                                }
                    }
                }
            // group
            var groups = new Dictionary<int, List<int>>();
            var order = new List<int>();
            for (int i = 0; i < n; i++)
                for (int c = 0; c < ops[i].Count; c++)
                {
                    if (!keep[i][c]) continue;
                    int r = Find(offset[i] + c);
                    if (!groups.TryGetValue(r, out var l)) { groups[r] = l = new List<int>(); order.Add(r); }
                    l.Add(offset[i] + c);
                }
            var result = new List<Brep>();
            foreach (var r in order)
            {
                var b = new Brep { SolidHint = solid };
                var members = groups[r];
                for (int i = 0; i < n; i++)
                {
                    var src = ops[i].Brep;
                    var masks = new Dictionary<int, bool[]>();
                    foreach (var g in members)
                    {
                        if (g < offset[i] || g >= offset[i + 1]) continue;
                        var (fi, cell) = ops[i].Cells[g - offset[i]];
                        if (!masks.TryGetValue(fi, out var m))
                        {
                            m = new bool[src.Faces[fi].CellCount];
                            for (int q = 0; q < m.Length; q++) m[q] = true;
                            masks[fi] = m;
                        }
                        m[cell] = false;
                    }
                    foreach (var fi in masks.Keys.OrderBy(x => x))
                    {
                        var f = b.AddFace(src.Faces[fi]);
                        f.Removed = masks[fi].All(x => !x) ? null : masks[fi];
                        if (flip[i]) f.ReverseU();
                    }
                }
                result.Add(b);
            }
            return result;
        }

        static bool[] All(int n, bool v) { var r = new bool[n]; for (int i = 0; i < n; i++) r[i] = v; return r; }

        /// <summary>
        /// Unlike RhinoCommon, whose booleans intersect the breps and trim faces along the
        /// intersection curves within the given tolerance, this stub ignores tolerance and keeps or
        /// drops whole grid cells. The seam between the operands is therefore jagged at cell size,
        /// and no face is trimmed.
        /// </summary>
        public static Brep[] CreateBooleanUnion(IEnumerable<Brep> breps, double tolerance)
        {
            var list = breps?.Where(Usable).ToList();
            if (list == null || list.Count == 0) return null;
            if (list.Count == 1) return new[] { list[0].DuplicateBrep() };
            if (!list.All(b => b.IsSolid)) return JoinBreps(list, tolerance);
            var (soups, testers) = Soups(list);
            var keep = new List<bool[]>();
            for (int i = 0; i < soups.Count; i++)
            {
                var k = All(soups[i].Count, true);
                for (int c = 0; c < soups[i].Count; c++)
                {
                    for (int j = 0; j < soups.Count && k[c]; j++)
                        if (j != i && InsideOther(soups[i], testers[i], c, testers[j], false)) k[c] = false;
                }
                keep.Add(k);
            }
            var res = Assemble(soups, keep, soups.Select(_ => false).ToList(), true);
            return res.Count == 0 ? null : res.ToArray();
        }

        /// <summary>Each brep's cells, and the inside test against them.</summary>
        static (List<CellSoup>, List<InsideTester>) Soups(List<Brep> breps)
        {
            var soups = breps.Select(b => new CellSoup(b)).ToList();
            return (soups, soups.Select(s => new InsideTester(s)).ToList());
        }

        public static Brep[] CreateBooleanDifference(Brep firstBrep, Brep secondBrep, double tolerance)
        {
            if (!Usable(firstBrep) || !Usable(secondBrep)) return null;
            return CreateBooleanDifference(new[] { firstBrep }, new[] { secondBrep }, tolerance);
        }

        /// <summary>
        /// Tolerance is ignored here, unlike RhinoCommon, which uses it for the intersection. Cells
        /// of both operands are kept or dropped whole rather than cut along an intersection curve.
        /// </summary>
        public static Brep[] CreateBooleanDifference(IEnumerable<Brep> firstSet, IEnumerable<Brep> secondSet, double tolerance)
        {
            var A = firstSet?.Where(Usable).ToList(); var B = secondSet?.Where(Usable).ToList();
            if (A == null || B == null || A.Count == 0) return null;
            var result = new List<Brep>();
            var (bs, bt) = Soups(B);
            foreach (var a in A) result.AddRange(Difference(a, bs, bt));
            return result.ToArray();
        }

        static List<Brep> Difference(Brep a, List<CellSoup> bs, List<InsideTester> bt)
        {
            var sa = new CellSoup(a); var ta = new InsideTester(sa);
            var keepA = All(sa.Count, true);
            for (int c = 0; c < sa.Count; c++)
                foreach (var t in bt) if (InsideOther(sa, ta, c, t, true)) { keepA[c] = false; break; }
            var ops = new List<CellSoup> { sa }; var keep = new List<bool[]> { keepA }; var flip = new List<bool> { false };
            for (int j = 0; j < bs.Count; j++)
            {
                var k = new bool[bs[j].Count];
                for (int c = 0; c < k.Length; c++)
                {
                    k[c] = InsideOther(bs[j], bt[j], c, ta, false);
                    for (int o = 0; o < bs.Count && k[c]; o++) if (o != j && InsideOther(bs[j], bt[j], c, bt[o], false)) k[c] = false;
                }
                ops.Add(bs[j]); keep.Add(k); flip.Add(true);
            }
            bool solid = a.IsSolid && bs.All(s => s.Brep.IsSolid);
            return Assemble(ops, keep, flip, solid);
        }

        /// <summary>
        /// Tolerance is ignored here, unlike RhinoCommon, which uses it for the intersection. The
        /// result is built from whole kept cells of both operands, not from trimmed faces.
        /// </summary>
        public static Brep[] CreateBooleanIntersection(IEnumerable<Brep> firstSet, IEnumerable<Brep> secondSet, double tolerance)
        {
            var A = firstSet?.Where(Usable).ToList(); var B = secondSet?.Where(Usable).ToList();
            if (A == null || B == null || A.Count == 0 || B.Count == 0) return null;
            var (bs, bt) = Soups(B);
            var result = new List<Brep>();
            foreach (var a in A)
            {
                var sa = new CellSoup(a); var ta = new InsideTester(sa);
                for (int j = 0; j < bs.Count; j++) result.AddRange(Intersection(sa, ta, bs[j], bt[j]));
            }
            return result.ToArray();
        }

        static List<Brep> Intersection(CellSoup sa, InsideTester ta, CellSoup sb, InsideTester tb)
        {
            var ka = Classify(sa, ta, tb); var kb = Classify(sb, tb, ta);
            return Assemble(new List<CellSoup> { sa, sb }, new List<bool[]> { ka, kb }, new List<bool> { false, false },
                sa.Brep.IsSolid && sb.Brep.IsSolid);
        }

        /// <summary>The pieces of each first brep cut by the second: its parts inside, then its parts outside.</summary>
        public static Brep[] CreateBooleanSplit(Brep firstBrep, Brep secondBrep, double tolerance)
        {
            if (!Usable(firstBrep) || !Usable(secondBrep)) return null;
            return CreateBooleanSplit(new[] { firstBrep }, new[] { secondBrep }, tolerance);
        }

        /// <summary>
        /// Tolerance is ignored here, unlike RhinoCommon, where it governs the intersection. Pieces
        /// are assembled from whole grid cells, so their cut edges follow cell boundaries rather
        /// than the true intersection curve.
        /// </summary>
        public static Brep[] CreateBooleanSplit(IEnumerable<Brep> firstSet, IEnumerable<Brep> secondSet, double tolerance)
        {
            var A = firstSet?.Where(Usable).ToList(); var B = secondSet?.Where(Usable).ToList();
            if (A == null || B == null || A.Count == 0) return null;
            var (bs, bt) = Soups(B);
            var result = new List<Brep>();
            foreach (var a in A)
            {
                var sa = new CellSoup(a); var ta = new InsideTester(sa);
                for (int j = 0; j < bs.Count; j++) result.AddRange(Intersection(sa, ta, bs[j], bt[j]));
                result.AddRange(Difference(a, bs, bt));
            }
            return result.ToArray();
        }

        // ---------------------------------------------------------------- joins

        /// <summary>Faces put together, one brep per connected group. Open boundary points of a later brep
        /// within half an edge of an earlier brep's open boundary points are moved onto them first.</summary>
        public static Brep[] JoinBreps(IEnumerable<Brep> brepsToJoin, double tolerance)
        {
            // Points may be moved by up to 0.45 of the shortest open edge at a point, even when
            // that exceeds tolerance. RhinoCommon instead joins only edges that already match
            // within tolerance.
            var list = brepsToJoin?.Where(Usable).Select(b => b.DuplicateBrep()).ToList();
            if (list == null || list.Count == 0) return new Brep[0];
            int n = list.Count;
            var parent = Enumerable.Range(0, n).ToArray();
            int Find(int x) { while (parent[x] != x) x = parent[x] = parent[parent[x]]; return x; }
            // open boundary points of each brep, with the shortest open edge at each
            List<(Point3d p, double len)> Boundary(Brep b)
            {
                var s = new CellSoup(b);
                var near = new Dictionary<int, double>();
                foreach (var kv in s.EdgeUse(null))
                {
                    if (kv.Value != 1) continue;
                    double l = SrfMath.Dist(s.IdPoint[kv.Key.Item1], s.IdPoint[kv.Key.Item2]);
                    foreach (var id in new[] { kv.Key.Item1, kv.Key.Item2 })
                        near[id] = near.TryGetValue(id, out var o) ? Math.Min(o, l) : l;
                }
                return near.Select(kv => (s.IdPoint[kv.Key], kv.Value)).ToList();
            }
            var bounds = list.Select(Boundary).ToList();
            for (int j = 1; j < n; j++)
                for (int i = 0; i < j; i++)
                {
                    var snap = new Dictionary<(long, long, long), Point3d>();
                    bool touch = false;
                    foreach (var (p, len) in bounds[j])
                    {
                        double lim = Math.Max(tolerance, 0.45 * len);
                        double bd = double.MaxValue; Point3d best = p;
                        foreach (var (q, lq) in bounds[i])
                        {
                            double d = SrfMath.Dist(p, q);
                            if (d < bd) { bd = d; best = q; }
                        }
                        if (bd <= lim) { touch = true; if (bd > 0) snap[CellSoup.Key(p)] = best; }
                    }
                    if (!touch) continue;
                    parent[Find(j)] = Find(i);
                    if (snap.Count == 0) continue;
                    foreach (var f in list[j].Faces)
                        for (int k = 0; k < f.Pts.Length; k++)
                            if (snap.TryGetValue(CellSoup.Key(f.Pts[k]), out var t)) f.Pts[k] = t;
                    bounds[j] = Boundary(list[j]);
                }
            var groups = new Dictionary<int, Brep>();
            var result = new List<Brep>();
            for (int i = 0; i < n; i++)
            {
                int r = Find(i);
                if (!groups.TryGetValue(r, out var b)) { groups[r] = b = new Brep(); result.Add(b); }
                foreach (var f in list[i].Faces) b.AddFace(f);
                if (list[i].SolidHint) b.SolidHint = true;
            }
            return result.ToArray();
        }

        // ---------------------------------------------------------------- caps

        /// <summary>Closes each open planar boundary loop with a planar face. Null when the brep has no open
        /// loop, or when a loop is not planar.</summary>
        public Brep CapPlanarHoles(double tolerance)
        {
            // Each cap is a fan-shaped grid face built from the loop's centroid rather than a
            // trimmed planar surface as in RhinoCommon.
            if (Faces.Count == 0 || SolidHint) return null;
            var s = new CellSoup(this);
            var loops = s.NakedLoops(out _);
            if (loops.Count == 0) return null;
            var caps = new List<NurbsSurface>();
            foreach (var loop in loops)
            {
                var pts = loop.Select(id => s.IdPoint[id]).ToArray();
                if (!Planar(pts, tolerance)) return null;
                caps.Add(GridBuild.PolarCap(pts));
            }
            var b = DuplicateBrep();
            foreach (var c in caps) b.AddFace(c);
            return b;
        }

        static bool Planar(Point3d[] loop, double tolerance)
        {
            int m = loop.Length - 1;
            double cx = 0, cy = 0, cz = 0;
            for (int i = 0; i < m; i++) { cx += loop[i].X; cy += loop[i].Y; cz += loop[i].Z; }
            var c = new Point3d(cx / m, cy / m, cz / m);
            // Newell's normal
            double nx = 0, ny = 0, nz = 0, size = 0;
            for (int i = 0; i < m; i++)
            {
                Point3d a = loop[i], b = loop[i + 1];
                nx += (a.Y - b.Y) * (a.Z + b.Z); ny += (a.Z - b.Z) * (a.X + b.X); nz += (a.X - b.X) * (a.Y + b.Y);
                size = Math.Max(size, SrfMath.Dist(a, c));
            }
            var n = new Vector3d(nx, ny, nz);
            if (SrfMath.Len(n) < 1e-30) return false;
            n = SrfMath.Unit(n);
            double lim = Math.Max(Math.Max(tolerance, 1e-9), 1e-6 * size);
            for (int i = 0; i < m; i++) if (Math.Abs(SrfMath.Dot(SrfMath.Sub(loop[i], c), n)) > lim) return false;
            return true;
        }
    }
}
