// Part of the plain stand-in for Rhino's SDK: NurbsCurve and PolylineCurve. Both are the polyline samples of
// Curve; a NurbsCurve also remembers its control points and degree (real B-spline evaluation, then sampled).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public class NurbsCurve : Curve
    {
        internal NurbsCurve() { }

        /// <summary>A B-spline over the points: clamped (through the end points) or, when periodic, closed and
        /// smooth with uniform knots. Null for fewer than 2 points (3 when periodic).</summary>
        public static NurbsCurve Create(bool periodic, int degree, IEnumerable<Point3d> points)
        {
            var pts = points?.ToList() ?? new List<Point3d>();
            if (periodic)
            {
                if (pts.Count > 2 && pts[0] == pts[pts.Count - 1]) pts.RemoveAt(pts.Count - 1);
                if (pts.Count < 3 || degree < 1) return null;
                int d = Math.Min(degree, pts.Count - 1);
                var samples = CurveMath.PeriodicBSpline(pts, d);
                var ctrl = new List<Point3d>(pts);
                for (int i = 0; i < d; i++) ctrl.Add(pts[i]);
                return Make(samples, ctrl.ToArray(), d, pts.Count, null);
            }
            if (pts.Count < 2 || degree < 1) return null;
            return (NurbsCurve)CreateControlPointCurve(pts, degree);
        }

        public override GeometryBase Duplicate() => CopyInto(new NurbsCurve());
    }

    public class PolylineCurve : Curve
    {
        internal PolylineCurve() { }

        /// <summary>A degree-1 curve through the points; closed when the last point equals the first.</summary>
        public PolylineCurve(IEnumerable<Point3d> points)
        {
            var pts = (points ?? Enumerable.Empty<Point3d>()).ToArray();
            SetShape(pts, pts, 1, Math.Max(1, pts.Length - 1), null);
        }

        public override GeometryBase Duplicate() => CopyInto(new PolylineCurve());
    }
}
