// Part of the plain stand-in for Rhino's SDK (RhinoCommon): polygon meshes.
// Vertices are double-precision points; faces are triangles or quads (a triangle repeats its third index).
// Approximate: Weld merges coincident vertices whatever the angle; Unweld splits a vertex between groups of
// faces whose normals differ by more than the angle; CreateFromBrep gives one mesh per brep face with two
// triangles per kept grid cell, whatever the meshing parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public struct MeshFace
    {
        public MeshFace(int a, int b, int c) { A = a; B = b; C = c; D = c; }
        public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }
        public int A { get; set; }
        public int B { get; set; }
        public int C { get; set; }
        public int D { get; set; }
        public bool IsTriangle => C == D;
        public bool IsQuad => C != D;
        internal int[] Indices => IsTriangle ? new[] { A, B, C } : new[] { A, B, C, D };
        internal MeshFace Flipped => IsTriangle ? new MeshFace(A, C, B) : new MeshFace(A, D, C, B);
    }

    public class MeshVertexList : IEnumerable<Point3d>
    {
        internal readonly List<Point3d> List = new List<Point3d>();
        public int Count => List.Count;
        public int Add(double x, double y, double z) { List.Add(new Point3d(x, y, z)); return List.Count - 1; }
        public int Add(Point3d vertex) { List.Add(vertex); return List.Count - 1; }
        public Point3d Point3dAt(int index) => List[index];
        /// <summary>
        /// The indexer gives and takes Point3d here, unlike RhinoCommon, where it gives Point3f. In
        /// this stub it reads the same stored double-precision point as Point3dAt.
        /// </summary>
        public Point3d this[int index] { get => List[index]; set => List[index] = value; }
        public IEnumerator<Point3d> GetEnumerator() => List.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => List.GetEnumerator();
    }

    public class MeshFaceList : IEnumerable<MeshFace>
    {
        internal readonly List<MeshFace> List = new List<MeshFace>();
        public int Count => List.Count;
        public int AddFace(int vertex1, int vertex2, int vertex3) { List.Add(new MeshFace(vertex1, vertex2, vertex3)); return List.Count - 1; }
        public int AddFace(int vertex1, int vertex2, int vertex3, int vertex4) { List.Add(new MeshFace(vertex1, vertex2, vertex3, vertex4)); return List.Count - 1; }
        public IEnumerator<MeshFace> GetEnumerator() => List.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => List.GetEnumerator();
    }

    /// <summary>Meshing settings: taken and ignored (a brep's mesh is its grid cells).</summary>
    public class MeshingParameters
    {
        public static MeshingParameters QualityRenderMesh => new MeshingParameters();
    }

    public partial class Mesh : GeometryBase
    {
        public Mesh() { }

        public MeshVertexList Vertices { get; } = new MeshVertexList();
        public MeshFaceList Faces { get; } = new MeshFaceList();
        /// <summary>Vertex normals, filled by RebuildNormals.</summary>
        internal readonly List<Vector3d> Normals = new List<Vector3d>();

        public void Append(Mesh other)
        {
            if (other == null) return;
            int off = Vertices.Count;
            Vertices.List.AddRange(other.Vertices.List);
            foreach (var f in other.Faces.List) Faces.List.Add(new MeshFace(f.A + off, f.B + off, f.C + off, f.D + off));
            RebuildNormals();
        }

        Vector3d FaceNormal(MeshFace f)
        {
            var v = Vertices.List;
            var n = f.IsTriangle
                ? SrfMath.Cross(SrfMath.Sub(v[f.B], v[f.A]), SrfMath.Sub(v[f.C], v[f.A]))
                : SrfMath.Cross(SrfMath.Sub(v[f.C], v[f.A]), SrfMath.Sub(v[f.D], v[f.B]));
            return SrfMath.Unit(n);
        }

        public bool RebuildNormals()
        {
            Normals.Clear();
            var acc = new Vector3d[Vertices.Count];
            foreach (var f in Faces.List)
            {
                var n = FaceNormal(f);
                foreach (var i in f.Indices) acc[i] = SrfMath.Add(acc[i], n);
            }
            foreach (var a in acc) Normals.Add(SrfMath.Unit(a));
            return true;
        }

        /// <summary>Merges coincident vertices (the angle is not looked at).</summary>
        public bool Weld(double angleToleranceRadians)
        {
            var map = new int[Vertices.Count];
            var ids = new Dictionary<(long, long, long), int>();
            var pts = new List<Point3d>();
            for (int i = 0; i < map.Length; i++)
            {
                var k = CellSoup.Key(Vertices.List[i]);
                if (!ids.TryGetValue(k, out int id)) { id = pts.Count; ids[k] = id; pts.Add(Vertices.List[i]); }
                map[i] = id;
            }
            Vertices.List.Clear(); Vertices.List.AddRange(pts);
            for (int i = 0; i < Faces.Count; i++)
            {
                var f = Faces.List[i];
                Faces.List[i] = new MeshFace(map[f.A], map[f.B], map[f.C], map[f.D]);
            }
            RebuildNormals();
            return true;
        }

        /// <summary>Gives faces whose normals differ by more than the angle their own copies of shared vertices.</summary>
        public bool Unweld(double angleToleranceRadians, bool modifyNormals)
        {
            // modifyNormals is ignored here, and RebuildNormals at the end always averages face
            // normals at every vertex. In RhinoCommon, that flag decides whether the split
            // vertices on each side of an edge take the normal of the face they belong to.
            var normals = Faces.List.Select(FaceNormal).ToList();
            var byVertex = new Dictionary<int, List<int>>();
            for (int fi = 0; fi < Faces.Count; fi++)
                foreach (var i in Faces.List[fi].Indices.Distinct())
                {
                    if (!byVertex.TryGetValue(i, out var l)) byVertex[i] = l = new List<int>();
                    l.Add(fi);
                }
            double cosTol = Math.Cos(angleToleranceRadians);
            foreach (var kv in byVertex)
            {
                var groups = new List<(Vector3d n, List<int> faces)>();
                foreach (var fi in kv.Value)
                {
                    var g = groups.FirstOrDefault(x => SrfMath.Dot(x.n, normals[fi]) >= cosTol);
                    if (g.faces == null) groups.Add((normals[fi], new List<int> { fi })); else g.faces.Add(fi);
                }
                for (int gi = 1; gi < groups.Count; gi++)
                {
                    int nv = Vertices.Add(Vertices.List[kv.Key]);
                    foreach (var fi in groups[gi].faces)
                    {
                        var f = Faces.List[fi];
                        int R(int x) => x == kv.Key ? nv : x;
                        Faces.List[fi] = new MeshFace(R(f.A), R(f.B), R(f.C), R(f.D));
                    }
                }
            }
            RebuildNormals();
            return true;
        }

        /// <summary>Removes unused vertices and faces with repeated vertices.</summary>
        public bool Compact()
        {
            var faces = Faces.List.Where(f => f.Indices.Distinct().Count() == f.Indices.Length).ToList();
            var map = new Dictionary<int, int>();
            var pts = new List<Point3d>();
            int M(int i) { if (!map.TryGetValue(i, out int n)) { n = pts.Count; map[i] = n; pts.Add(Vertices.List[i]); } return n; }
            var nf = faces.Select(f => f.IsTriangle ? new MeshFace(M(f.A), M(f.B), M(f.C)) : new MeshFace(M(f.A), M(f.B), M(f.C), M(f.D))).ToList();
            Vertices.List.Clear(); Vertices.List.AddRange(pts);
            Faces.List.Clear(); Faces.List.AddRange(nf);
            RebuildNormals();
            return true;
        }

        /// <summary>Turns faces so neighbours agree in orientation (by shared vertex positions); returns the count turned.</summary>
        public int UnifyNormals()
        {
            int nf = Faces.Count, flipped = 0;
            var key = Vertices.List.Select(p => CellSoup.Key(p)).ToArray();
            var ids = new Dictionary<(long, long, long), int>();
            int Id(int v) { if (!ids.TryGetValue(key[v], out int id)) { id = ids.Count; ids[key[v]] = id; } return id; }
            var edgeFaces = new Dictionary<(int, int), List<int>>();
            IEnumerable<(int, int)> DirEdges(MeshFace f)
            {
                var ix = f.Indices;
                for (int e = 0; e < ix.Length; e++) yield return (Id(ix[e]), Id(ix[(e + 1) % ix.Length]));
            }
            for (int fi = 0; fi < nf; fi++)
                foreach (var (a, b) in DirEdges(Faces.List[fi]))
                {
                    if (a == b) continue;
                    var k = a < b ? (a, b) : (b, a);
                    if (!edgeFaces.TryGetValue(k, out var l)) edgeFaces[k] = l = new List<int>();
                    l.Add(fi);
                }
            var seen = new bool[nf];
            for (int s = 0; s < nf; s++)
            {
                if (seen[s]) continue;
                seen[s] = true;
                var queue = new Queue<int>(); queue.Enqueue(s);
                while (queue.Count > 0)
                {
                    int fi = queue.Dequeue();
                    foreach (var (a, b) in DirEdges(Faces.List[fi]))
                    {
                        if (a == b) continue;
                        foreach (var gi in edgeFaces[a < b ? (a, b) : (b, a)])
                        {
                            if (seen[gi]) continue;
                            seen[gi] = true;
                            // a consistent neighbour runs the shared edge the other way
                            if (DirEdges(Faces.List[gi]).Contains((a, b))) { Faces.List[gi] = Faces.List[gi].Flipped; flipped++; }
                            queue.Enqueue(gi);
                        }
                    }
                }
            }
            RebuildNormals();
            return flipped;
        }

        /// <summary>Closed: every edge (by vertex position) is shared by two faces.</summary>
        public bool IsClosed
        {
            get
            {
                if (Faces.Count == 0) return false;
                var use = new Dictionary<((long, long, long), (long, long, long)), int>();
                foreach (var f in Faces.List)
                {
                    var ix = f.Indices;
                    for (int e = 0; e < ix.Length; e++)
                    {
                        var a = CellSoup.Key(Vertices.List[ix[e]]); var b = CellSoup.Key(Vertices.List[ix[(e + 1) % ix.Length]]);
                        if (a.Equals(b)) continue;
                        var k = a.CompareTo(b) < 0 ? (a, b) : (b, a);
                        use.TryGetValue(k, out int n); use[k] = n + 1;
                    }
                }
                return use.Values.All(n => n == 2);
            }
        }

        /// <summary>One mesh per brep face: two triangles per kept grid cell.</summary>
        public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
        {
            if (brep == null) return new Mesh[0];
            return brep.Faces.Select(f => Brep.FaceMesh(f)).ToArray();
        }

        public override BoundingBox GetBoundingBox(bool accurate)
        {
            var acc = new BoxAcc();
            foreach (var p in Vertices.List) acc.Add(p);
            return acc.ToBox();
        }

        public override bool Transform(Transform xform)
        {
            var v = Vertices.List;
            for (int i = 0; i < v.Count; i++) { var p = v[i]; p.Transform(xform); v[i] = p; }
            RebuildNormals();
            return true;
        }

        public override GeometryBase Duplicate() => DuplicateMesh();

        public Mesh DuplicateMesh()
        {
            var m = new Mesh();
            m.Vertices.List.AddRange(Vertices.List);
            m.Faces.List.AddRange(Faces.List);
            m.Normals.AddRange(Normals);
            return m;
        }

        internal override string Describe() =>
            "mesh, " + (IsClosed ? "closed" : "open") + ", " + Vertices.Count + " vertices, " + Faces.Count + " faces";
    }
}
