// Stand-in for Rhino's SDK: the interactive getters. Objects are picked by their number in the
// host's listing (#N, several: #1 #4), points are typed x,y,z and projected onto the constraint,
// numbers are typed as they are. DynamicDraw handlers run once with the typed point.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
    public class GetObject : GetBaseClass
    {
        ObjRef[] picked = new ObjRef[0];

        public ObjectType GeometryFilter { get; set; }

        /// <summary>
        /// This stub stores these selection settings but never reads them, while Rhino uses them to
        /// steer how objects are picked.
        /// </summary>
        public bool SubObjectSelect { get; set; }

        public bool GroupSelect { get; set; }

        public bool DeselectAllBeforePostSelect { get; set; }

        public bool OneByOnePostSelect { get; set; }

        /// <summary>
        /// The body is empty here, so objects selected before the command never count as the
        /// answer; in Rhino this call enables taking them.
        /// </summary>
        public void EnablePreSelect(bool enable, bool ignoreUnacceptablePreselectedObjects) { }

        public GetResult Get() => GetMultiple(1, 1);

        public GetResult GetMultiple(int minimumNumber, int maximumNumber)
        {
            var doc = RhinoDoc.ActiveDoc;
            return Read(line =>
            {
                var tokens = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (!tokens.All(t => t.StartsWith("#"))) return (null, null);
                var objects = new List<RhinoObject>();
                foreach (var token in tokens)
                {
                    var rhinoObject = int.TryParse(token.Substring(1), out var n) ? doc.Objects.FindNumber(n) : null;
                    if (rhinoObject == null) return (null, "No object " + token + ".");
                    if (GeometryFilter != ObjectType.None && (rhinoObject.Kind & GeometryFilter) == 0)
                        return (null, "Object " + token + " is not of the kind asked for (" + GeometryFilter + ").");
                    if (!objects.Contains(rhinoObject)) objects.Add(rhinoObject);
                }
                if (objects.Count < minimumNumber || (maximumNumber > 0 && objects.Count > maximumNumber))
                    return (null, "Pick " + (maximumNumber == minimumNumber ? minimumNumber.ToString() : "at least " + minimumNumber) + " object(s).");
                picked = objects.Select(o => new ObjRef(doc, o.Id)).ToArray();
                return (GetResult.Object, null);
            });
        }

        public int ObjectCount => picked.Length;

        public ObjRef Object(int index) => picked[index];

        public ObjRef[] Objects() => picked.ToArray();
    }

    public class GetPointDrawEventArgs : EventArgs
    {
        internal GetPointDrawEventArgs(GetPoint source, Point3d point)
        {
            Source = source;
            CurrentPoint = point;
        }

        public GetPoint Source { get; }

        public Point3d CurrentPoint { get; }

        public DisplayPipeline Display { get; } = new DisplayPipeline();
    }

    public class GetPoint : GetBaseClass
    {
        Point3d point = Point3d.Unset;
        Func<Point3d, Point3d> constraint = p => p;

        public event EventHandler<GetPointDrawEventArgs> DynamicDraw;

        /// <summary>
        /// This does nothing here, while Rhino draws a rubber-band line from startPoint as the
        /// point is picked.
        /// </summary>
        public void DrawLineFromPoint(Point3d startPoint, bool showDistanceInStatusBar) { }

        public bool Constrain(Line line)
        {
            constraint = p => ProjectToLine(line.From, line.To, p);
            return true;
        }

        public bool Constrain(Point3d from, Point3d to)
        {
            constraint = p => ProjectToLine(from, to, p);
            return true;
        }

        /// <summary>
        /// allowElevator is ignored here and every typed point is moved onto the plane. Likewise,
        /// allowPickingPointOffObject is ignored in the overloads below and points always land on
        /// the object, while Rhino lets the pick leave it when that flag is true.
        /// </summary>
        public bool Constrain(Plane plane, bool allowElevator)
        {
            constraint = p => p + plane.Normal * (-Dot(p - plane.Origin, plane.Normal) / Dot(plane.Normal, plane.Normal));
            return true;
        }

        public bool Constrain(Curve curve, bool allowPickingPointOffObject)
        {
            curve = curve.DuplicateCurve();
            constraint = p => curve.ClosestPoint(p, out double t) ? curve.PointAt(t) : p;
            return true;
        }

        public bool Constrain(Surface surface, bool allowPickingPointOffObject)
        {
            constraint = p => surface.ClosestPoint(p, out double u, out double v) ? surface.PointAt(u, v) : p;
            return true;
        }

        public bool Constrain(Mesh mesh, bool allowPickingPointOffObject)
        {
            mesh = mesh.DuplicateMesh();
            constraint = p => mesh.Faces.Count > 0 ? mesh.ClosestPoint(p) : p;
            return true;
        }

        static Point3d ProjectToLine(Point3d from, Point3d to, Point3d p)
        {
            var direction = to - from;
            return from + direction * (Dot(p - from, direction) / Dot(direction, direction));
        }

        static double Dot(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public GetResult Get() => Read(line =>
        {
            var parts = line.Split(',');
            if (parts.Length != 3) return (null, null);
            var xyz = new double[3];
            for (int i = 0; i < 3; i++)
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out xyz[i]))
                    return (null, null);
            point = constraint(new Point3d(xyz[0], xyz[1], xyz[2]));
            DynamicDraw?.Invoke(this, new GetPointDrawEventArgs(this, point));
            return (GetResult.Point, null);
        });

        public Point3d Point() => point;
    }

    public class GetNumber : GetBaseClass
    {
        public GetNumber()
        {
            NumbersAccepted = true;
        }

        public GetResult Get() => Read(null);
    }

    public class GetOption : GetBaseClass
    {
        public GetResult Get() => Read(null);
    }
}
