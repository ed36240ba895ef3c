// Part of the plain stand-in for Rhino's SDK: Polyline, a list of points joined by straight segments.
using System.Collections.Generic;
using Rhino.Collections;

namespace Rhino.Geometry
{
    public class Polyline : Point3dList
    {
        public Polyline(IEnumerable<Point3d> collection) : base(collection) { }

        /// <summary>A degree-1 curve with one span per segment.</summary>
        public NurbsCurve ToNurbsCurve() => Count < 2 ? null : Curve.FromPoints(Items, 1) as NurbsCurve;
    }
}
