// Part of the plain stand-in for Rhino's SDK (RhinoCommon): spheres, cylinders and cones.
// Approximate: each is a grid of points (128 around; rows along the height or from pole to pole); a cap is
// a fan of rings on the boundary row of the side, so a capped solid is closed by matching points.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    internal static class SolidGrid
    {
        internal const int Around = GridBuild.ClosedSegs;

        /// <summary>A ring of Around+1 points (last = first) on a plane's X and Y axes.</summary>
        internal static Point3d[] Ring(Point3d center, Vector3d x, Vector3d y, double r)
        {
            var ring = new Point3d[Around + 1];
            x = SrfMath.Unit(x); y = SrfMath.Unit(y);
            for (int i = 0; i < Around; i++)
            {
                double a = 2 * Math.PI * i / Around;
                ring[i] = SrfMath.Add(center, SrfMath.Add(SrfMath.Mul(x, r * Math.Cos(a)), SrfMath.Mul(y, r * Math.Sin(a))));
            }
            ring[Around] = ring[0];
            return ring;
        }
    }

    public struct Sphere
    {
        public Sphere(Point3d center, double radius) { Center = center; Radius = radius; }
        public Point3d Center { get; set; }
        public double Radius { get; set; }

        /// <summary>u around the world Z axis (0..2pi), v from the south pole to the north pole (-pi/2..pi/2).</summary>
        public NurbsSurface ToNurbsSurface()
        {
            const int rowsV = 64;
            var rows = new List<Point3d[]>();
            for (int j = 0; j <= rowsV; j++)
            {
                double lat = -Math.PI / 2 + Math.PI * j / rowsV;
                var c = new Point3d(Center.X, Center.Y, Center.Z + Radius * Math.Sin(lat));
                if (j == 0 || j == rowsV)
                {
                    var pole = new Point3d(Center.X, Center.Y, Center.Z + (j == 0 ? -Radius : Radius));
                    var r = new Point3d[SolidGrid.Around + 1];
                    for (int i = 0; i < r.Length; i++) r[i] = pole;
                    rows.Add(r);
                }
                else rows.Add(SolidGrid.Ring(c, new Vector3d(1, 0, 0), new Vector3d(0, 1, 0), Radius * Math.Cos(lat)));
            }
            var s = GridBuild.FromRows<NurbsSurface>(rows);
            s.U0 = 0; s.U1 = 2 * Math.PI; s.V0 = -Math.PI / 2; s.V1 = Math.PI / 2;
            return s;
        }

        public Brep ToBrep() => ToNurbsSurface().ToBrep();
    }

    public struct Cylinder
    {
        public Cylinder(Circle baseCircle, double height)
        {
            BaseCircle = baseCircle; Height1 = 0; Height2 = height;
        }

        public Circle BaseCircle { get; set; }
        public double Height1 { get; set; }
        public double Height2 { get; set; }
        public Plane BasePlane
        {
            get { var p = BaseCircle.Plane; p.Origin = BaseCircle.Center; return p; }
        }
        public double Radius => BaseCircle.Diameter / 2;

        /// <summary>Side wall (rows along the height) and the caps asked for.</summary>
        public Brep ToBrep(bool capBottom, bool capTop)
        {
            var pl = BasePlane;
            double r = Radius;
            var z = SrfMath.Unit(pl.ZAxis);
            int n = GridBuild.Divs(Math.Abs(Height2 - Height1), 2 * Math.PI * r / SolidGrid.Around, 1, 64);
            var rows = new List<Point3d[]>();
            for (int j = 0; j <= n; j++)
            {
                double h = Height1 + (Height2 - Height1) * j / n;
                rows.Add(SolidGrid.Ring(SrfMath.Add(pl.Origin, SrfMath.Mul(z, h)), pl.XAxis, pl.YAxis, r));
            }
            var b = new Brep();
            b.AddFace(GridBuild.FromRows<NurbsSurface>(rows));
            if (capBottom) b.AddFace(GridBuild.PolarCap(rows[0]));
            if (capTop) b.AddFace(GridBuild.PolarCap(rows[n]));
            return b;
        }
    }

    public struct Cone
    {
        /// <summary>Apex at plane.Origin; base circle of the radius at Origin + height * Normal.</summary>
        public Cone(Plane plane, double height, double radius) { Plane = plane; Height = height; Radius = radius; }

        public Plane Plane { get; set; }
        public double Height { get; set; }
        public double Radius { get; set; }
        public Point3d BasePoint => SrfMath.Add(Plane.Origin, SrfMath.Mul(SrfMath.Unit(Plane.ZAxis), Height));

        /// <summary>Side rows from the base circle up to the apex; a flat cap on the base when asked.</summary>
        public Brep ToBrep(bool capBottom)
        {
            var pl = Plane;
            var basePt = BasePoint;
            double slant = Math.Sqrt(Height * Height + Radius * Radius);
            int n = GridBuild.Divs(slant, 2 * Math.PI * Math.Abs(Radius) / SolidGrid.Around, 2, 64);
            var baseRing = SolidGrid.Ring(basePt, pl.XAxis, pl.YAxis, Radius);
            var rows = new List<Point3d[]>();
            for (int j = 0; j <= n; j++)
            {
                var r = new Point3d[baseRing.Length];
                for (int i = 0; i < r.Length; i++)
                    r[i] = j == 0 ? baseRing[i] : j == n ? pl.Origin : SrfMath.Lerp(baseRing[i], pl.Origin, (double)j / n);
                rows.Add(r);
            }
            var b = new Brep();
            b.AddFace(GridBuild.FromRows<NurbsSurface>(rows));
            if (capBottom) b.AddFace(GridBuild.PolarCap(baseRing));
            return b;
        }
    }
}
