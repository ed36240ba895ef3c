// Part of the plain stand-in for Rhino's SDK (RhinoCommon): subdivision objects.
// Approximate: a SubD is kept as its control mesh and is never subdivided; ToBrep gives one flat face per
// mesh face (a 2 x 2 grid; a triangle repeats its last point).
using System;

namespace Rhino.Geometry
{
    public class SubDToBrepOptions
    {
        public static SubDToBrepOptions Default => new SubDToBrepOptions();
    }

    public class SubD : GeometryBase
    {
        internal Mesh Cage = new Mesh();

        public SubD() { }

        internal SubD(Mesh controlNet) { Cage = controlNet?.DuplicateMesh() ?? new Mesh(); }

        public Brep ToBrep(SubDToBrepOptions options)
        {
            var b = new Brep();
            var v = Cage.Vertices;
            foreach (var f in Cage.Faces)
            {
                var s = new NurbsSurface();
                s.SetGrid(2, 2, new[] { v[f.A], v[f.B], v[f.D], v[f.C] });
                b.AddFace(s);
            }
            return b;
        }

        public override BoundingBox GetBoundingBox(bool accurate) => Cage.GetBoundingBox(accurate);
        public override bool Transform(Transform xform) => Cage.Transform(xform);
        public override GeometryBase Duplicate() => new SubD(Cage);
        internal override string Describe() => "subd, " + Cage.Faces.Count + " faces";
    }
}
