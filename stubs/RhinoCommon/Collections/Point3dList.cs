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
        public Point3dList(params Point3d[] initialPoints) { Items = new List<Point3d>(initialPoints ?? new Point3d[0]); }

        public int Count => Items.Count;
        public Point3d this[int index] { get => Items[index]; set => Items[index] = value; }
        public Point3d First => Items[0];
        public Point3d Last => Items[Items.Count - 1];

        public void Add(Point3d item) => Items.Add(item);
        public void Add(double x, double y, double z) => Items.Add(new Point3d(x, y, z));
        public void AddRange(IEnumerable<Point3d> collection) => Items.AddRange(collection);
        public void Insert(int index, Point3d item) => Items.Insert(index, item);
        public void RemoveAt(int index) => Items.RemoveAt(index);
        public void Clear() => Items.Clear();
        public void Reverse() => Items.Reverse();
        public Point3d[] ToArray() => Items.ToArray();
        public BoundingBox BoundingBox => new BoundingBox(Items);

        public void Transform(Transform xform)
        {
            for (int i = 0; i < Items.Count; i++) Items[i] = xform * Items[i];
        }

        public IEnumerator<Point3d> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }
}
