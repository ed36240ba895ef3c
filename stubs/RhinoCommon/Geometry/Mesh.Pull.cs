// Part of the plain stand-in for Rhino's SDK (RhinoCommon): pulling onto a mesh.
// Approximate: the closest point is searched over every face (a quad as two triangles); a pulled curve is the
// curve's own polyline samples each moved to its closest mesh point, joined straight (a polyline that may cut
// across a fold of the mesh between two samples).
using System.Linq;

namespace Rhino.Geometry
{
    public partial class Mesh
    {
        /// <summary>The point of the mesh closest to the test point; Unset for a mesh without faces.</summary>
        internal Point3d ClosestPoint(Point3d testPoint)
        {
            var v = Vertices.List;
            Point3d best = Point3d.Unset;
            double bestDistance = double.MaxValue;
            void Try(Point3d a, Point3d b, Point3d c)
            {
                double d = SrfMath.ClosestOnTriangle(testPoint, a, b, c, out double wa, out double wb, out double wc);
                if (d >= bestDistance) return;
                bestDistance = d;
                best = new Point3d(a.X * wa + b.X * wb + c.X * wc, a.Y * wa + b.Y * wb + c.Y * wc, a.Z * wa + b.Z * wb + c.Z * wc);
            }
            foreach (var f in Faces.List)
            {
                Try(v[f.A], v[f.B], v[f.C]);
                if (f.IsQuad) Try(v[f.A], v[f.C], v[f.D]);
            }
            return best;
        }

        /// <summary>The curve's samples moved onto the mesh, as a polyline; null for a mesh without faces.</summary>
        public PolylineCurve PullCurve(Curve curve, double tolerance)
        {
            if (curve == null || curve.Pts.Length < 2 || Faces.Count == 0) return null;
            return new PolylineCurve(curve.Pts.Select(ClosestPoint));
        }
    }
}
