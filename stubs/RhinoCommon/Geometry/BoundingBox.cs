// Part of the plain stand-in for Rhino's SDK: axis-aligned BoundingBox. Area is the box's total surface area.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    public struct BoundingBox
    {
        public Point3d Min { get; set; }
        public Point3d Max { get; set; }

        public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }
        public BoundingBox(IEnumerable<Point3d> points)
        {
            this = Empty;
            if (points != null) foreach (Point3d p in points) Union(p);
        }

        /// <summary>An invalid box (Min greater than Max); a union with it gives the other operand.</summary>
        public static BoundingBox Empty => new BoundingBox(new Point3d(1, 0, 0), new Point3d(-1, 0, 0));

        public bool IsValid => Min.IsValid && Max.IsValid && Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;
        public Point3d Center => new Point3d((Min.X + Max.X) / 2, (Min.Y + Max.Y) / 2, (Min.Z + Max.Z) / 2);
        public Vector3d Diagonal => Max - Min;
        /// <summary>Total surface area of the box's six sides (2·(dx·dy + dy·dz + dz·dx)).</summary>
        public double Area
        {
            get
            {
                if (!IsValid) return 0;
                Vector3d d = Diagonal;
                return 2 * (d.X * d.Y + d.Y * d.Z + d.Z * d.X);
            }
        }

        public void Union(Point3d p)
        {
            if (!IsValid) { Min = p; Max = p; return; }
            Min = new Point3d(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y), Math.Min(Min.Z, p.Z));
            Max = new Point3d(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y), Math.Max(Max.Z, p.Z));
        }

        public bool Contains(Point3d p) => IsValid && p.X >= Min.X && p.X <= Max.X && p.Y >= Min.Y && p.Y <= Max.Y && p.Z >= Min.Z && p.Z <= Max.Z;

        public override string ToString() => Min + " - " + Max;
    }
}
