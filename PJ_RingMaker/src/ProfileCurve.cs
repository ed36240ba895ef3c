/*
 * Builds closed cross-section profiles as NURBS curves lying in the world YZ plane (x = 0), each
 * hanging below the origin with its top at z = 0, most spanning y from -2 to 2. The methods are
 * independent, share no state and return new geometry on each call. The flat-topped shapes build a
 * lower outline from degree-2 control point curves and lines, close it with a straight segment
 * along z = 0, and join the pieces using the active document's absolute tolerance, so those
 * methods need an open Rhino document.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Collections;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace PJ_RingMaker
{
    public class ProfileCurve
    { 
        //FUNCTIONS BEGIN

        public NurbsCurve Round()
        {
            // Moving the YZ plane down one unit centres the radius-1 circle at (0,0,-1), so it
            // spans z from 0 to -2 and y from -1 to 1.
            var plane = new Plane(Plane.WorldYZ);
            var translation = new Vector3d(0, 0, (-1));
            plane.Translate(translation);
            var circle = new Circle(plane, 1);
            var Round = circle.ToNurbsCurve();
            // Reverse only flips the direction the circle is traversed; its shape is unchanged.
            Round.Reverse();
            return Round;
        }

        public NurbsCurve Rectangle()
        {
            // The first point is repeated at the end so the polyline is closed; the rectangle is 4
            // wide (y -2 to 2) and 2 deep (z 0 to -2).
            var recpoints = new Point3dList { { 0, 2, 0 }, { 0, 2, -2 }, { 0, -2, -2 }, { 0, -2, 0 }, { 0, 2, 0 } };
            var recpoly = new Polyline(recpoints);
            var Rectangle = recpoly.ToNurbsCurve();
            return Rectangle;
        }

        public NurbsCurve Oval()
        {
            var plane = new Plane(Plane.WorldYZ);
            var translation = new Vector3d(0, 0, (-1));
            plane.Translate(translation);
            // For a WorldYZ plane the plane X axis is world Y, so radius 2 runs along y (-2 to 2)
            // and radius 1 along z (0 to -2) around the shifted centre (0,0,-1).
            var ellipse = new Ellipse(plane, 2, 1);
            var Oval = ellipse.ToNurbsCurve();
            return Oval;
        }

        public NurbsCurve Oshape()
        {
            // Repeating (0,1,0) at both ends closes the curve; with degree 2 it passes only
            // through the end points and is pulled toward the others, so the side points such as
            // (0,2,-0.38) round the corners rather than lie on the curve.
            var Oshapepoints = new Point3dList { { 0, 1, 0 }, { 0, 2, -0.38 }, { 0, 2, -1.62 }, { 0, 1, -2 }, { 0, -1, -2 }, { 0, -2, -1.62 }, { 0, -2, -0.38 }, { 0, -1, 0 }, { 0, 1, 0 } };
            var Oshapeline = Curve.CreateControlPointCurve(Oshapepoints, 2);
            var Oshape = Oshapeline.ToNurbsCurve();
            return Oshape;
        }

        public NurbsCurve Dshape()
        {
            var Dshapepoints = new Point3dList { { 0, 2, 0 }, { 0, 2, -1 }, { 0, 1, -2 }, { 0, -1, -2 }, { 0, -2, -1 }, { 0, -2, 0 } };
            // This arc runs from (0,2,0) round to (0,-2,0), and the line below returns along z = 0
            // to (0,2,0), closing the loop.
            var curve = Curve.CreateControlPointCurve(Dshapepoints, 2);
            var line = new Line(new Point3d(0, -2, 0), new Point3d(0, 2, 0)).ToNurbsCurve();
            var joincurves = new Curve[]
                {
                    curve,
                    line
                };

            // Passing true keeps each piece's direction; join[0] takes the first joined curve,
            // expected to be the whole closed outline since the pieces share exact end points.
            var join = Curve.JoinCurves(joincurves, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, true);
            var Dshape = join[0].ToNurbsCurve();
            return Dshape;
        }

        public NurbsCurve Vshape()
        {
            // The two halves meet at the tip (0,0,-2); with three control points and degree 2 each
            // half is a single parabolic arc.
            var Vshapepoints1 = new Point3dList { { 0, 2, 0 }, { 0, 1.71, -1.53 }, { 0, 0, -2 } };
            var Vshapepoints2 = new Point3dList { { 0, 0, -2 }, { 0, -1.71, -1.53 }, { 0, -2, 0 } };
            var curve1 = Curve.CreateControlPointCurve(Vshapepoints1, 2);
            var curve2 = Curve.CreateControlPointCurve(Vshapepoints2, 2);
            var line = new Line(new Point3d(0, -2, 0), new Point3d(0, 2, 0)).ToNurbsCurve();
            var joincurves = new Curve[]
                {
                    curve1,
                    curve2,
                    line
                };

            var join = Curve.JoinCurves(joincurves, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, true);
            var Vshape = join[0].ToNurbsCurve();
            return Vshape;
        }

        public NurbsCurve Ushape()
        {
            var Ushapepoints1 = new Point3dList { { 0, 2, 0 }, { 0, 2, -1.1 }, { 0, 1.4, -1.9 } };
            // The middle control point sits at z = -2.1, but a three-point degree-2 arc reaches z
            // = 0.25(-1.9) + 0.5(-2.1) + 0.25(-1.9) = -2.0 at its midpoint, so the bottom lies at
            // -2.
            var Ushapepoints2 = new Point3dList { { 0, 1.4, -1.9 }, { 0, 0, -2.1 }, { 0, -1.4, -1.9 } };
            var Ushapepoints3 = new Point3dList { { 0, -1.4, -1.9 }, { 0, -2, -1.1 }, { 0, -2, 0 }};
            var curve1 = Curve.CreateControlPointCurve(Ushapepoints1, 2);
            var curve2 = Curve.CreateControlPointCurve(Ushapepoints2, 2);
            var curve3 = Curve.CreateControlPointCurve(Ushapepoints3, 2);
            var line = new Line(new Point3d(0, -2, 0), new Point3d(0, 2, 0)).ToNurbsCurve();
            var joincurves = new Curve[]
                {
                    curve1,
                    curve2,
                    curve3,
                    line
                };

            var join = Curve.JoinCurves(joincurves, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, true);

            var Ushape = join[0].ToNurbsCurve();


            return Ushape;
        }

        public NurbsCurve Wshape()
        {
            var Wshapepoints1 = new Point3dList { { 0, 2, 0 }, { 0, 2, -1.1 }, { 0, 1.4, -1.9 } };
            // The four lines form a notch: down to (0,0.45,-2), up to a peak at (0,0,-1.6), down
            // to (0,-0.45,-2), then out to (0,-1.4,-1.9).
            var Wshapeline1 = new Line(new Point3d(0, 1.4, -1.9), new Point3d(0, 0.45, -2)).ToNurbsCurve();
            var Wshapeline2 = new Line(new Point3d(0, 0.45, -2), new Point3d(0, 0, -1.6)).ToNurbsCurve();
            var Wshapeline3 = new Line(new Point3d(0, 0, -1.6), new Point3d(0, -0.45, -2)).ToNurbsCurve();
            var Wshapeline4 = new Line(new Point3d(0, -0.45, -2), new Point3d(0, -1.4, -1.9)).ToNurbsCurve();
            var Wshapepoints2 = new Point3dList { { 0, -1.4, -1.9 }, { 0, -2, -1.1 }, { 0, -2, 0 }};
            var Wshapeline5 = new Line(new Point3d(0, -2, 0), new Point3d(0, 2, 0)).ToNurbsCurve();

            var curve1 = Curve.CreateControlPointCurve(Wshapepoints1, 2);
            var curve2 = Curve.CreateControlPointCurve(Wshapepoints2, 2);

            // Pieces are listed in order around the outline, each starting where the previous
            // ends, finishing with the top line back to (0,2,0).
            var joincurves = new Curve[]
                {
                    curve1,
                    Wshapeline1,
                    Wshapeline2,
                    Wshapeline3,
                    Wshapeline4,
                    curve2,
                    Wshapeline5
                };

            var join = Curve.JoinCurves(joincurves, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, true);
            var Wshape = join[0].ToNurbsCurve();
            return Wshape;
        }

        //FUNCTIONS END
    }
}
