// Part of the plain stand-in for Rhino's SDK: Polyline, a list of points joined by straight segments.
using System.Collections.Generic;
using Rhino.Collections;

namespace Rhino.Geometry
{
    public class Polyline : Point3dList
    {
        public Polyline() { }
        public Polyline(int initialCapacity) : base(initialCapacity) { }
        public Polyline(IEnumerable<Point3d> collection) : base(collection) { }

        public bool IsClosed => Count > 2 && this[0] == this[Count - 1];
        public bool IsValid => Count > 1;
        public int SegmentCount => Count > 0 ? Count - 1 : 0;
        public double Length
        {
            get { double l = 0; for (int i = 1; i < Count; i++) l += this[i - 1].DistanceTo(this[i]); return l; }
        }

        public Line SegmentAt(int index) => new Line(this[index], this[index + 1]);

        /// <summary>A degree-1 curve with one span per segment.</summary>
        public NurbsCurve ToNurbsCurve() => Count < 2 ? null : Curve.FromPoints(Items, 1) as NurbsCurve;
        public PolylineCurve ToPolylineCurve() => Count < 2 ? null : new PolylineCurve(Items);
    }
}
