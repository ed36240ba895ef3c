// Part of the plain stand-in for Rhino's SDK (RhinoCommon): breps, their faces and the enums of the brep
// builders. A brep is a list of faces; each face is a grid of points (see Surface.cs) with a mask of cut
// cells. Its mesh for output has two triangles per kept grid cell. Approximate: there are no edges, trims
// or loops as objects; closedness is found by matching the edges of the grid cells of all faces (points
// compared at 1e-6). Booleans, joins and caps are in BrepBoolean.cs, lofts, sweeps and pipes in BrepBuild.cs,
// splits, edge curves and offsets in Brep.Split.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    public enum LoftType { Normal = 0, Straight = 3 }
    public enum PipeCapMode { None = 0, Flat = 1, Round = 2 }
    public enum SweepFrame { Freeform = 0 }
    public enum SweepBlend { Local = 0, Global = 1 }
    public enum SweepMiter { None = 0 }
    public enum SweepRebuild { None = 0, Rebuild = 1, Refit = 2 }
    public enum ComponentIndexType { InvalidType = 0, BrepFace = 3 }

    /// <summary>Names one component (here only brep faces) of a piece of geometry.</summary>
    public struct ComponentIndex
    {
        public ComponentIndex(ComponentIndexType type, int index) { ComponentIndexType = type; Index = index; }
        public ComponentIndexType ComponentIndexType { get; }
        public int Index { get; }
    }

    /// <summary>A face of a brep: its own grid of points.</summary>
    public class BrepFace : Surface
    {
        internal Brep OwnerBrep;
        internal int FaceIndex;

        public ComponentIndex ComponentIndex() => new ComponentIndex(ComponentIndexType.BrepFace, FaceIndex);

        public override GeometryBase Duplicate()
        {
            var f = (BrepFace)base.Duplicate();
            f.OwnerBrep = null;
            return f;
        }

        internal override string Describe() => "brep face";
    }

    /// <summary>The faces of a brep.</summary>
    public class BrepFaceList : IEnumerable<BrepFace>
    {
        internal readonly List<BrepFace> List = new List<BrepFace>();
        readonly Brep owner;
        internal BrepFaceList(Brep owner) { this.owner = owner; }

        public int Count => List.Count;
        public BrepFace this[int index] => List[index];
        public IEnumerator<BrepFace> GetEnumerator() => List.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => List.GetEnumerator();

        internal BrepFace Add(Surface s)
        {
            var f = new BrepFace();
            f.CopyGridFrom(s);
            f.OwnerBrep = owner; f.FaceIndex = List.Count;
            List.Add(f);
            return f;
        }

        public void RemoveAt(int index)
        {
            List.RemoveAt(index);
            for (int i = 0; i < List.Count; i++) List[i].FaceIndex = i;
        }

        /// <summary>Splits each face at the kinks its loft recorded (where the segments of its first curve meet;
        /// the stand-in keeps no kink angles, so a straight polyline's vertices count too).</summary>
        public bool SplitKinkyFaces()
        {
            var old = new List<BrepFace>(List);
            List.Clear();
            foreach (var f in old)
            {
                var pieces = new List<Surface> { f };
                foreach (var u in f.Kinks ?? new double[0])
                {
                    var parts = pieces[pieces.Count - 1].Split(0, u);
                    if (parts.Length == 2) { pieces[pieces.Count - 1] = parts[0]; pieces.Add(parts[1]); }
                }
                foreach (var p in pieces) Add(p).Kinks = null;
            }
            return true;
        }
    }

    /// <summary>Boundary representation: a list of grid faces.</summary>
    public partial class Brep : GeometryBase
    {
        public Brep() { Faces = new BrepFaceList(this); }

        public BrepFaceList Faces { get; }

        /// <summary>Set on results of booleans between closed breps: their whole-cell cuts leave small gaps.</summary>
        internal bool SolidHint;

        /// <summary>Closed: every cell edge is shared by two cells (or the brep came from a boolean of solids).</summary>
        public bool IsSolid => Faces.Count > 0 && (SolidHint || new CellSoup(this).NakedEdgeCount() == 0);

        internal BrepFace AddFace(Surface s) => Faces.Add(s);

        public override BoundingBox GetBoundingBox(bool accurate)
        {
            var acc = new BoxAcc();
            foreach (var f in Faces) f.AddToBox(ref acc);
            return acc.ToBox();
        }

        public override bool Transform(Transform xform)
        {
            foreach (var f in Faces) f.Transform(xform);
            return true;
        }

        public override GeometryBase Duplicate() => DuplicateBrep();

        public Brep DuplicateBrep()
        {
            var b = new Brep { SolidHint = SolidHint };
            foreach (var f in Faces) b.AddFace(f);
            return b;
        }

        internal override string Describe()
        {
            int n = Faces.Count;
            bool closed = IsSolid;
            if (n == 1 && !closed) return "surface, 1 face";
            return "brep, " + (closed ? "closed" : "open") + ", " + n + (n == 1 ? " face" : " faces");
        }

        internal static Mesh FaceMesh(Surface f)
        {
            var m = new Mesh();
            var map = new int[f.Pts.Length];
            for (int k = 0; k < map.Length; k++) map[k] = -1;
            int V(int i, int j)
            {
                int k = i + f.Nu * j;
                if (map[k] < 0) map[k] = m.Vertices.Add(f.Pts[k]);
                return map[k];
            }
            for (int j = 0; j < f.Nv - 1; j++)
                for (int i = 0; i < f.Nu - 1; i++)
                {
                    if (!f.Kept(i + (f.Nu - 1) * j)) continue;
                    Point3d p00 = f.P(i, j), p10 = f.P(i + 1, j), p11 = f.P(i + 1, j + 1), p01 = f.P(i, j + 1);
                    if (SrfMath.Len(SrfMath.Cross(SrfMath.Sub(p10, p00), SrfMath.Sub(p11, p00))) > 1e-20)
                        m.Faces.AddFace(V(i, j), V(i + 1, j), V(i + 1, j + 1));
                    if (SrfMath.Len(SrfMath.Cross(SrfMath.Sub(p11, p00), SrfMath.Sub(p01, p00))) > 1e-20)
                        m.Faces.AddFace(V(i, j), V(i + 1, j + 1), V(i, j + 1));
                }
            m.RebuildNormals();
            return m;
        }

        /// <summary>A rectangle in the XY plane of corner0 (host command PlaneSrf): one face.</summary>
        internal static Brep CreatePlaneSurface(Point3d corner0, Point3d corner1)
        {
            double x0 = Math.Min(corner0.X, corner1.X), x1 = Math.Max(corner0.X, corner1.X);
            double y0 = Math.Min(corner0.Y, corner1.Y), y1 = Math.Max(corner0.Y, corner1.Y);
            double z = corner0.Z;
            double big = Math.Max(x1 - x0, y1 - y0), cell = big / 16;
            int nx = GridBuild.Divs(x1 - x0, cell, 1, 64), ny = GridBuild.Divs(y1 - y0, cell, 1, 64);
            var rows = new List<Point3d[]>();
            for (int j = 0; j <= ny; j++)
            {
                var r = new Point3d[nx + 1];
                for (int i = 0; i <= nx; i++) r[i] = new Point3d(Lin(x0, x1, i, nx), Lin(y0, y1, j, ny), z);
                rows.Add(r);
            }
            var b = new Brep();
            b.AddFace(GridBuild.FromRows<NurbsSurface>(rows));
            return b;
        }

        static double Lin(double a, double b, int i, int n) => i == 0 ? a : i == n ? b : a + (b - a) * i / n;

        /// <summary>A closed box of six faces (host command Box); faces share their edge points exactly.</summary>
        internal static Brep CreateFromBox(BoundingBox box)
        {
            double[] lo = { box.Min.X, box.Min.Y, box.Min.Z }, hi = { box.Max.X, box.Max.Y, box.Max.Z };
            double big = Math.Max(hi[0] - lo[0], Math.Max(hi[1] - lo[1], hi[2] - lo[2]));
            int[] n = new int[3];
            for (int a = 0; a < 3; a++) n[a] = GridBuild.Divs(hi[a] - lo[a], big / 16, 1, 64);
            var b = new Brep();
            // For each axis a and side (lo/hi): a face spanned by the two other axes, oriented outward.
            for (int a = 0; a < 3; a++)
                for (int side = 0; side < 2; side++)
                {
                    int ua = (a + 1) % 3, va = (a + 2) % 3;
                    if (side == 0) { int t = ua; ua = va; va = t; }
                    var rows = new List<Point3d[]>();
                    for (int j = 0; j <= n[va]; j++)
                    {
                        var r = new Point3d[n[ua] + 1];
                        for (int i = 0; i <= n[ua]; i++)
                        {
                            var c = new double[3];
                            c[a] = side == 0 ? lo[a] : hi[a];
                            c[ua] = Lin(lo[ua], hi[ua], i, n[ua]);
                            c[va] = Lin(lo[va], hi[va], j, n[va]);
                            r[i] = new Point3d(c[0], c[1], c[2]);
                        }
                        rows.Add(r);
                    }
                    b.AddFace(GridBuild.FromRows<NurbsSurface>(rows));
                }
            return b;
        }
    }
}
