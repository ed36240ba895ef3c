// Part of the stand-in for Rhino itself (see Program.cs): the few built-in commands that make input objects for the plug-ins.
using System;
using System.Globalization;
using System.Linq;
using Rhino;
using Rhino.Geometry;

namespace RhinoHost
{
    /// <summary>
    /// Runs the drawing commands circle, polyline, box, planesrf, sphere and move, each with all
    /// its values on the one typed line. A missing or malformed value throws here, where Rhino's
    /// own commands prompt again.
    /// </summary>
    static class BuiltIn
    {
        static Point3d Point(string text)
        {
            var xyz = text.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            return new Point3d(xyz[0], xyz[1], xyz[2]);
        }

        static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>Runs a built-in command line; false when the line names none.</summary>
        internal static bool Run(RhinoDoc doc, string line)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var name = words[0].ToLowerInvariant();
            switch (name)
            {
                case "circle":
                    doc.Objects.AddCircle(new Circle(Plane.WorldXY, Point(words[1]), Number(words[2])));
                    return true;
                case "polyline":
                    doc.Objects.AddCurve(new PolylineCurve(words.Skip(1).Select(Point).ToList()));
                    return true;
                case "box":
                    doc.Objects.AddBrep(Brep.CreateFromBox(new BoundingBox(Point(words[1]), Point(words[2]))));
                    return true;
                case "planesrf":
                    doc.Objects.AddBrep(Brep.CreatePlaneSurface(Point(words[1]), Point(words[2])));
                    return true;
                case "sphere":
                    doc.Objects.AddSphere(new Sphere(Point(words[1]), Number(words[2])));
                    return true;
                case "move":
                    var rhinoObject = doc.Objects.FindNumber(int.Parse(words[1].TrimStart('#'), CultureInfo.InvariantCulture));
                    var offset = Point(words[2]);
                    if (rhinoObject == null) Console.WriteLine("No object " + words[1] + ".");
                    else doc.Objects.Transform(rhinoObject.Id, Transform.Translation(new Vector3d(offset.X, offset.Y, offset.Z)), true);
                    return true;
                default:
                    return false;
            }
        }
    }
}
