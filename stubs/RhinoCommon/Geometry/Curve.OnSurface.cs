// Part of the plain stand-in for Rhino's SDK: curves on surfaces. Approximate: a pull moves each sample of the
// curve to its closest point on the face (no samples are added); an offset on a surface is the planar offset
// (Curve.Offset, sharp corners) in the curve's best plane, pulled back onto the surface, and a positive
// distance moves a closed curve toward its inside; an offset normal to a surface moves each sample along the
// surface normal at its closest point.
using System.Linq;

namespace Rhino.Geometry
{
    public abstract partial class Curve
    {
        /// <summary>Set on brep edge curves: their samples are points of the brep, and builders keep them.</summary>
        internal bool KeepSamples;

        public Curve[] PullToBrepFace(BrepFace face, double tolerance) => PullToBrepFace(this, face, tolerance);

        public static Curve[] PullToBrepFace(Curve curve, BrepFace face, double tolerance)
        {
            if (curve == null || face == null || curve.Pts.Length < 2) return new Curve[0];
            return new Curve[] { curve.Moved(p => OnSurface(face, p)) };
        }

        public Curve[] OffsetOnSurface(Surface surface, double distance, double fittingTolerance)
        {
            if (surface == null || !CurveMath.BestPlane(Pts, out Point3d o, out Vector3d n)) return null;
            var off = Offset(new Plane(o, n), -distance, fittingTolerance, CurveOffsetCornerStyle.Sharp);
            if (off == null) return null;
            return off.Select(c => c.Moved(p => OnSurface(surface, p))).ToArray();
        }

        public Curve OffsetNormalToSurface(Surface surface, double height)
        {
            if (surface == null) return null;
            return Moved(p =>
            {
                surface.ClosestPoint(p, out double u, out double v);
                return p + surface.NormalAt(u, v) * height;
            });
        }

        static Point3d OnSurface(Surface s, Point3d p) => s.ClosestPoint(p, out double u, out double v) ? s.PointAt(u, v) : p;

        Curve Moved(System.Func<Point3d, Point3d> move) =>
            Make(Pts.Select(move).ToList(), Ctrl.Select(move).ToList(), Deg, Spans, Breaks);
    }
}
