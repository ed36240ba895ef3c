// Part of the plain stand-in for Rhino's SDK: GeometryBase, the base of curves, surfaces, breps and meshes.
using System;

namespace Rhino.Geometry
{
    public abstract class GeometryBase
    {
        /// <summary>Axis-aligned box of the geometry (the stand-in is always "accurate").</summary>
        public abstract BoundingBox GetBoundingBox(bool accurate);

        /// <summary>Applies the transform in place.</summary>
        public abstract bool Transform(Transform xform);

        public abstract GeometryBase Duplicate();

        /// <summary>One line for the host's object listing, e.g. "curve, closed, degree 3, 20 control points, length 18.85".</summary>
        internal abstract string Describe();

        /// <summary>Content equality used by GeometryEquals; the default is reference identity.</summary>
        internal virtual bool SameGeometry(GeometryBase other) => ReferenceEquals(this, other);

        public bool Translate(Vector3d translationVector) => Transform(Geometry.Transform.Translation(translationVector));
        public bool Rotate(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter) =>
            Transform(Geometry.Transform.Rotation(angleRadians, rotationAxis, rotationCenter));
        /// <summary>Uniform scale about the world origin.</summary>
        public bool Scale(double scaleFactor) => Transform(Geometry.Transform.Scale(Point3d.Origin, scaleFactor));

        /// <summary>True when both are null, the same object, or of the same type with the same content.</summary>
        public static bool GeometryEquals(GeometryBase first, GeometryBase second)
        {
            if (first == null || second == null) return first == null && second == null;
            if (ReferenceEquals(first, second)) return true;
            return first.GetType() == second.GetType() && first.SameGeometry(second);
        }

        // number formatting for Describe: up to 3 decimals, invariant culture
        internal static string Num(double v) => Math.Round(v, 3).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
    }
}
