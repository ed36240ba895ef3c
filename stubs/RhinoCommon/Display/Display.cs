// Stand-in for Rhino's SDK: views and the display pipeline. Drawing is plain: nothing is shown.
using System.Drawing;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Display
{
    public class RhinoView
    {
        internal RhinoView() { }

        public RhinoViewport ActiveViewport { get; } = new RhinoViewport();
    }

    public class RhinoViewport
    {
        internal RhinoViewport() { }

        /// <summary>
        /// Always world XY in this stub, whereas Rhino returns the viewport's own construction
        /// plane, which the user can change.
        /// </summary>
        public Plane ConstructionPlane() => Plane.WorldXY;
    }

    public class DisplayPipeline
    {
        internal DisplayPipeline() { }

        public void DrawPoint(Point3d point) { }

        public void DrawCircle(Circle circle, Color color) { }

        public void DrawCurve(Curve curve, Color color) { }

        public void DrawBrepWires(Brep brep, Color color) { }

        public void DrawObject(RhinoObject rhinoObject, Transform xform) { }
    }
}
