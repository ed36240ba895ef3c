// Part of the plain stand-in for Rhino's SDK: Point3dList, a growable list of points (collection initializers work).
using System.Collections;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.Collections
{
    public class Point3dList : IEnumerable<Point3d>
    {
        internal readonly List<Point3d> Items;

        public Point3dList() { Items = new List<Point3d>(); }
        public Point3dList(int initialCapacity) { Items = new List<Point3d>(initialCapacity > 0 ? initialCapacity : 0); }
        public Point3dList(IEnumerable<Point3d> collection) { Items = new List<Point3d>(collection ?? new Point3d[0]); }

        public int Count => Items.Count;

        public void Add(double x, double y, double z) => Items.Add(new Point3d(x, y, z));

        public IEnumerator<Point3d> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }
}
