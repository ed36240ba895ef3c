/*
 * Builds faceted gem models as Rhino meshes from hard-coded unit coordinates and sizes them to the
 * dimensions passed in. Each method lays out one segment of a cut: a quarter or half for most, the
 * whole stone for the trapeze. It unwelds the segment, appends copies turned about Z or mirrored
 * across the YZ or ZX plane to close the stone, then compacts and welds the result. Most methods
 * also return a closed girdle outline at z = 0, transformed with the mesh so both stay aligned.
 * Where a RhinoDoc is used, only its model absolute tolerance is read, for joining outline curves.
 */
using Eto.Forms;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;


namespace PJ_GemMaker
{
    /// <summary>
    /// Every public method is independent and creates fresh Mesh and curve objects, so callers own
    /// what is returned and may transform it freely.
    /// </summary>
    public class Gems
    {
        /// <summary>
        /// Nothing to set up: the class has no fields, so one instance can build any number of
        /// stones in any order.
        /// </summary>
        public Gems() 
        { 
        }

        /// <summary>
        /// Builds a round stone whose unit model has girdle radius 0.5, so diameter 1, then scales
        /// it uniformly by brillDiam. Only the mesh is returned, with no outline.
        /// </summary>
        public Mesh BrillantGem(double brillDiam)
        {
            // Holds one 90° segment: culet, pavilion, girdle band and crown facets, lying mostly
            // in the +X/+Y quadrant.
            Mesh pavMesh = new Mesh();

            // The culet is at z = -0.44, the girdle rows sit near z = ±0.013 and ±0.005, and the
            // table is at z = 0.16. For brillDiam 6 the stone therefore runs from z = -2.64 to z =
            // 0.96.
            pavMesh.Vertices.Add(0, 0, -0.44);
            pavMesh.Vertices.Add(0, 0.097, -0.363);
            pavMesh.Vertices.Add(0.069, 0.069, -0.363);
            pavMesh.Vertices.Add(0.097, 0, -0.363);
            // Lower girdle row from (0, 0.5) to (0.5, 0). Its z alternates between -0.013 and
            // -0.005, so the lower girdle edge steps up and down between neighbouring points.
            pavMesh.Vertices.Add(0, 0.5, -0.013);
            pavMesh.Vertices.Add(0.098, 0.49, -0.005);
            pavMesh.Vertices.Add(0.191, 0.462, -0.013);
            pavMesh.Vertices.Add(0.278, 0.416, -0.005);
            pavMesh.Vertices.Add(0.354, 0.354, -0.013);
            pavMesh.Vertices.Add(0.416, 0.278, -0.005);
            pavMesh.Vertices.Add(0.462, 0.191, -0.013);
            pavMesh.Vertices.Add(0.49, 0.098, -0.005);
            pavMesh.Vertices.Add(0.5, 0, -0.013);
            // The upper girdle row repeats the same X/Y with z mirrored. Each pair 4/13, 5/14 …
            // 12/21 is therefore one vertical edge of the girdle band.
            pavMesh.Vertices.Add(0, 0.5, 0.013);
            pavMesh.Vertices.Add(0.098, 0.49, 0.005);
            pavMesh.Vertices.Add(0.191, 0.462, 0.013);
            pavMesh.Vertices.Add(0.278, 0.416, 0.005);
            pavMesh.Vertices.Add(0.354, 0.354, 0.013);
            pavMesh.Vertices.Add(0.416, 0.278, 0.005);
            pavMesh.Vertices.Add(0.462, 0.191, 0.013);
            pavMesh.Vertices.Add(0.49, 0.098, 0.005);
            pavMesh.Vertices.Add(0.5, 0, 0.013);
            // The crown ring at z = 0.12 and the table ring at z = 0.16 are listed all the way
            // round. The faces below reference only the points inside this segment, and Compact
            // later drops vertices that no face uses.
            pavMesh.Vertices.Add(0, 0.372, 0.12);
            pavMesh.Vertices.Add(0.263, 0.263, 0.12);
            pavMesh.Vertices.Add(0.372, 0, 0.12);
            pavMesh.Vertices.Add(0.263, -0.263, 0.12);
            pavMesh.Vertices.Add(0, -0.372, 0.12);
            pavMesh.Vertices.Add(-0.263, -0.263, 0.12);
            pavMesh.Vertices.Add(-0.372, 0, 0.12);
            pavMesh.Vertices.Add(-0.263, 0.263, 0.12);
            pavMesh.Vertices.Add(0.109, 0.263, 0.16);
            pavMesh.Vertices.Add(0.263, 0.109, 0.16);
            pavMesh.Vertices.Add(0.263, -0.109, 0.16);
            pavMesh.Vertices.Add(0.109, -0.263, 0.16);
            pavMesh.Vertices.Add(-0.109, -0.263, 0.16);
            pavMesh.Vertices.Add(-0.263, -0.109, 0.16);
            pavMesh.Vertices.Add(-0.263, 0.109, 0.16);
            pavMesh.Vertices.Add(-0.109, 0.263, 0.16);
            pavMesh.Vertices.Add(0, 0, 0.16);

            // Face indices refer to the Add order above. Inserting or reordering a vertex shifts
            // every later index and changes which points these faces join.
            pavMesh.Faces.AddFace(0, 1, 6, 2);
            pavMesh.Faces.AddFace(0, 2, 10, 3);
            pavMesh.Faces.AddFace(1, 4, 5, 6);
            pavMesh.Faces.AddFace(2, 6, 7, 8);
            pavMesh.Faces.AddFace(2, 8, 9, 10);
            pavMesh.Faces.AddFace(3, 10, 11, 12);
            pavMesh.Faces.AddFace(4, 13, 14, 5);
            pavMesh.Faces.AddFace(5, 14, 15, 6);
            pavMesh.Faces.AddFace(6, 15, 16, 7);
            pavMesh.Faces.AddFace(7, 16, 17, 8);
            pavMesh.Faces.AddFace(8, 17, 18, 9);
            pavMesh.Faces.AddFace(9, 18, 19, 10);
            pavMesh.Faces.AddFace(10, 19, 20, 11);
            pavMesh.Faces.AddFace(11, 20, 21, 12);
            pavMesh.Faces.AddFace(13, 22, 15, 14);
            pavMesh.Faces.AddFace(15, 23, 17, 16);
            pavMesh.Faces.AddFace(17, 23, 19, 18);
            pavMesh.Faces.AddFace(19, 24, 21, 20);
            // The triangles and the last quad (32, 31, 30, 38) form the crown star and a table
            // wedge to the centre vertex 38. Point 32 is at -22.5° and point 30 at 67.5°, so the
            // wedge spans 90°, and the four rotated copies tile the table without overlap.
            pavMesh.Faces.AddFace(15, 22, 30, 23);
            pavMesh.Faces.AddFace(19, 23, 31, 24);
            pavMesh.Faces.AddFace(23, 30, 31);
            pavMesh.Faces.AddFace(24, 31, 32);
            pavMesh.Faces.AddFace(32, 31, 30, 38);

            // Unweld gives faces their own vertices wherever neighbouring faces meet at more than
            // 0.001 rad, so each facet stays flat-shaded. The false argument leaves the split
            // vertices' normals unchanged instead of resetting them to face normals.
            pavMesh.Unweld(0.001, false);

            //mesh to create girdle
            Mesh pavMeshFull = new Mesh();
            // Four passes, each appending the segment as it stands and then turning it 90°
            // anticlockwise about Z. This gives copies at 0°, 90°, 180° and 270°. Append adds the
            // current geometry, so later turns do not move copies already appended.
            for (int i = 0; i < 4; i++)
            {
                pavMeshFull.Append(pavMesh);
                Point3d centerPoint = Point3d.Origin; //origin X Y Z
                Vector3d orientPlane = Vector3d.ZAxis;// z xis
                // After the fourth pass pavMesh has turned a full 360° and is back where it
                // started; only pavMeshFull is used from here on.
                pavMesh.Rotate(RhinoMath.ToRadians(90), orientPlane, centerPoint);
            }
            //smooth only edge border for output
            pavMeshFull.Compact();
            // Compact runs first so vertices no face references are gone. Weld with the same small
            // angle then joins the four copies along their seams, while facet creases keep split
            // vertices.
            pavMeshFull.Weld(0.001);

            // Uniform scale about the world origin multiplies every coordinate by brillDiam. For
            // example, brillDiam 5 puts the girdle edge at radius 2.5 and the culet at z = -2.2.
            pavMeshFull.Scale(brillDiam);
            return pavMeshFull;
        }

        /// <summary>
        /// Builds the same round segment as BrillantGem and stretches the finished stone: X by
        /// ovalWidth, Y by ovalLength and depth by ovalWidth. Only the mesh is returned.
        /// </summary>
        public Mesh OvalGem(double ovalWidth, double ovalLength)
        {
            // The vertex table and face list match BrillantGem's value for value. A change to the
            // round cut needs to be made in both methods for the two shapes to stay alike.
            Mesh ovalMesh = new Mesh();

            ovalMesh.Vertices.Add(0, 0, -0.44);  //index 0
            ovalMesh.Vertices.Add(0, 0.097, -0.363);//index 1
            ovalMesh.Vertices.Add(0.069, 0.069, -0.363);//index 2
            ovalMesh.Vertices.Add(0.097, 0, -0.363);//index 3
            ovalMesh.Vertices.Add(0, 0.5, -0.013);//index 4
            ovalMesh.Vertices.Add(0.098, 0.49, -0.005);//index 5
            ovalMesh.Vertices.Add(0.191, 0.462, -0.013);//index 6
            ovalMesh.Vertices.Add(0.278, 0.416, -0.005);//index 7
            ovalMesh.Vertices.Add(0.354, 0.354, -0.013);//index 8
            ovalMesh.Vertices.Add(0.416, 0.278, -0.005);//index 9
            ovalMesh.Vertices.Add(0.462, 0.191, -0.013);//index 10
            ovalMesh.Vertices.Add(0.49, 0.098, -0.005);//index 11
            ovalMesh.Vertices.Add(0.5, 0, -0.013);//index 12
            ovalMesh.Vertices.Add(0, 0.5, 0.013); //index 13
            ovalMesh.Vertices.Add(0.098, 0.49, 0.005);//index 14
            ovalMesh.Vertices.Add(0.191, 0.462, 0.013);//index 15
            ovalMesh.Vertices.Add(0.278, 0.416, 0.005);//index 16
            ovalMesh.Vertices.Add(0.354, 0.354, 0.013);//index 17
            ovalMesh.Vertices.Add(0.416, 0.278, 0.005);//index 18
            ovalMesh.Vertices.Add(0.462, 0.191, 0.013);//index 19
            ovalMesh.Vertices.Add(0.49, 0.098, 0.005);//index 20
            ovalMesh.Vertices.Add(0.5, 0, 0.013);//index 21
            ovalMesh.Vertices.Add(0, 0.372, 0.12);//index 22
            ovalMesh.Vertices.Add(0.263, 0.263, 0.12);//index 23
            ovalMesh.Vertices.Add(0.372, 0, 0.12);//index 24
            ovalMesh.Vertices.Add(0.263, -0.263, 0.12);//index 25
            ovalMesh.Vertices.Add(0, -0.372, 0.12);//index 26
            ovalMesh.Vertices.Add(-0.263, -0.263, 0.12);//index 27
            ovalMesh.Vertices.Add(-0.372, 0, 0.12);//index 28
            ovalMesh.Vertices.Add(-0.263, 0.263, 0.12);//index 29
            ovalMesh.Vertices.Add(0.109, 0.263, 0.16);//index 30
            ovalMesh.Vertices.Add(0.263, 0.109, 0.16);//index 31
            ovalMesh.Vertices.Add(0.263, -0.109, 0.16);//index 32
            ovalMesh.Vertices.Add(0.109, -0.263, 0.16);//index 33
            ovalMesh.Vertices.Add(-0.109, -0.263, 0.16);//index 34
            ovalMesh.Vertices.Add(-0.263, -0.109, 0.16);//index 35
            ovalMesh.Vertices.Add(-0.263, 0.109, 0.16);//index 36
            ovalMesh.Vertices.Add(-0.109, 0.263, 0.16);//index 37
            ovalMesh.Vertices.Add(0, 0, 0.16); //index 38

            ovalMesh.Faces.AddFace(0, 1, 6, 2);
            ovalMesh.Faces.AddFace(0, 2, 10, 3);
            ovalMesh.Faces.AddFace(1, 4, 5, 6);
            ovalMesh.Faces.AddFace(2, 6, 7, 8);
            ovalMesh.Faces.AddFace(2, 8, 9, 10);
            ovalMesh.Faces.AddFace(3, 10, 11, 12);
            ovalMesh.Faces.AddFace(4, 13, 14, 5);
            ovalMesh.Faces.AddFace(5, 14, 15, 6);
            ovalMesh.Faces.AddFace(6, 15, 16, 7);
            ovalMesh.Faces.AddFace(7, 16, 17, 8);
            ovalMesh.Faces.AddFace(8, 17, 18, 9);
            ovalMesh.Faces.AddFace(9, 18, 19, 10);
            ovalMesh.Faces.AddFace(10, 19, 20, 11);
            ovalMesh.Faces.AddFace(11, 20, 21, 12);
            ovalMesh.Faces.AddFace(13, 22, 15, 14);
            ovalMesh.Faces.AddFace(15, 23, 17, 16);
            ovalMesh.Faces.AddFace(17, 23, 19, 18);
            ovalMesh.Faces.AddFace(19, 24, 21, 20);
            ovalMesh.Faces.AddFace(15, 22, 30, 23);
            ovalMesh.Faces.AddFace(19, 23, 31, 24);
            ovalMesh.Faces.AddFace(23, 30, 31);
            ovalMesh.Faces.AddFace(24, 31, 32);
            ovalMesh.Faces.AddFace(32, 31, 30, 38);

            // Facet vertices are split before copying, as in BrillantGem, so the later Weld only
            // rejoins the copies at flat seams.
            ovalMesh.Unweld(0.001, false);

            //mesh to create girdle
            Mesh ovalGem = new Mesh();
            // The same four 90° copies about Z as the round cut, producing a circle of diameter 1
            // before the stretch.
            for (int i = 0; i < 4; i++)
            {
                ovalGem.Append(ovalMesh);
                Point3d centerPoint = Point3d.Origin; //origin X Y Z
                Vector3d orientPlane = Vector3d.ZAxis;// z xis
                ovalMesh.Rotate(RhinoMath.ToRadians(90), orientPlane, centerPoint);
            }
            //smooth only edge border for output
            ovalGem.Compact();
            // Weld after Compact, as in the round cut, so the stretch below moves one closed mesh.
            ovalGem.Weld(0.001);

            Point3d centerPlane = Point3d.Origin;
            Vector3d zAxis = Vector3d.ZAxis;
            // A plane at the origin with normal Z. Its X and Y axes come out along world X and Y,
            // so the scale below acts along the world axes.
            Plane plane = new Plane(centerPlane, zAxis);
            // Non-uniform scale. ovalWidth 5 and ovalLength 7 put the girdle at x = ±2.5 and y =
            // ±3.5. Depth follows the width, so the culet lands at z = -0.44 × 5 = -2.2.
            var sca = Transform.Scale(plane, ovalWidth, ovalLength, ovalWidth);
            ovalGem.Transform(sca);

            return ovalGem;
        }

        /// <summary>
        /// Builds a rectangular step cut from a half model turned once by 180°, and stretches it to
        /// bagWidth × bagLength. It returns the mesh with a closed rectangular outline of the same
        /// size at z = 0.
        /// </summary>
        public Tuple<Mesh, PolylineCurve> BaguetteGem(double bagWidth, double bagLength)
        {
            // The half model covers the -Y side and the +X end. Its culet edge runs between x =
            // ±0.188 at z = -0.293, the table is at z = 0.088, and the girdle corners at (±0.5,
            // ±0.5) make a unit square before scaling.
            Mesh baguetMesh = new Mesh();
            baguetMesh.Vertices.Add(0.188, 0, -0.293);
            baguetMesh.Vertices.Add(-0.188, 0, -0.293);
            baguetMesh.Vertices.Add(-0.25, -0.1, -0.247);
            baguetMesh.Vertices.Add(0.25, -0.1, -0.247);
            baguetMesh.Vertices.Add(0.25, 0.1, -0.247);
            baguetMesh.Vertices.Add(-0.438, -0.4, -0.082);
            baguetMesh.Vertices.Add(0.438, -0.4, -0.082);
            baguetMesh.Vertices.Add(0.438, 0.4, -0.082);
            baguetMesh.Vertices.Add(-0.5, -0.5, -0.006);
            baguetMesh.Vertices.Add(0.5, -0.5, -0.006);
            baguetMesh.Vertices.Add(0.5, 0.5, -0.006);
            baguetMesh.Vertices.Add(-0.5, -0.5, 0.006);
            baguetMesh.Vertices.Add(0.5, -0.5, 0.006);
            baguetMesh.Vertices.Add(0.5, 0.5, 0.006);
            baguetMesh.Vertices.Add(-0.438, -0.4, 0.06);
            baguetMesh.Vertices.Add(0.438, -0.4, 0.06);
            baguetMesh.Vertices.Add(0.438, 0.4, 0.06);
            baguetMesh.Vertices.Add(-0.375, -0.3, 0.088);
            baguetMesh.Vertices.Add(0.375, -0.3, 0.088);
            baguetMesh.Vertices.Add(0.375, 0.3, 0.088);
            baguetMesh.Vertices.Add(-0.375, 0.3, 0.088);


            // Faces go in rings from the culet edge outward and upward: pavilion quads, the girdle
            // band between rows 8–10 and 11–13, the crown, then the table quad 17, 18, 19, 20.
            baguetMesh.Faces.AddFace(1, 0, 3, 2);
            baguetMesh.Faces.AddFace(0, 4, 3);
            baguetMesh.Faces.AddFace(2, 3, 6, 5);
            baguetMesh.Faces.AddFace(3, 4, 7, 6);
            baguetMesh.Faces.AddFace(5, 6, 9, 8);
            baguetMesh.Faces.AddFace(6, 7, 10, 9);
            baguetMesh.Faces.AddFace(8, 9, 12, 11);
            baguetMesh.Faces.AddFace(9, 10, 13, 12);
            baguetMesh.Faces.AddFace(11, 12, 15, 14);
            baguetMesh.Faces.AddFace(12, 13, 16, 15);
            baguetMesh.Faces.AddFace(14, 15, 18, 17);
            baguetMesh.Faces.AddFace(15, 16, 19, 18);
            baguetMesh.Faces.AddFace(17, 18, 19, 20);

            // Unweld splits facet vertices before the rotated copy is added, so the two halves
            // meet only at the final Weld.
            baguetMesh.Unweld(0.001, false);


            //mesh to create girdle
            Mesh baguetGem = new Mesh();
            // Two passes with 180° turns. The second copy supplies the +Y side and the -X end,
            // closing the ring.
            for (int i = 0; i < 2; i++)
            {
                baguetGem.Append(baguetMesh);
                Point3d centerPoint = Point3d.Origin; //origin X Y Z
                Vector3d orientPlane = Vector3d.ZAxis;// z xis
                baguetMesh.Rotate(RhinoMath.ToRadians(180), orientPlane, centerPoint);
            }
            //smooth only edge border for output
            baguetGem.Compact();
            baguetGem.Weld(0.001);

            Point3d centerPlane = Point3d.Origin;
            Vector3d zAxis = Vector3d.ZAxis;
            Plane plane = new Plane(centerPlane, zAxis);
            // bagWidth 2 and bagLength 4 map the unit corners (±0.5, ±0.5) to (±1, ±2). Depth
            // follows the width, so the culet edge sits at z = -0.586.
            var sca = Transform.Scale(plane, bagWidth, bagLength, bagWidth);
            baguetGem.Transform(sca);

            //create girdle profile curve for sweep
            List<Point3d> editPoints = new List<Point3d>();
            // The corners at z = 0 run anticlockwise from (+w/2, +l/2), and the first point is
            // repeated at the end so the polyline closes. For 2 × 4 they are (1, 2), (-1, 2), (-1,
            // -2), (1, -2), (1, 2).
            Point3d newPoint = new Point3d(bagWidth / 2, bagLength / 2, 0);
            editPoints.Add(newPoint);
            newPoint = new Point3d(-bagWidth / 2, bagLength / 2, 0);
            editPoints.Add(newPoint);
            newPoint = new Point3d(-bagWidth / 2, -bagLength / 2, 0);
            editPoints.Add(newPoint);
            newPoint = new Point3d(bagWidth / 2, -bagLength / 2, 0);
            editPoints.Add(newPoint);
            newPoint = new Point3d(bagWidth / 2, bagLength / 2, 0);
            editPoints.Add(newPoint);

            // creates a polyline from the given list of editPoints and returns it as a curve object
            PolylineCurve approxCircle = new PolylineCurve(editPoints);
            // Item1 is the mesh and Item2 the outline, both already in final units and sharing the
            // same centre and axes.
            return Tuple.Create(baguetGem, approxCircle);
        }

        /// <summary>
        /// Builds a step cut directly in final units. emLength/emWidth set the outer girdle and
        /// em2Length/em2Width where the corner cuts meet it. emHigth is the total height, emGridle
        /// and emTop the girdle band and crown heights, emLine the culet ridge length, and emFatt
        /// scales how far the pavilion rows spread. A half stone is built and turned 180° to close
        /// it.
        /// </summary>
        public Tuple<Mesh, PolylineCurve> EmeraldGem(double emWidth, double emLength, double em2Width,  double em2Length, double emHigth, double emGridle, double emTop, double emFatt, double emLine)
        {
            //point1=corner cut point1 top, point2 = corner cut point1 btm
            double pmr = 1 + emFatt / 20; //corner cut top, pmd to enlarge bigger corner cuts, to get spread corner cuts
            // Larger emFatt pushes the deepest pavilion row out most, because its divisor is
            // smallest. For example, emFatt 10 gives pmr 1.5, pmd 1.2 and pmf 1.1.
            double pmd = 1 + emFatt / 50; //corner cut btm
            double pmf = 1 + emFatt / 100; ; //50/100=1.5,  45/100= 1.45 , 40/100= 1.4, 35/100=1.35,   30/100= 1.3,   25/100= 1.25,  20/100= 1.2,    15/100=1.15      , 10/100=1.1,    5/100= 1.05,

            
            // Vertical layout, with D = emHigth - emTop - emGridle/2. The culet ridge sits at z =
            // -D and the table at z = emTop + emGridle/2, so the stone is exactly emHigth tall,
            // and the girdle band spans ±emGridle/2. For emHigth 4, emTop 1 and emGridle 0.2 that
            // gives D = 2.9, a culet at -2.9 and a table at 1.1.
            Mesh emeraldMesh = new Mesh();
            //gridle points
            emeraldMesh.Vertices.Add(-(emLine/2), 0, -(emHigth - emTop - emGridle/2)); //index 0
            // Culet ridge: vertices 0 and 1 at x = ±emLine/2 on the long axis. With emLine 0 they
            // coincide and the ridge becomes a point.
            emeraldMesh.Vertices.Add((emLine / 2), 0, -(emHigth - emTop - emGridle /2)); //index 1
            // Three pavilion rows (2–6, 7–11, 12–16) hold five points each, in the same order as
            // girdle points 17–21. Each row's X reaches a share of the distance from the ridge end
            // to the girdle: 0.29 × pmr, then 0.56 × pmd, then 0.8 × pmf. The rows lie 0.786, 0.55
            // and 0.27 of D below the girdle's lower edge.
            emeraldMesh.Vertices.Add(-((emLength-emLine)/2*0.29*pmr+emLine/2), em2Width /2*0.29*pmr, -((emHigth - emTop - emGridle /2)*0.786+ emGridle/2)); //2
            // Worked example: with emLength 8, emLine 2 and emFatt 10, vertex 2's x is -((8 - 2)/2
            // × 0.29 × 1.5 + 1) = -2.305, while the girdle end is at -4.
            emeraldMesh.Vertices.Add(-((emLength - emLine) / 2 * 0.29 * pmr + emLine / 2), -(em2Width / 2 * 0.29 * pmr), -((emHigth - emTop - emGridle / 2) * 0.786 + emGridle / 2));//3
            // Points 4 and 5 (and 9, 10, 14, 15) use em2Length and emWidth. They therefore follow
            // the -Y long side between the corner cuts rather than the -X end.
            emeraldMesh.Vertices.Add(-((em2Length - emLine) / 2 * 0.285 * pmr + emLine / 2), - (emWidth / 2 * 0.285* pmr), - ((emHigth - emTop - emGridle / 2) * 0.786 + emGridle / 2)); //index 4
            emeraldMesh.Vertices.Add((em2Length - emLine) / 2 * 0.285 * pmr + emLine / 2 , -(emWidth / 2 * 0.285 * pmr), -((emHigth - emTop - emGridle / 2) * 0.786 + emGridle / 2)); //index 5
            emeraldMesh.Vertices.Add((emLength - emLine) / 2 * 0.29 * pmr + emLine / 2, - (em2Width / 2 * 0.29 * pmr), - ((emHigth - emTop - emGridle / 2) * 0.786 + emGridle / 2));//6
            //upper corner point
            emeraldMesh.Vertices.Add(-((emLength - emLine) / 2 * 0.56 * pmd + emLine / 2), em2Width / 2* 0.56 * pmd, -((emHigth - emTop - emGridle / 2) * 0.55+ emGridle / 2)); //7
            emeraldMesh.Vertices.Add(-((emLength - emLine) / 2 * 0.56 * pmd + emLine / 2), -(em2Width / 2 * 0.56 * pmd), -((emHigth - emTop - emGridle / 2) * 0.55 + emGridle / 2));//8
            emeraldMesh.Vertices.Add(-((em2Length - emLine) / 2 * 0.565 * pmd + emLine / 2), -(emWidth / 2 * 0.565 * pmd), -((emHigth - emTop - emGridle / 2) * 0.55 + emGridle / 2)); //index 9
            emeraldMesh.Vertices.Add((em2Length - emLine) / 2 * 0.565 * pmd +  emLine / 2, -(emWidth / 2 * 0.565 * pmd), -((emHigth - emTop - emGridle / 2) * 0.55 + emGridle / 2)); //index 10
            emeraldMesh.Vertices.Add((emLength - emLine) / 2 * 0.56 * pmd + emLine / 2, -(em2Width / 2 * 0.56 * pmd), -((emHigth - emTop - emGridle / 2) * 0.55 + emGridle / 2)); //11
            //creation point
            emeraldMesh.Vertices.Add(-((emLength - emLine) / 2 * 0.8 * pmf + emLine / 2), (em2Width / 2 * 0.82 * pmf), -((emHigth - emTop - emGridle / 2) * 0.27 + emGridle / 2)); //12
            emeraldMesh.Vertices.Add(-((emLength - emLine) / 2 * 0.8 * pmf + emLine / 2), -(em2Width / 2 * 0.82 * pmf), -((emHigth - emTop - emGridle / 2) * 0.27 + emGridle / 2));//13
            emeraldMesh.Vertices.Add(-((em2Length - emLine) / 2 * 0.8 * pmf + emLine / 2), -(emWidth / 2 * 0.82 * pmf), -((emHigth - emTop - emGridle / 2) * 0.27 + emGridle / 2)); //index 14
            emeraldMesh.Vertices.Add((em2Length - emLine) / 2 * 0.8 * pmf + emLine / 2, -(emWidth / 2 * 0.82 * pmf), -((emHigth - emTop - emGridle / 2) * 0.27 + emGridle / 2)); //index 15
            emeraldMesh.Vertices.Add((emLength - emLine) / 2 * 0.8 * pmf + emLine / 2, -(em2Width / 2 * 0.82 * pmf), -((emHigth - emTop - emGridle / 2) * 0.27+ emGridle / 2)); //16


            //gridle edge
            emeraldMesh.Vertices.Add(-emLength/2, em2Width/2, -emGridle/2); //17
            // Together with 17 above, the lower girdle corners run: left end top (17), left end
            // bottom (18), the corner-cut ends of the -Y side (19, 20), and right end bottom (21).
            // emLength 8, emWidth 6, em2Length 6 and em2Width 4 give (-4, 2), (-4, -2), (-3, -3),
            // (3, -3), (4, -2).
            emeraldMesh.Vertices.Add(-emLength/2, -em2Width/2, - emGridle/2); //18
            emeraldMesh.Vertices.Add(-em2Length / 2, -emWidth / 2, - emGridle/2); //19
            emeraldMesh.Vertices.Add(em2Length / 2, -emWidth / 2, - emGridle / 2); //20
            emeraldMesh.Vertices.Add(emLength/2, -em2Width/2, - emGridle / 2); //21
            // Points 22–26 repeat 17–21 at z = +emGridle/2, forming the vertical girdle band; the
            // outline below is read from these five.
            emeraldMesh.Vertices.Add(-emLength/2, em2Width/2, emGridle/2); //height gridle  22
            emeraldMesh.Vertices.Add(-emLength / 2, -em2Width / 2, emGridle/2); //23
            emeraldMesh.Vertices.Add(-em2Length / 2, -emWidth / 2, emGridle / 2); //24
            emeraldMesh.Vertices.Add(em2Length / 2, -emWidth / 2, emGridle / 2); //25
            emeraldMesh.Vertices.Add(emLength / 2, -em2Width / 2, emGridle / 2); //26

            //top border  girdle close to flat
            emeraldMesh.Vertices.Add(-(emLength / 2 * 0.87), em2Width / 2 * 0.81, ((emTop * 0.6)+ emGridle / 2)); //27
            // Crown ring 27–31 sits 0.6 of emTop above the girdle, inset to 0.87 (ends) or 0.9
            // (long side) of the half-length and to 0.81 of the half-width.
            emeraldMesh.Vertices.Add(-(emLength / 2 * 0.87), -(em2Width / 2 * 0.81), ((emTop * 0.6) + emGridle / 2)); //28
            emeraldMesh.Vertices.Add(-(em2Length / 2 * 0.9), -(emWidth / 2 * 0.81), ((emTop * 0.6) + emGridle / 2));  //29
            emeraldMesh.Vertices.Add((em2Length / 2 * 0.9), -(emWidth / 2 * 0.81), ((emTop * 0.6) + emGridle / 2)); //30
            emeraldMesh.Vertices.Add(emLength / 2 * 0.87, -(em2Width / 2 * 0.81), ((emTop * 0.6) + emGridle / 2)); //31 

            //upper border point table
            emeraldMesh.Vertices.Add(-(emLength / 2 * 0.73), em2Width / 2 * 0.6, emTop + emGridle / 2); //32
            // Table ring 32–36 sits at the full table height, inset further to 0.73 or 0.79 of the
            // half-length and 0.6 of the half-width.
            emeraldMesh.Vertices.Add(-(emLength / 2 * 0.73), -(em2Width / 2 * 0.6), emTop + emGridle / 2); //33
            emeraldMesh.Vertices.Add(-(em2Length / 2 * 0.79), -(emWidth / 2 * 0.6), emTop + emGridle / 2); //34
            emeraldMesh.Vertices.Add((em2Length / 2 * 0.79), -(emWidth / 2 * 0.6), emTop + emGridle / 2); //35
            emeraldMesh.Vertices.Add(emLength / 2 * 0.73, -(em2Width / 2 * 0.6), emTop + emGridle / 2); //36

            //edge event mesh face
            emeraldMesh.Faces.AddFace(0, 3, 2);
            // Pavilion faces: two triangles fan the -X end from ridge vertex 0, quad 0, 1, 5, 4
            // spans the -Y side under the ridge, and triangle 1, 6, 5 caps the +X end. Four quads
            // per row then join each row to the next, ending at girdle points 17–21.
            emeraldMesh.Faces.AddFace(0, 4, 3);
            emeraldMesh.Faces.AddFace(0, 1, 5, 4);
            emeraldMesh.Faces.AddFace(1, 6, 5);
            emeraldMesh.Faces.AddFace(2, 3, 8, 7);
            emeraldMesh.Faces.AddFace(3, 4, 9, 8);
            emeraldMesh.Faces.AddFace(4, 5, 10, 9);
            emeraldMesh.Faces.AddFace(5, 6, 11, 10);
            emeraldMesh.Faces.AddFace(7, 8, 13, 12);
            emeraldMesh.Faces.AddFace(8, 9, 14, 13);
            emeraldMesh.Faces.AddFace(9, 10, 15, 14);
            emeraldMesh.Faces.AddFace(10, 11, 16, 15);
            emeraldMesh.Faces.AddFace(12, 13, 18, 17);
            emeraldMesh.Faces.AddFace(13, 14, 19, 18);
            emeraldMesh.Faces.AddFace(14, 15, 20, 19);
            emeraldMesh.Faces.AddFace(15, 16, 21, 20);
            //2nd gridle faces for height
            emeraldMesh.Faces.AddFace(17, 18, 23, 22);
            emeraldMesh.Faces.AddFace(18, 19, 24, 23);
            emeraldMesh.Faces.AddFace(19, 20, 25, 24);
            emeraldMesh.Faces.AddFace(20, 21, 26, 25);
            //Top faces towards flat
            emeraldMesh.Faces.AddFace(22, 23, 28, 27);
            emeraldMesh.Faces.AddFace(23, 24, 29, 28);
            emeraldMesh.Faces.AddFace(24, 25, 30, 29);
            emeraldMesh.Faces.AddFace(25, 26, 31, 30);
            //tableface faces
            emeraldMesh.Faces.AddFace(27, 28, 33, 32);
            emeraldMesh.Faces.AddFace(28, 29, 34, 33);
            emeraldMesh.Faces.AddFace(29, 30, 35, 34);
            emeraldMesh.Faces.AddFace(30, 31, 36, 35);
            //seal with semi ngon table face
            emeraldMesh.Faces.AddFace(32, 33, 36);
            // A triangle and a quad across 32–36 close this half of the table; with the rotated
            // copy they cover the whole table.
            emeraldMesh.Faces.AddFace(33, 34, 35, 36);



            //polyline for edit swept global mesh gem object for the OUTER EDGE CUTTER  (whole outer border with corner cuts)
            Point3d centerPlane = Point3d.Origin;
            Vector3d zAxis = Vector3d.ZAxis;
            // Outline points: Enumerable.Range(22, 5) yields 22…26, the upper girdle corners of
            // this half. The loop after it adds 23…26 turned 180° about Z, placing them on the
            // other half. The turned 26 lands on 22's position, so the nine points end where they
            // start and the polyline closes.
            List<Point3d> editPoints = new List<Point3d>();
            //get/select offext girdles points for new polyline to edge cutter to subtract at the end from preliminary gem shape
            //offext girdle point 23-26 rotated
            foreach (int index in Enumerable.Range(22, 5))
            {
                Point3d selectVertice = emeraldMesh.Vertices.Point3dAt(index);
                editPoints.Add(selectVertice);
            }
            for (int i = 23; i < 27; i++)
            {
                Point3d selectVertice = emeraldMesh.Vertices.Point3dAt(i);
                // A half-turn about Z at the origin maps (x, y) to (-x, -y) and keeps z.
                var halfTurn = Transform.Rotation(Math.PI, zAxis, centerPlane);
                selectVertice.Transform(halfTurn);
                editPoints.Add(selectVertice);
            }

            //project z = 0 for inner cutter lines
            for (int i = 0; i < editPoints.Count; i++)
            {
                // Point3d is a struct, so the element is copied out, its Z set to 0, and the copy
                // written back into the list.
                Point3d tmp_x = editPoints[i];
                tmp_x.Z = 0;
                editPoints[i] = tmp_x;
            }

            // With the sizes above the outline is (-4, 2), (-4, -2), (-3, -3), (3, -3), (4, -2),
            // (4, 2), (3, 3), (-3, 3), (-4, 2): an octagon with 1-unit corner cuts, matching the
            // mesh girdle.
            PolylineCurve approxCircle = new PolylineCurve(editPoints);

            //mesh to create girdle
            emeraldMesh.Unweld(0.001, false);
            // Two passes append the half and then its half-turn, which supplies the +Y side and
            // the +X end. No scale follows, because every coordinate was built from the real
            // sizes.
            Mesh emerald = new Mesh();
            {
                for (int i = 0; i < 2; i++)
                {
                    emerald.Append(emeraldMesh);
                    emeraldMesh.Rotate(Math.PI, zAxis, centerPlane);
                }
                //smooth only edge border for output
                emerald.Compact();
                // Compact then Weld, as elsewhere, joins the two halves along the ends of the long
                // axis.
                emerald.Weld(0.001);
            }

            // The outline was built before the mesh was rotated or welded, from the same girdle
            // coordinates, so it lines up with the returned mesh.
            return Tuple.Create(emerald, approxCircle);
        }

        /// <summary>
        /// Builds a pear shape from a half model (x ≥ 0) mirrored across the YZ plane and scales it
        /// to pearWidth × pearLength. It returns the mesh with a smooth closed girdle outline at z
        /// = 0, scaled the same way.
        /// </summary>
        public Tuple<Mesh, Curve> PearGem(double pearLength, double pearWidth)
        {

            // The unit half has its round end at y = -0.5, its point at y = 1.1 on the axis and
            // its widest girdle point at x = 0.5. The full model is therefore 1 wide and 1.6 long
            // before scaling.
            Mesh pearGem = new Mesh();
            //Index of vertex,  Name of point, (X, Y, Z)

            //Index 0: Pavillion Point 8; (0, 0, -0.461)
            pearGem.Vertices.Add(0, 0, -0.461);

            //Index 1: Pavillion Point 3; (0.052, -0.125, -0.353)
            pearGem.Vertices.Add(0.052, -0.125, -0.353);

            //Index 2: *Pavillion Point 2; (0.125, -0.052, -0.353)
            pearGem.Vertices.Add(0.125, -0.052, -0.353);

            //Index 3:  *Pavillion Point 5; (0.125, 0.079, -0.353)
            pearGem.Vertices.Add(0.125, 0.079, -0.353);

            //Index 4:  *Pavillion Point 7; (0, 0.275, -0.377)
            pearGem.Vertices.Add(0, 0.275, -0.377);

            //Index 5: *Crown Point p108; (0, -0.5, -0.029)
            pearGem.Vertices.Add(0, -0.5, -0.029);

            //Index 6: p9; (0.098, -0.49, -0.02)
            pearGem.Vertices.Add(0.098, -0.49, -0.02);

            //Index 7: p10; (0.191, -0.462, -0.029);
            pearGem.Vertices.Add(0.191, -0.462, -0.029);

            //Index 8: p11; (0.278, -0.416, -0.02);
            pearGem.Vertices.Add(0.278, -0.416, -0.02);

            //Index 9: p12; (0.354, -0.354, -0.029);
            pearGem.Vertices.Add(0.354, -0.354, -0.029);

            //Index 10: p13; (0.416, -0.278, -0.02);
            pearGem.Vertices.Add(0.416, -0.278, -0.02);

            //Index 11: p14; (0.462, -0.191, -0.029);
            pearGem.Vertices.Add(0.462, -0.191, -0.029);

            //Index 12: p15; (0.49, -0.098, -0.02);
            pearGem.Vertices.Add(0.49, -0.098, -0.02);

            //Index 13: p16; (0.5, 0, -0.029);
            pearGem.Vertices.Add(0.5, 0, -0.029);

            //Index 14: p17; (0.492, 0.155, -0.02);
            pearGem.Vertices.Add(0.492, 0.155, -0.02);

            //Index 15:  p18; (0.467, 0.309, -0.029);
            pearGem.Vertices.Add(0.467, 0.309, -0.029);

            //Index 16:  p19; (0.426, 0.459, -0.02);
            pearGem.Vertices.Add(0.426, 0.459, -0.02);

            //Index 17:  p20; (0.369, 0.604, -0.029);
            pearGem.Vertices.Add(0.369, 0.604, -0.029);

            //Index 18:  p21; (0.297, 0.742, -0.02);
            pearGem.Vertices.Add(0.297, 0.742, -0.02);

            //Index 19:  p22; (0.211, 0.872, -0.029);
            pearGem.Vertices.Add(0.211, 0.872, -0.029);

            //Index 20:  p23; (0.112, 0.992, -0.02);
            pearGem.Vertices.Add(0.112, 0.992, -0.02);

            //Index 21:  p25     (0, 1.1, -0.029);
            pearGem.Vertices.Add(0, 1.1, -0.029);

            //Index 22: p124;   (0, -0.5, 0.009);
            pearGem.Vertices.Add(0, -0.5, 0.009);

            //Index 23: p26;    (0.098, -0.49, 0);
            pearGem.Vertices.Add(0.098, -0.49, 0);

            //Index 24: p27;    (0.191, -0.462, 0.009);
            pearGem.Vertices.Add(0.191, -0.462, 0.009);

            //Index 25: p28;    (0.278, -0.416, 0);
            pearGem.Vertices.Add(0.278, -0.416, 0);

            //Index 26: p29;    (0.354, -0.354, 0.009);
            pearGem.Vertices.Add(0.354, -0.354, 0.009);

            //Index 27: p30;    (0.416, -0.278, 0);
            pearGem.Vertices.Add(0.416, -0.278, 0);

            //Index 28: p31;    (0.462, -0.191, 0.009);
            pearGem.Vertices.Add(0.462, -0.191, 0.009);

            //Index 29: p32;    (0.49, -0.098, 0);
            pearGem.Vertices.Add(0.49, -0.098, 0);

            //Index 30: p33;    (0.5, 0, 0.009);
            pearGem.Vertices.Add(0.5, 0, 0.009);

            //Index 31: p34;    (0.492, 0.155, 0);
            pearGem.Vertices.Add(0.492, 0.155, 0);

            //Index 32: p35;    (0.467, 0.309, 0.009);
            pearGem.Vertices.Add(0.467, 0.309, 0.009);

            //Index 33: p36;    (0.426, 0.459, 0);
            pearGem.Vertices.Add(0.426, 0.459, 0);

            //Index 34: p37;    (0.369, 0.604, 0.009);
            pearGem.Vertices.Add(0.369, 0.604, 0.009);

            //Index 35: p38;    (0.297, 0.742, 0);
            pearGem.Vertices.Add(0.297, 0.742, 0);

            //Index 36: p39;    (0.211, 0.872, 0.009);
            pearGem.Vertices.Add(0.211, 0.872, 0.009);

            //Index 37: p40;    (0.112, 0.992, 0);
            pearGem.Vertices.Add(0.112, 0.992, 0);

            //Index 38: p41;    (0, 1.1, 0.009);
            pearGem.Vertices.Add(0, 1.1, 0.009);

            //Index 39: p43;    (0.15, -0.362, 0.105);
            pearGem.Vertices.Add(0.15, -0.362, 0.105);

            //Index 40: p44;    (0.362, -0.15, 0.105);
            pearGem.Vertices.Add(0.362, -0.15, 0.105);

            //Index 41: p48;    (0.362, 0.229, 0.105);
            pearGem.Vertices.Add(0.362, 0.229, 0.105);

            //Index 42: p53;    (0.104, 0.797, 0.105);
            pearGem.Vertices.Add(0.104, 0.797, 0.105);

            //Index 43: p42;    (0, -0.3, 0.148);
            pearGem.Vertices.Add(0, -0.3, 0.148);

            //Index 44: p46;    (0.212, -0.212, 0.148);
            pearGem.Vertices.Add(0.212, -0.212, 0.148);

            //Index 45: p147;   (0.3, 0, 0.148);
            pearGem.Vertices.Add(0.3, 0, 0.148);

            //Index 46: p50;    (0.212, 0.362, 0.148);
            pearGem.Vertices.Add(0.212, 0.362, 0.148);

            //Index 47: p55;    (0, 0.66, 0.148);
            pearGem.Vertices.Add(0, 0.66, 0.148);

            //Index 48:  *p57;    (0, 0, 0.148);
            pearGem.Vertices.Add(0, 0, 0.148);

            //Index 49:  p54;    (-0.104, 0.797, 0.105);
            pearGem.Vertices.Add(-0.104, 0.797, 0.105);


            //Mesh faces for pear shape
            pearGem.Faces.AddFace(0, 1, 5);
            // Faces from the culet outward: pavilion fans and quads from vertex 0 through 1–4 to
            // the lower girdle row 5–21, then the girdle band from 5–21 to 22–38.
            pearGem.Faces.AddFace(1, 7, 6, 5);
            pearGem.Faces.AddFace(1, 9, 8, 7);
            pearGem.Faces.AddFace(0, 2, 9, 1);
            pearGem.Faces.AddFace(2, 11, 10, 9);
            pearGem.Faces.AddFace(2, 13, 12, 11);
            pearGem.Faces.AddFace(0, 3, 13, 2);
            pearGem.Faces.AddFace(3, 15, 14, 13);
            pearGem.Faces.AddFace(3, 17, 16, 15);
            pearGem.Faces.AddFace(0, 4, 17, 3);
            pearGem.Faces.AddFace(4, 19, 18, 17);
            pearGem.Faces.AddFace(4, 21, 20, 19);
            pearGem.Faces.AddFace(5, 6, 23, 22);
            pearGem.Faces.AddFace(6, 7, 24, 23);
            pearGem.Faces.AddFace(7, 8, 25, 24);
            pearGem.Faces.AddFace(8, 9, 26, 25);
            pearGem.Faces.AddFace(9, 10, 27, 26);
            pearGem.Faces.AddFace(10, 11, 28, 27);
            pearGem.Faces.AddFace(11, 12, 29, 28);
            pearGem.Faces.AddFace(12, 13, 30, 29);
            pearGem.Faces.AddFace(13, 14, 31, 30);
            pearGem.Faces.AddFace(14, 15, 32, 31);
            pearGem.Faces.AddFace(15, 16, 33, 32);
            pearGem.Faces.AddFace(16, 17, 34, 33);
            pearGem.Faces.AddFace(17, 18, 35, 34);
            pearGem.Faces.AddFace(18, 19, 36, 35);
            pearGem.Faces.AddFace(19, 20, 37, 36);
            pearGem.Faces.AddFace(20, 21, 38, 37);
            // Crown facets join the upper girdle row to crown points 39–42 and table points 43–47;
            // the two table quads meet at the centre 48.
            pearGem.Faces.AddFace(22, 39, 43);
            pearGem.Faces.AddFace(22, 23, 24, 39);
            pearGem.Faces.AddFace(24, 25, 26, 39);
            pearGem.Faces.AddFace(26, 40, 44, 39);
            pearGem.Faces.AddFace(26, 27, 28, 40);
            pearGem.Faces.AddFace(28, 29, 30, 40);
            pearGem.Faces.AddFace(30, 41, 45, 40);
            pearGem.Faces.AddFace(30, 31, 32, 41);
            pearGem.Faces.AddFace(32, 33, 34, 41);
            pearGem.Faces.AddFace(34, 42, 46, 41);
            pearGem.Faces.AddFace(34, 35, 36, 42);
            pearGem.Faces.AddFace(36, 37, 38, 42);
            pearGem.Faces.AddFace(39, 44, 43);
            pearGem.Faces.AddFace(40, 45, 44);
            pearGem.Faces.AddFace(41, 46, 45);
            pearGem.Faces.AddFace(46, 42, 47);
            pearGem.Faces.AddFace(42, 38, 47);
            pearGem.Faces.AddFace(43, 44, 45, 48);
            pearGem.Faces.AddFace(45, 46, 47, 48);


            //polyline for edit swept global mesh gem object for the OUTER EDGE CUTTER  (whole outer border)
            Point3d centerPlane = Point3d.Origin;
            Vector3d zAxis = Vector3d.ZAxis;

            //polyline for edit swept global mesh gem object for sweep function
            List<Point3d> editPoints = new List<Point3d>();
            {
                // The upper girdle row 22…38 runs from the round end (0, -0.5) to the point (0,
                // 1.1), and Reverse makes it start at the point. The loop after it appends 23…38
                // mirrored to x → -x, walking back up the other side. The 33 points thus end at
                // (-0, 1.1), where they began.
                for (int i = 22; i < 39; i++)
                {
                    Point3d selectVertice = pearGem.Vertices.Point3dAt(i);
                    editPoints.Add(selectVertice);
                }
                editPoints.Reverse();
                for (int i = 23; i < 39; i++)
                {
                    Point3d selectVertice = pearGem.Vertices.Point3dAt(i);
                    // A Plane.WorldYZ mirror flips only the sign of X.
                    var mirrorYZ = Transform.Mirror(Plane.WorldYZ);
                    selectVertice.Transform(mirrorYZ);
                    editPoints.Add(selectVertice);
                }
                List<Point3d> editPointsPoly = new List<Point3d>();
                // Every 8th point keeps indices 0, 8, 16, 24 and 32: (0, 1.1), (0.5, 0), (0,
                // -0.5), (-0.5, 0), (0, 1.1). The step relies on the list being exactly 33 long,
                // so that the last pick is the closing point.
                for (int i = 0; i < editPoints.Count; i += 8)
                {
                    Point3d selectVertice = editPoints[i];
                    editPointsPoly.Add(selectVertice);
                }
                for (int i = 0; i < editPointsPoly.Count; i++)
                {
                    Point3d X = editPointsPoly[i];
                    X.Z = 0; //projection for cutter
                    editPointsPoly[i] = X;
                }

                // A cubic through the five flattened points; because the first and last points are
                // equal, the curve's ends meet at the tip.
                Curve pearShape = Curve.CreateInterpolatedCurve(editPointsPoly, 3);


                // Unweld splits facet vertices before the mirrored copy is added.
                pearGem.Unweld(0.001, false);
                Mesh pearOval = new Mesh();
                {
                    // The first Append keeps the +X half. pearGem is then mirrored in place across
                    // the plane through the origin with normal X, the YZ plane, and appended again
                    // as the -X half.
                    pearOval.Append(pearGem);
                    Point3d mirrorOrigin = Point3d.Origin; //origin X Y Z
                    Vector3d mirrorOrientation = Vector3d.XAxis;// x axis
                    Plane mirrorPlane = new Plane(mirrorOrigin, mirrorOrientation);
                    var mirrorTransform = Transform.Mirror(mirrorPlane);
                    pearGem.Transform(mirrorTransform);
                    pearOval.Append(pearGem);
                    // UnifyNormals makes face orientation consistent across both halves before
                    // welding, which the mirror alone does not guarantee.
                    pearOval.UnifyNormals();
                    //smooth only edge border for output
                    pearOval.Compact();
                    pearOval.Weld(0.001);
                }
                Point3d centerPlaneS = Point3d.Origin; //origin X Y Z
                Vector3d orientPlane = Vector3d.ZAxis;// z xis
                Plane plane = new Plane(centerPlaneS, orientPlane);
                // The unit length of 1.6 (y from -0.5 to 1.1) is divided out so the final length
                // equals pearLength. pearLength 8 gives factor 5, putting the point at y = 5.5 and
                // the round end at y = -2.5. Width 1 becomes pearWidth, and depth follows the
                // width.
                var scaleTransform = Transform.Scale(plane, pearWidth, pearLength / 1.6, pearWidth);
                pearOval.Transform(scaleTransform);
                pearShape.Transform(scaleTransform); //scale same to border cutter

                return Tuple.Create(pearOval, pearShape);
            }
        }

        /// <summary>
        /// Builds a navette from one quarter (x ≥ 0, y ≥ 0) of the pear vertex table. It mirrors
        /// the quarter across the YZ plane and then across the ZX plane to close the stone, and
        /// scales it to navWidth × navLength. doc supplies the tolerance for joining the two
        /// outline halves.
        /// </summary>
        public Tuple<Mesh, Curve> NavGem(RhinoDoc doc, double navLength, double navWidth)
        {
            // The vertex table is the same as PearGem's first 49 points. Only those reached by the
            // faces below are kept by Compact.
            Mesh navGem = new Mesh();
            //Index of vertex,  Name of point, (X, Y, Z)

            //Index 0: Pavillion Point 8; (0, 0, -0.461)
            navGem.Vertices.Add(0, 0, -0.461);

            //Index 1: Pavillion Point 3; (0.052, -0.125, -0.353)
            navGem.Vertices.Add(0.052, -0.125, -0.353);

            //Index 2: *Pavillion Point 2; (0.125, -0.052, -0.353)
            navGem.Vertices.Add(0.125, -0.052, -0.353);

            //Index 3:  *Pavillion Point 5; (0.125, 0.079, -0.353)
            navGem.Vertices.Add(0.125, 0.079, -0.353);

            //Index 4:  *Pavillion Point 7; (0, 0.275, -0.377)
            navGem.Vertices.Add(0, 0.275, -0.377);

            //Index 5: *Crown Point p108; (0, -0.5, -0.029)
            navGem.Vertices.Add(0, -0.5, -0.029);

            //Index 6: p9; (0.098, -0.49, -0.02)
            navGem.Vertices.Add(0.098, -0.49, -0.02);

            //Index 7: p10; (0.191, -0.462, -0.029);
            navGem.Vertices.Add(0.191, -0.462, -0.029);

            //Index 8: p11; (0.278, -0.416, -0.02);
            navGem.Vertices.Add(0.278, -0.416, -0.02);

            //Index 9: p12; (0.354, -0.354, -0.029);
            navGem.Vertices.Add(0.354, -0.354, -0.029);

            //Index 10: p13; (0.416, -0.278, -0.02);
            navGem.Vertices.Add(0.416, -0.278, -0.02);

            //Index 11: p14; (0.462, -0.191, -0.029);
            navGem.Vertices.Add(0.462, -0.191, -0.029);

            //Index 12: p15; (0.49, -0.098, -0.02);
            navGem.Vertices.Add(0.49, -0.098, -0.02);

            //Index 13: p16; (0.5, 0, -0.029);
            navGem.Vertices.Add(0.5, 0, -0.029);

            //Index 14: p17; (0.492, 0.155, -0.02);
            navGem.Vertices.Add(0.492, 0.155, -0.02);

            //Index 15:  p18; (0.467, 0.309, -0.029);
            navGem.Vertices.Add(0.467, 0.309, -0.029);

            //Index 16:  p19; (0.426, 0.459, -0.02);
            navGem.Vertices.Add(0.426, 0.459, -0.02);

            //Index 17:  p20; (0.369, 0.604, -0.029);
            navGem.Vertices.Add(0.369, 0.604, -0.029);

            //Index 18:  p21; (0.297, 0.742, -0.02);
            navGem.Vertices.Add(0.297, 0.742, -0.02);

            //Index 19:  p22; (0.211, 0.872, -0.029);
            navGem.Vertices.Add(0.211, 0.872, -0.029);

            //Index 20:  p23; (0.112, 0.992, -0.02);
            navGem.Vertices.Add(0.112, 0.992, -0.02);

            //Index 21:  p25     (0, 1.1, -0.029);
            navGem.Vertices.Add(0, 1.1, -0.029);

            //Index 22: p124;   (0, -0.5, 0.009);
            navGem.Vertices.Add(0, -0.5, 0.009);

            //Index 23: p26;    (0.098, -0.49, 0);
            navGem.Vertices.Add(0.098, -0.49, 0);

            //Index 24: p27;    (0.191, -0.462, 0.009);
            navGem.Vertices.Add(0.191, -0.462, 0.009);

            //Index 25: p28;    (0.278, -0.416, 0);
            navGem.Vertices.Add(0.278, -0.416, 0);

            //Index 26: p29;    (0.354, -0.354, 0.009);
            navGem.Vertices.Add(0.354, -0.354, 0.009);

            //Index 27: p30;    (0.416, -0.278, 0);
            navGem.Vertices.Add(0.416, -0.278, 0);

            //Index 28: p31;    (0.462, -0.191, 0.009);
            navGem.Vertices.Add(0.462, -0.191, 0.009);

            //Index 29: p32;    (0.49, -0.098, 0);
            navGem.Vertices.Add(0.49, -0.098, 0);

            //Index 30: p33;    (0.5, 0, 0.009);
            navGem.Vertices.Add(0.5, 0, 0.009);

            //Index 31: p34;    (0.492, 0.155, 0);
            navGem.Vertices.Add(0.492, 0.155, 0);

            //Index 32: p35;    (0.467, 0.309, 0.009);
            navGem.Vertices.Add(0.467, 0.309, 0.009);

            //Index 33: p36;    (0.426, 0.459, 0);
            navGem.Vertices.Add(0.426, 0.459, 0);

            //Index 34: p37;    (0.369, 0.604, 0.009);
            navGem.Vertices.Add(0.369, 0.604, 0.009);

            //Index 35: p38;    (0.297, 0.742, 0);
            navGem.Vertices.Add(0.297, 0.742, 0);

            //Index 36: p39;    (0.211, 0.872, 0.009);
            navGem.Vertices.Add(0.211, 0.872, 0.009);

            //Index 37: p40;    (0.112, 0.992, 0);
            navGem.Vertices.Add(0.112, 0.992, 0);

            //Index 38: p41;    (0, 1.1, 0.009);
            navGem.Vertices.Add(0, 1.1, 0.009);

            //Index 39: p43;    (0.15, -0.362, 0.105);
            navGem.Vertices.Add(0.15, -0.362, 0.105);

            //Index 40: p44;    (0.362, -0.15, 0.105);
            navGem.Vertices.Add(0.362, -0.15, 0.105);

            //Index 41: p48;    (0.362, 0.229, 0.105);
            navGem.Vertices.Add(0.362, 0.229, 0.105);

            //Index 42: p53;    (0.104, 0.797, 0.105);
            navGem.Vertices.Add(0.104, 0.797, 0.105);

            //Index 43: p42;    (0, -0.3, 0.148);
            navGem.Vertices.Add(0, -0.3, 0.148);

            //Index 44: p46;    (0.212, -0.212, 0.148);
            navGem.Vertices.Add(0.212, -0.212, 0.148);

            //Index 45: p147;   (0.3, 0, 0.148);
            navGem.Vertices.Add(0.3, 0, 0.148);

            //Index 46: p50;    (0.212, 0.362, 0.148);
            navGem.Vertices.Add(0.212, 0.362, 0.148);

            //Index 47: p55;    (0, 0.66, 0.148);
            navGem.Vertices.Add(0, 0.66, 0.148);

            //Index 48:  *p57;    (0, 0, 0.148);
            navGem.Vertices.Add(0, 0, 0.148);


            //Mesh faces for navette shape
            navGem.Faces.AddFace(0, 3, 13);
            // Faces reuse PearGem's index pattern but keep only the +Y quarter: the pavilion from
            // culet 0 through row 13–21, the girdle band 13–21 to 30–38, and the crown and table
            // facets through 41, 42 and 45–48.
            navGem.Faces.AddFace(3, 15, 14, 13);
            navGem.Faces.AddFace(3, 17, 16, 15);
            navGem.Faces.AddFace(0, 4, 17, 3);
            navGem.Faces.AddFace(4, 19, 18, 17);
            navGem.Faces.AddFace(4, 21, 20, 19);
            navGem.Faces.AddFace(13, 14, 31, 30);
            navGem.Faces.AddFace(14, 15, 32, 31);
            navGem.Faces.AddFace(15, 16, 33, 32);
            navGem.Faces.AddFace(16, 17, 34, 33);
            navGem.Faces.AddFace(17, 18, 35, 34);
            navGem.Faces.AddFace(18, 19, 36, 35);
            navGem.Faces.AddFace(19, 20, 37, 36);
            navGem.Faces.AddFace(20, 21, 38, 37);
            navGem.Faces.AddFace(30, 41, 45);
            navGem.Faces.AddFace(30, 31, 32, 41);
            navGem.Faces.AddFace(32, 33, 34, 41);
            navGem.Faces.AddFace(34, 42, 46, 41);
            navGem.Faces.AddFace(34, 35, 36, 42);
            navGem.Faces.AddFace(36, 37, 38, 42);
            navGem.Faces.AddFace(41, 46, 45);
            navGem.Faces.AddFace(46, 42, 47);
            navGem.Faces.AddFace(42, 38, 47);
            navGem.Faces.AddFace(45, 46, 47, 48);

            //polyline for edit swept global mesh gem object for the OUTER EDGE CUTTER  (whole outer border)
            Point3d centerPlane = Point3d.Origin;
            Vector3d zAxis = Vector3d.ZAxis;
            //get polyline for edge cutter
            List<Point3d> navOneSeg = new List<Point3d>();
            {
                // Points 38 down to 30 walk the upper girdle from the tip (0, 1.1) to (0.5, 0).
                // The loop after it appends 31…38 mirrored to y → -y, continuing down to (0,
                // -1.1): 17 points in all.
                for (int i = 38; i > 29; i--) //girdle point 38-30  
                {
                    Point3d selectVertice = navGem.Vertices.Point3dAt(i);
                    navOneSeg.Add(selectVertice);
                }
                //offAxis collection girdle points first mesh 31- 38 
                for (int i = 31; i < 39; i++)
                {
                    Point3d selectVertice = navGem.Vertices.Point3dAt(i);
                    //mirror copy
                    var simpleMirror = Transform.Mirror(Plane.WorldZX);
                    // A Plane.WorldZX mirror flips only the sign of Y.
                    selectVertice.Transform(simpleMirror);
                    navOneSeg.Add(selectVertice);
                }
                // Reverse makes the list run from (0, -1.1) through (0.5, 0) to (0, 1.1).
                navOneSeg.Reverse();
                //project z = 0 for inner cutter lines
                for (int i = 0; i < navOneSeg.Count; i++)
                {
                    Point3d project = navOneSeg[i];
                    project.Z = 0;
                    navOneSeg[i] = project;
                }
                //every 4th girdle point to keep shape of whole navette
                List<Point3d> navAllSegNew = new List<Point3d>();
                // Every 4th of the 17 points keeps indices 0, 4, 8, 12 and 16: (0, -1.1), (0.369,
                // -0.604), (0.5, 0), (0.369, 0.604), (0, 1.1). The step fits only because 16 is a
                // multiple of 4, so both tips are kept.
                for (int i = 0; i < navOneSeg.Count; i += 4)
                {
                    Point3d selectVertice = navOneSeg[i];
                    navAllSegNew.Add(selectVertice);
                }

                //navette nurbscurve
                Curve navCurve = Curve.CreateInterpolatedCurve(navAllSegNew, 3);
                // A cubic through the five points gives the +X half. A duplicate turned π about Z
                // maps (x, y) to (-x, -y), so it runs from (0, 1.1) back to (0, -1.1) as the -X
                // half.
                Curve navCurveOVP = navCurve.DuplicateCurve();
                //rotate for whole shape
                navCurveOVP.Rotate(Math.PI, zAxis, centerPlane);

                List<Curve> joinCurve = new List<Curve>();
                joinCurve.Add(navCurve);
                joinCurve.Add(navCurveOVP);

                // JoinCurves links the halves where their ends meet within the document tolerance,
                // and element 0 is taken as the full outline.
                Curve[] joinedCurves = Curve.JoinCurves(joinCurve, doc.ModelAbsoluteTolerance);
                Curve navPoly = joinedCurves[0];

                //mesh to create girdle outline
                navGem.Unweld(0.001, false);
                // MeshNav collects the quarter and its YZ mirror to form the +Y half; navette then
                // takes that half and its ZX mirror.
                Mesh MeshNav = new Mesh();
                Mesh navette = new Mesh();
                {
                    MeshNav.Append(navGem);
                    Point3d MirrorOrigin = Point3d.Origin; //origin X Y Z
                    Vector3d MirrorPlaneZ = Vector3d.XAxis;// x axis
                    Plane MirrorPlaneX = new Plane(MirrorOrigin, MirrorPlaneZ);
                    var simpleMirror = Transform.Mirror(MirrorPlaneX);
                    navGem.Transform(simpleMirror);
                    MeshNav.Append(navGem);
                    //smooth only edge border for output
                    navette.Append(MeshNav);
                    // Mirroring MeshNav across the plane with normal Y moves the half to -Y, while
                    // navette already holds the unmirrored half from the Append just before.
                    Vector3d MirrorPlaneY = Vector3d.YAxis;// y axis
                    Plane YoffPlane = new Plane(MirrorOrigin, MirrorPlaneY);
                    var simpleyOff = Transform.Mirror(YoffPlane);
                    MeshNav.Transform(simpleyOff);
                    navette.Append(MeshNav);
                    // Orientation is unified across all four quarters before Compact and Weld join
                    // them at the axes.
                    navette.UnifyNormals();
                    navette.Compact();
                    navette.Weld(0.001);
                }



                Point3d centerPlaneS = Point3d.Origin; //origin X Y Z
                Vector3d orientPlane = Vector3d.ZAxis;// z xis
                Plane plane = new Plane(centerPlaneS, orientPlane);
                // The unit length of 2.2 (tips at y = ±1.1) is divided out. navLength 11 gives
                // factor 5 and tips at ±5.5. Width 1 becomes navWidth, and depth follows the
                // width.
                var navScale = Transform.Scale(plane, navWidth, navLength / 2.2, navWidth);
                navette.Transform(navScale);
                navPoly.Transform(navScale);//seperate scale  for poly curve

                return Tuple.Create(navette, navPoly);
            }
        }

        /// <summary>
        /// Builds a square stone from a quarter segment turned four times about Z and scales it
        /// uniformly so each girdle side is princeLength. It returns the mesh with a square outline
        /// at z = 0.
        /// </summary>
        public Tuple<Mesh, PolylineCurve> PrincessGem(double princeLength)
        {
            // The quarter segment has girdle corners at (±0.5, -0.5), a culet at z = -0.584, a
            // girdle band at ±0.013 and a table at z = 0.146.
            Mesh MeshSegment_gem = new Mesh();
            //Index of vertex,  Name of point, (X, Y, Z)

            //Index 0: Pc.; (0, 0, -0.584);
            MeshSegment_gem.Vertices.Add(0, 0, -0.584);

            //Index 1: p1; (-0.05, 0, -0.556);
            MeshSegment_gem.Vertices.Add(-0.05, 0, -0.556);

            //Index 2: p2; (-0, -0.05, -0.556);
            MeshSegment_gem.Vertices.Add(-0, -0.05, -0.556);

            //Index 3: p3; (0, -0.15, -0.491);
            MeshSegment_gem.Vertices.Add(0, -0.15, -0.491);

            //Index 4: p4; (0, -0.25, -0.421);
            MeshSegment_gem.Vertices.Add(0, -0.25, -0.421);

            //Index 5: p5; (-0.5, -0.5, -0.013);
            MeshSegment_gem.Vertices.Add(-0.5, -0.5, -0.013);

            //Index 6: p6; (0.5, -0.5, -0.013);
            MeshSegment_gem.Vertices.Add(0.5, -0.5, -0.013);

            //Index 7: p7; (-0.5, -0.5, 0.013);
            MeshSegment_gem.Vertices.Add(-0.5, -0.5, 0.013);

            //Index 8: p9; ( 0.5, -0.5, 0.013);
            MeshSegment_gem.Vertices.Add(0.5, -0.5, 0.013);

            //Index 9: p10; (-0.412, -0.36, 0.086);
            MeshSegment_gem.Vertices.Add(-0.412, -0.36, 0.086);

            //Index 10: p11; (-0.36, -0.413, 0.086);
            MeshSegment_gem.Vertices.Add(-0.36, -0.413, 0.086);

            //Index 11: p14; (0.36, -0.413, 0.086);
            MeshSegment_gem.Vertices.Add(0.36, -0.413, 0.086);

            //Index 12: p15; (-0.294, -0.294, 0.146);
            MeshSegment_gem.Vertices.Add(-0.294, -0.294, 0.146);

            //Index 13: p16; (0, -0.325, 0.146);
            MeshSegment_gem.Vertices.Add(0, -0.325, 0.146);

            //Index 14: p17; (0.294, -0.294, 0.146);
            MeshSegment_gem.Vertices.Add(0.294, -0.294, 0.146);

            //Index 15: p19; (-0.325, 0, 0.146);
            MeshSegment_gem.Vertices.Add(-0.325, 0, 0.146);

            //Index 16: p20; (0, 0, 0.146);
            MeshSegment_gem.Vertices.Add(0, 0, 0.146);

            //Index 17: p8; (-0.15, 0, -0.491);
            MeshSegment_gem.Vertices.Add(-0.15, 0, -0.491);

            //Index 18: Pl; (-0.25, 0, -0.421);
            MeshSegment_gem.Vertices.Add(-0.25, 0, -0.421);


            //Mesh faces for princess shape
            MeshSegment_gem.Faces.AddFace(0, 2, 5, 1);
            // Faces fan the pavilion around girdle corner 5, then add the girdle quad 5, 6, 8, 7,
            // the crown triangles, and the table quad 12, 13, 16, 15 reaching the centre 16.
            MeshSegment_gem.Faces.AddFace(2, 3, 5);
            MeshSegment_gem.Faces.AddFace(3, 4, 5);
            MeshSegment_gem.Faces.AddFace(4, 6, 5);
            MeshSegment_gem.Faces.AddFace(1, 5, 17);
            MeshSegment_gem.Faces.AddFace(17, 5, 18);
            MeshSegment_gem.Faces.AddFace(5, 6, 8, 7);
            MeshSegment_gem.Faces.AddFace(7, 8, 11, 10);
            MeshSegment_gem.Faces.AddFace(7, 10, 12);
            MeshSegment_gem.Faces.AddFace(8, 14, 11);
            MeshSegment_gem.Faces.AddFace(10, 13, 12);
            MeshSegment_gem.Faces.AddFace(10, 11, 13);
            MeshSegment_gem.Faces.AddFace(11, 14, 13);
            MeshSegment_gem.Faces.AddFace(12, 13, 16, 15); //table

            MeshSegment_gem.Unweld(0.001, false);

            //mesh to create girdle
            Mesh MeshPrinc = new Mesh();
            // Four 90° copies about Z; the segment's -Y girdle side becomes each of the four sides
            // in turn.
            for (int i = 0; i < 4; i++)
            {
                MeshPrinc.Append(MeshSegment_gem);
                Point3d centerPoint = Point3d.Origin; //origin X Y Z
                Vector3d orientPlane = Vector3d.ZAxis;// z xis
                MeshSegment_gem.Rotate(RhinoMath.ToRadians(90), orientPlane, centerPoint);
            }
            //smooth only edge border for output
            MeshPrinc.Compact();
            MeshPrinc.Weld(0.001);

            // Uniform scale: princeLength 5 puts the girdle corners at (±2.5, ±2.5) and the culet
            // at z = -2.92.
            MeshPrinc.Scale(princeLength);

            //create girdle profile curve for sweep
            List<Point3d> editPoints = new List<Point3d>();
            // Square corners run anticlockwise, with the first repeated to close. For princeLength
            // 5 they are (2.5, 2.5), (-2.5, 2.5), (-2.5, -2.5), (2.5, -2.5), (2.5, 2.5).
            Point3d newPoint = new Point3d(princeLength / 2, princeLength / 2, 0);
            editPoints.Add(newPoint);
            newPoint = new Point3d(-princeLength / 2, princeLength / 2, 0);
            editPoints.Add(newPoint);
            newPoint = new Point3d(-princeLength / 2, -princeLength / 2, 0);
            editPoints.Add(newPoint);
            newPoint = new Point3d(princeLength / 2, -princeLength / 2, 0);
            editPoints.Add(newPoint);
            newPoint = new Point3d(princeLength / 2, princeLength / 2, 0);
            editPoints.Add(newPoint);

            PolylineCurve approxCyrcle = new PolylineCurve(editPoints);
            return Tuple.Create(MeshPrinc, approxCyrcle);
        }

        /// <summary>
        /// Builds a trapeze step cut in one piece, with length tL, width tW1 at the +Y end and tW2
        /// at the -Y end after the final turn. It returns the mesh and a closed trapezoid outline
        /// at z = 0. tW1 must be non-zero because it divides tW2.
        /// </summary>
        public Tuple<Mesh, PolylineCurve> TrapGem(double tL, double tW1, double tW2)
        {
            double zakos = tW2 / tW1;  //which width base is bigger, 150/200  =  0.75  or 200/150 = 1.33
            double point1pmf = zakos + (1 - zakos) / 2;  //0.875,   1.167

            // Vertices on the -X end take their Y times zakos, and the pavilion and crown points
            // there take their Z times point1pmf. That end narrows or widens to tW2, while the +X
            // end keeps the unit baguette values. Equal widths give zakos 1 and point1pmf 1, a
            // plain rectangle.
            Mesh trapMesh = new Mesh();
            // With tW1 4 and tW2 2, zakos is 0.5 and point1pmf 0.75. Vertex 0 therefore sits at z
            // = -0.293 × 0.75 ≈ -0.220 before scaling, against -0.293 for vertex 1.
            trapMesh.Vertices.Add(-0.188, 0, -0.293 * point1pmf);  //0
            trapMesh.Vertices.Add(0.188, 0, -0.293);  //1
            trapMesh.Vertices.Add(-0.25, 0.1 * zakos, -0.247 * point1pmf); //2
            trapMesh.Vertices.Add(-0.25, -0.1 * zakos, -0.247 * point1pmf); //3
            trapMesh.Vertices.Add(0.25, -0.1, -0.247);   //4
            trapMesh.Vertices.Add(0.25, 0.1, -0.247);//5
            trapMesh.Vertices.Add(-0.438, 0.4 * zakos, -0.082 * point1pmf);  //6
            trapMesh.Vertices.Add(-0.438, -0.4 * zakos, -0.082 * point1pmf); //7
            trapMesh.Vertices.Add(0.438, -0.4, -0.082); //8
            trapMesh.Vertices.Add(0.438, 0.4, -0.082);  //9
            // The girdle corners 10–17 keep z = ±0.006 on both ends, so the girdle band stays
            // level even when the ends differ in depth.
            trapMesh.Vertices.Add(-0.5, 0.5 * zakos, -0.006); //10
            trapMesh.Vertices.Add(-0.5, -0.5 * zakos, -0.006);  //11
            trapMesh.Vertices.Add(0.5, -0.5, -0.006); //12
            trapMesh.Vertices.Add(0.5, 0.5, -0.006);  //13
            trapMesh.Vertices.Add(-0.5, 0.5 * zakos, 0.006); //14
            trapMesh.Vertices.Add(-0.5, -0.5 * zakos, 0.006);  //15
            trapMesh.Vertices.Add(0.5, -0.5, 0.006); //16
            trapMesh.Vertices.Add(0.5, 0.5, 0.006); //17
            trapMesh.Vertices.Add(-0.438, 0.4 * zakos, 0.06 * point1pmf); //18
            trapMesh.Vertices.Add(-0.438, -0.4 * zakos, 0.06 * point1pmf); //19
            trapMesh.Vertices.Add(0.438, -0.4, 0.06);  //20
            trapMesh.Vertices.Add(0.438, 0.4, 0.06); //21
            trapMesh.Vertices.Add(-0.375, 0.3 * zakos, 0.088 * point1pmf); //22
            trapMesh.Vertices.Add(-0.375, -0.3 * zakos, 0.088 * point1pmf); //23
            trapMesh.Vertices.Add(0.375, -0.3, 0.088);  //24
            trapMesh.Vertices.Add(0.375, 0.3, 0.088);  //25


            // Faces form rings of four quads round the whole stone, with no mirroring, from the
            // culet triangles and quads up to the table quad 22, 23, 24, 25. The fourth quad of
            // each ring, such as 9, 6, 10, 13, joins the last corner back to the first.
            trapMesh.Faces.AddFace(0, 3, 2);
            trapMesh.Faces.AddFace(0, 1, 4, 3);
            trapMesh.Faces.AddFace(1, 5, 4);
            trapMesh.Faces.AddFace(0, 2, 5, 1);
            trapMesh.Faces.AddFace(2, 3, 7, 6);
            trapMesh.Faces.AddFace(3, 4, 8, 7);
            trapMesh.Faces.AddFace(4, 5, 9, 8);
            trapMesh.Faces.AddFace(5, 2, 6, 9);
            trapMesh.Faces.AddFace(6, 7, 11, 10);
            trapMesh.Faces.AddFace(7, 8, 12, 11);
            trapMesh.Faces.AddFace(8, 9, 13, 12);
            trapMesh.Faces.AddFace(9, 6, 10, 13);
            trapMesh.Faces.AddFace(10, 11, 15, 14);
            trapMesh.Faces.AddFace(11, 12, 16, 15);
            trapMesh.Faces.AddFace(12, 13, 17, 16);
            trapMesh.Faces.AddFace(13, 10, 14, 17);
            trapMesh.Faces.AddFace(14, 15, 19, 18);
            trapMesh.Faces.AddFace(15, 16, 20, 19);
            trapMesh.Faces.AddFace(16, 17, 21, 20);
            trapMesh.Faces.AddFace(17, 14, 18, 21);
            trapMesh.Faces.AddFace(18, 19, 23, 22);
            trapMesh.Faces.AddFace(19, 20, 24, 23);
            trapMesh.Faces.AddFace(20, 21, 25, 24);
            trapMesh.Faces.AddFace(21, 18, 22, 25);
            trapMesh.Faces.AddFace(22, 23, 24, 25);

            // Unweld splits facet vertices so the faces stay flat-shaded through the transforms
            // that follow.
            trapMesh.Unweld(0.001, false);

            Point3d centerPlane = Point3d.Origin;
            Vector3d zAxis = Vector3d.ZAxis;
            Plane plane = new Plane(centerPlane, zAxis);
            // X becomes the length tL and Y the width tW1, and depth follows tL. The -X end is
            // then tW1 × zakos = tW2 wide. tW1 4 and tW2 2 give ±1 there and ±2 at +X.
            var sca = Transform.Scale(plane, tL, tW1, tL);
            trapMesh.Transform(sca);
            // A 90° anticlockwise turn about Z maps (x, y) to (-y, x). The tW2 end moves to -Y and
            // the tW1 end to +Y, matching the outline below.
            trapMesh.Rotate(RhinoMath.ToRadians(90), zAxis, centerPlane);

            // Normals are recomputed after the scale and turn, before Compact and Weld.
            trapMesh.RebuildNormals();
            //smooth only edge border for output
            trapMesh.Compact();
            trapMesh.Weld(0.001);


            //create girdle profile curve for sweep
            List<Point3d> editPoints = new List<Point3d>();
            // Outline corners: tW1 across the +Y end at y = tL/2 and tW2 across the -Y end. For tL
            // 6, tW1 4 and tW2 2 they are (2, 3), (-2, 3), (-1, -3), (1, -3), (2, 3).
            Point3d newPoint = new Point3d(tW1 / 2, tL / 2, 0);
            editPoints.Add(newPoint);
            newPoint = new Point3d(-tW1 / 2, tL / 2, 0);
            editPoints.Add(newPoint);
            newPoint = new Point3d(-tW2 / 2, -tL / 2, 0);
            editPoints.Add(newPoint);
            newPoint = new Point3d(tW2 / 2, -tL / 2, 0);
            editPoints.Add(newPoint);
            newPoint = new Point3d(tW1 / 2, tL / 2, 0);
            editPoints.Add(newPoint);

            // creates a polyline from the given list of editPoints and returns it as a curve object
            PolylineCurve approxCircle = new PolylineCurve(editPoints);


            return Tuple.Create(trapMesh, approxCircle);
        }

        /// <summary>
        /// Builds a trilliant with curved sides from a half model (x ≥ 0) mirrored across the YZ
        /// plane. The unit corners at (0, 0.577) and (±0.5, -0.289) form a triangle with sides of
        /// about 1, so a uniform scale by trilLength sets the corner-to-corner size. The outline is
        /// three arcs joined with the document tolerance.
        /// </summary>
        public Tuple<Mesh, Curve> TrilGem(RhinoDoc doc, double trilLength)
        {
            // The half model has its culet at z = -0.4, girdle rows 1–7 and 8–14 at z = ∓0.01, and
            // crown and table points 15–21 at z = 0.13.
            Mesh trilGem = new Mesh();
            //Index of vertex,  Name of point, (X, Y, Z)

            //Index 0: Pa2; (0, 0, -0.4);
            trilGem.Vertices.Add(0, 0, -0.4);

            //Index 1: *p8; (0, -0.423, -0.01); //PROFIL NURBS
            trilGem.Vertices.Add(0, -0.423, -0.01);

            //Index 2: p9; (0.292, -0.38, -0.01);
            trilGem.Vertices.Add(0.292, -0.38, -0.01);

            //Index 3: p10; (0.5, -0.289, -0.01);
            trilGem.Vertices.Add(0.5, -0.289, -0.01);

            //Index 4: p11; (0.476, -0.07, -0.01);
            trilGem.Vertices.Add(0.476, -0.07, -0.01);

            //Index 5: p12; (0.366, 0.211, -0.01);
            trilGem.Vertices.Add(0.366, 0.211, -0.01);

            //Index 6: p13; (0.179, 0.444, -0.01);
            trilGem.Vertices.Add(0.179, 0.444, -0.01);

            //Index 7: p14; (0, 0.577, -0.01); ////PROFIL NURBS
            trilGem.Vertices.Add(0, 0.577, -0.01);

            //Index 8: p49; (0, -0.423, 0.01);
            trilGem.Vertices.Add(0, -0.423, 0.01);

            //Index 9: p50; (0.292, -0.38, 0.01);
            trilGem.Vertices.Add(0.292, -0.38, 0.01);

            //Index 10: p51; (0.5, -0.289, 0.01);
            trilGem.Vertices.Add(0.5, -0.289, 0.01);

            //Index 11: p52; (0.476, -0.07, 0.01);
            trilGem.Vertices.Add(0.476, -0.07, 0.01);

            //Index 12: p53; (0.366, 0.211, 0.01);
            trilGem.Vertices.Add(0.366, 0.211, 0.01);

            //Index 13: p54; (0.179, 0.444, 0.01);
            trilGem.Vertices.Add(0.179, 0.444, 0.01);

            //Index 14: p55; (0, 0.577, 0.01);
            trilGem.Vertices.Add(0, 0.577, 0.01);

            //Index 15: p33; (0.095, -0.259, 0.13);
            trilGem.Vertices.Add(0.095, -0.259, 0.13);

            //Index 16: p34; (0.294, -0.17, 0.13);
            trilGem.Vertices.Add(0.294, -0.17, 0.13);

            //Index 17: p35; (0.27, 0.045, 0.13);
            trilGem.Vertices.Add(0.27, 0.045, 0.13);

            //Index 18: p36; (0.175, 0.209, 0.13);
            trilGem.Vertices.Add(0.175, 0.209, 0.13);

            //Index 19: p37; (0, 0.34, 0.13); /////PROFIL NURBS
            trilGem.Vertices.Add(0, 0.34, 0.13);
                        
            //Index 20: p32; (0, 0, 0.13);
            trilGem.Vertices.Add(0, 0, 0.13);

            //Index 21: p31; (-0, -0.259, 0.13); 
            trilGem.Vertices.Add(-0, -0.259, 0.13);

            //Face Generation
            trilGem.Faces.AddFace(0, 2, 1);
            // The pavilion is a fan of six triangles from culet 0 to the lower girdle row. Girdle
            // quads follow, then crown and table faces closing on the centre 20 and the -Y axis
            // point 21.
            trilGem.Faces.AddFace(0, 3, 2);
            trilGem.Faces.AddFace(0, 4, 3);
            trilGem.Faces.AddFace(0, 5, 4);
            trilGem.Faces.AddFace(0, 6, 5);
            trilGem.Faces.AddFace(0, 7, 6);
            trilGem.Faces.AddFace(1, 2, 9, 8);
            trilGem.Faces.AddFace(2, 3, 10, 9);
            trilGem.Faces.AddFace(3, 4, 11, 10);
            trilGem.Faces.AddFace(4, 5, 12, 11);
            trilGem.Faces.AddFace(5, 6, 13, 12);
            trilGem.Faces.AddFace(6, 7, 14, 13);
            trilGem.Faces.AddFace(8, 9, 15);
            trilGem.Faces.AddFace(9, 10, 16, 15);
            trilGem.Faces.AddFace(10, 11, 17, 16);
            trilGem.Faces.AddFace(11, 12, 17);
            trilGem.Faces.AddFace(12, 18, 17);
            trilGem.Faces.AddFace(12, 13, 18);
            trilGem.Faces.AddFace(13, 14, 19, 18);
            trilGem.Faces.AddFace(15, 16, 17, 20);
            trilGem.Faces.AddFace(17, 18, 19, 20);
            trilGem.Faces.AddFace(8, 15, 21);
            trilGem.Faces.AddFace(15, 20, 21);

            Point3d centerPlane = Point3d.Origin;
            Vector3d zAxis = Vector3d.ZAxis;
            //polyline for edit swept global mesh gem object for sweep function
            List<Point3d> editPoints = new List<Point3d>();
            {
                //get 3 points for profile curve
                for (int i = 10; i < 15; i += 2)
                {
                    // i takes 10, 12 and 14: the corner (0.5, -0.289), the mid-side point (0.366,
                    // 0.211) and the top corner (0, 0.577), which together describe one side.
                    Point3d selectVertice = trilGem.Vertices.Point3dAt(i);
                    editPoints.Add(selectVertice);
                }
                //projection tp flat path for girdle
                for (int i = 0; i < editPoints.Count; i++)
                {
                    Point3d point_x = editPoints[i];
                    point_x.Z = 0;
                    editPoints[i] = point_x;
                }
                // A cubic through the three flattened points. The mid-side point lies farther from
                // the centre than the chord's midpoint (0.25, 0.144), so the side bows outward.
                Curve trilShape = Curve.CreateInterpolatedCurve(editPoints, 3);                
                List<Curve> triliCurves = new List<Curve>();
                // Each pass adds the side and then replaces it with a copy turned 120°. That turn
                // maps (0.5, -0.289) to (0, 0.577) and (0, 0.577) to (-0.5, -0.289), so each side
                // starts where the previous one ends. The copy made on the last pass is not added.
                for (int i = 0; i < 3; i++)
                {
                    triliCurves.Add(trilShape);
                    Curve trilShapeOVP = trilShape.DuplicateCurve();
                    trilShapeOVP.Rotate(RhinoMath.ToRadians(120), zAxis, centerPlane);
                    trilShape = trilShapeOVP;
                }
                // JoinCurves chains the three sides within the document tolerance, and element 0
                // is taken as the closed outline.
                Curve[] joinedCurves = Curve.JoinCurves(triliCurves, doc.ModelAbsoluteTolerance);
                Curve trilPath = joinedCurves[0];


                //mesh to create for outter cutter
                trilGem.Unweld(0.001, false);
                Mesh trilGem2 = new Mesh();
                {
                    // The +X half is appended, then mirrored across the plane with normal X and
                    // appended again; UnifyNormals aligns the halves' orientation before Compact
                    // and Weld.
                    trilGem2.Append(trilGem);
                    Point3d MirrorOrigin = Point3d.Origin; //origin X Y Z
                    Vector3d MirrorPlane = Vector3d.XAxis;// x axis
                    Plane MirrorPlane1 = new Plane(MirrorOrigin, MirrorPlane);
                    var simpleMirror2 = Transform.Mirror(MirrorPlane1);
                    trilGem.Transform(simpleMirror2);
                    trilGem2.Append(trilGem);
                    trilGem2.UnifyNormals();
                    //smooth only edge border for output
                    trilGem2.Compact();
                    trilGem2.Weld(0.001);
                }

                // Uniform scale in world XY: trilLength 6 places the corners at about (0, 3.46)
                // and (±3, -1.73) and the culet at z = -2.4.
                var scaleTrans = Transform.Scale(Plane.WorldXY, trilLength, trilLength, trilLength);
                trilGem2.Transform(scaleTrans);
                trilPath.Transform(scaleTrans);

                return Tuple.Create(trilGem2, trilPath);
            }


        }//end trilgem

        /// <summary>
        /// Builds a trigon from a half model mirrored across the YZ plane, scaled uniformly by
        /// triLength. It is returned with a straight-sided triangle outline at z = 0. The corners
        /// match the trilliant's, so the same length gives the same corner positions.
        /// </summary>
        public Tuple<Mesh, Curve> TriGem(RhinoDoc doc, double triLength)
        {
            // The half model has culet 0 at z = -0.4, girdle corners 2, 3 (lower) and 4, 5 (upper)
            // at z = ∓0.01, the -Y side midpoints 10 and 11, and crown and table points 6, 7, 8
            // and 12 at z = 0.13.
            Mesh trigonMesh = new Mesh();
            //Index of vertex,  Name of point, (X, Y, Z)

            //Index 0: Pa2; (0, 0, -0.4);
            trigonMesh.Vertices.Add(0, 0, -0.4);

            //Index 1: p8; (0.087, 0.05, -0.32);
            trigonMesh.Vertices.Add(0.087, 0.05, -0.32);

            //Index 2: *p14; (0, 0.577, -0.01);
            trigonMesh.Vertices.Add(0, 0.577, -0.01);

            //Index 3: p9; (0.5, -0.289, -0.01);
            trigonMesh.Vertices.Add(0.5, -0.289, -0.01);

            //Index 4: *p49; (0, 0.577, 0.01);
            trigonMesh.Vertices.Add(0, 0.577, 0.01);

            //Index 5:  *p55; (0.5, -0.289, 0.01);
            trigonMesh.Vertices.Add(0.5, -0.289, 0.01);

            //Index 6: p54; (0.178, 0.102, 0.13);
            trigonMesh.Vertices.Add(0.178, 0.102, 0.13);

            //Index 7: *p37; (0, 0.34, 0.13);
            trigonMesh.Vertices.Add(0, 0.34, 0.13);

            //Index 8: p34; (0.294, -0.17, 0.13);
            trigonMesh.Vertices.Add(0.294, -0.17, 0.13);

            //Index 9: p38; (0, -0.1, -0.32);
            trigonMesh.Vertices.Add(0, -0.1, -0.32);

            //Index 10: *Pc.; (0, -0.289, -0.01);
            trigonMesh.Vertices.Add(0, -0.289, -0.01);

            //Index 11: p53; (0, -0.289, 0.01);
            trigonMesh.Vertices.Add(0, -0.289, 0.01);

            //Index 12: p31; (0, -0.205, 0.13);
            trigonMesh.Vertices.Add(0, -0.205, 0.13);


            //Mesh faces for trigon shape
            trigonMesh.Faces.AddFace(0, 1, 2);
            // Faces: three pavilion triangles from the culet, the girdle quad 2, 3, 5, 4, crown
            // faces to 6, 7, 8 and 12, then the -Y side through 9, 10 and 11.
            trigonMesh.Faces.AddFace(0, 1, 3);
            trigonMesh.Faces.AddFace(1, 2, 3);
            trigonMesh.Faces.AddFace(2, 3, 5, 4);
            trigonMesh.Faces.AddFace(4, 5, 6);
            trigonMesh.Faces.AddFace(6, 5, 8);
            trigonMesh.Faces.AddFace(4, 6, 7);
            trigonMesh.Faces.AddFace(7, 6, 8, 12);
            trigonMesh.Faces.AddFace(0, 9, 3);
            trigonMesh.Faces.AddFace(10, 9, 3);
            trigonMesh.Faces.AddFace(3, 5, 11, 10);
            trigonMesh.Faces.AddFace(5, 12, 11); //center
            trigonMesh.Faces.AddFace(5, 12, 8);

            {
                //mesh to create girdle outline
                trigonMesh.Unweld(0.001, false);
                Mesh plainTrigon = new Mesh();
                {
                    // The +X half is appended, mirrored across the plane with normal X, and
                    // appended again; UnifyNormals then aligns the halves before Compact and Weld.
                    plainTrigon.Append(trigonMesh);
                    Point3d mirrorOrigin = Point3d.Origin; //origin X Y Z
                    Vector3d MirrorPlane = Vector3d.XAxis;// x axis
                    Plane mirrorRuler = new Plane(mirrorOrigin, MirrorPlane);
                    var mirrorMotion = Transform.Mirror(mirrorRuler);
                    trigonMesh.Transform(mirrorMotion);
                    plainTrigon.Append(trigonMesh);
                    //smooth only edge border for output
                    plainTrigon.UnifyNormals();
                    plainTrigon.Compact();
                    plainTrigon.Weld(0.001);
                }

                //polyline for TRIG outline corner cut
                Rhino.Collections.Point3dList cornerCutl = new Rhino.Collections.Point3dList(3)
                {
                    { 0, 0.577, 0 },   //point14
                    { 0.5, -0.289, 0 },  //point9
                    { -0.5, -0.289, 0 },  //point10
                    { 0, 0.577, 0 }
                };
                // The four points, with the first repeated, close the triangle, and degree 1 makes
                // the interpolated curve straight between them with sharp corners. The capacity of
                // 3 only reserves space; all four points are stored.
                Curve trigGiPoly = Curve.CreateInterpolatedCurve(cornerCutl, 1); //1 for sharp corners

                // triLength 6 gives corners at about (0, 3.46) and (±3, -1.73) and the culet at z
                // = -2.4, the same as the trilliant at that size.
                var scaleItUp = Transform.Scale(Plane.WorldXY, triLength, triLength, triLength);
                plainTrigon.Transform(scaleItUp);
                trigGiPoly.Transform(scaleItUp);

                return Tuple.Create(plainTrigon, trigGiPoly);
            }
        }//end trigon gem

        /// <summary>
        /// Builds a cushion from a quarter segment turned four times about Z, then stretches it to
        /// cushLength along X and cushWidth along Y and in depth. The outline is four flattened
        /// quarter curves, joined and then rebuilt into one smooth curve.
        /// </summary>
        public Tuple<Mesh, Curve> CushGem(RhinoDoc doc, double cushLength, double cushWidth)
        {
            // The quarter segment sits in the -X/-Y quadrant. Girdle rows 3–11 and 12–20 curve
            // from (-0.5, 0) to (0, -0.5) through (-0.387, -0.387); culet 0 is at z = -0.444 and
            // table centre 27 at z = 0.16.
            Mesh cushMesh = new Mesh();
            //Index of vertex,  Name of point, (X, Y, Z)

            //Index 0: Pa2; (0, 0, -0.444);
            cushMesh.Vertices.Add(0, 0, -0.444);

            //Index 1: p1; (-0.142, 0, -0.366);
            cushMesh.Vertices.Add(-0.142, 0, -0.366);

            //Index 2: p2; (0, -0.142, -0.366);
            cushMesh.Vertices.Add(0, -0.142, -0.366);

            //Index 3: p7; (-0.5, 0, -0.018);
            cushMesh.Vertices.Add(-0.5, 0, -0.018);

            //Index 4: p8; (-0.495, -0.14, -0.006);
            cushMesh.Vertices.Add(-0.495, -0.14, -0.006);

            //Index 5: *p9; (-0.47, -0.24, -0.018); 
            cushMesh.Vertices.Add(-0.47, -0.24, -0.018);

            //Index 6: p10; (-0.441, -0.317, -0.007);
            cushMesh.Vertices.Add(-0.441, -0.317, -0.007);

            //Index 7: p11; (-0.387, -0.387, -0.018);
            cushMesh.Vertices.Add(-0.387, -0.387, -0.018);

            //Index 8: p12; (-0.317, -0.441, -0.007);
            cushMesh.Vertices.Add(-0.317, -0.441, -0.007);

            //Index 9: p13; (-0.24, -0.47, -0.018);
            cushMesh.Vertices.Add(-0.24, -0.47, -0.018);

            //Index 10: p14; (-0.14, -0.495, -0.006);
            cushMesh.Vertices.Add(-0.14, -0.495, -0.006);

            //Index 11: p15; (0, -0.5, -0.018);
            cushMesh.Vertices.Add(0, -0.5, -0.018);

            //Index 12: p23; (-0.5, 0, 0.014);
            cushMesh.Vertices.Add(-0.5, 0, 0.014);

            //Index 13: p24; (-0.495, -0.14, 0.006);
            cushMesh.Vertices.Add(-0.495, -0.14, 0.006);

            //Index 14: p25; (-0.47, -0.24, 0.014);
            cushMesh.Vertices.Add(-0.47, -0.24, 0.014);

            //Index 15: *p26; (-0.441, -0.317, 0.006);
            cushMesh.Vertices.Add(-0.441, -0.317, 0.006);

            //Index 16: p27; (-0.387, -0.387, 0.014);
            cushMesh.Vertices.Add(-0.387, -0.387, 0.014);

            //Index 17: p28; (-0.317, -0.441, 0.006);
            cushMesh.Vertices.Add(-0.317, -0.441, 0.006);

            //Index 18: *p29; (-0.24, -0.47, 0.014);
            cushMesh.Vertices.Add(-0.24, -0.47, 0.014);

            //Index 19: p30; (-0.14, -0.495, 0.006);
            cushMesh.Vertices.Add(-0.14, -0.495, 0.006);

            //Index 20: p31; (0, -0.5, 0.014);
            cushMesh.Vertices.Add(0, -0.5, 0.014);

            //Index 21: p39; (-0.321, -0.188, 0.12);
            cushMesh.Vertices.Add(-0.321, -0.188, 0.12);

            //Index 22: *p40; (-0.188, -0.321, 0.12);
            cushMesh.Vertices.Add(-0.188, -0.321, 0.12);

            //Index 23: p41; (0.188, -0.321, 0.12);
            cushMesh.Vertices.Add(0.188, -0.321, 0.12);

            //Index 24: p42; (-0.254, 0, 0.16);
            cushMesh.Vertices.Add(-0.254, 0, 0.16);

            //Index 25: *p43; (-0.205, -0.205, 0.16);
            cushMesh.Vertices.Add(-0.205, -0.205, 0.16);

            //Index 26: p44; (0, -0.254, 0.16);
            cushMesh.Vertices.Add(0, -0.254, 0.16);

            //Index 27: Pal; (0, 0, 0.16);
            cushMesh.Vertices.Add(0, 0, 0.16);

            //Mesh faces for cushion shape
            cushMesh.Faces.AddFace(0, 2, 7, 1); //center
            // Faces: pavilion quads from culet 0 and points 1 and 2 out to the lower girdle row,
            // girdle band quads from 3–11 to 12–20, then crown and table faces up to the centre
            // 27.
            cushMesh.Faces.AddFace(1, 5, 4, 3);
            cushMesh.Faces.AddFace(1, 7, 6, 5);
            cushMesh.Faces.AddFace(2, 9, 8, 7);
            cushMesh.Faces.AddFace(2, 11, 10, 9);
            cushMesh.Faces.AddFace(3, 4, 13, 12);
            cushMesh.Faces.AddFace(4, 5, 14, 13);
            cushMesh.Faces.AddFace(5, 6, 15, 14); //profile profile etc.
            cushMesh.Faces.AddFace(6, 7, 16, 15);
            cushMesh.Faces.AddFace(7, 8, 17, 16);
            cushMesh.Faces.AddFace(8, 9, 18, 17);
            cushMesh.Faces.AddFace(9, 10, 19, 18);
            cushMesh.Faces.AddFace(10, 11, 20, 19);
            cushMesh.Faces.AddFace(12, 13, 14, 21);
            cushMesh.Faces.AddFace(14, 15, 16, 21);
            cushMesh.Faces.AddFace(16, 22, 25, 21);
            cushMesh.Faces.AddFace(16, 17, 18, 22);
            cushMesh.Faces.AddFace(18, 19, 20, 22);
            cushMesh.Faces.AddFace(22, 20, 23, 26);
            cushMesh.Faces.AddFace(21, 25, 24);
            cushMesh.Faces.AddFace(22, 26, 25);//center
            cushMesh.Faces.AddFace(24, 25, 26, 27);

           

            //polyline for edit swept global mesh gem object for the OUTER EDGE CUTTER  (whole outer border)
            List<Point3d> editPoints = new List<Point3d>();
            {
                // Every second upper girdle point, 12, 14, 16, 18 and 20: (-0.5, 0), (-0.47,
                // -0.24), (-0.387, -0.387), (-0.24, -0.47), (0, -0.5).
                for (int i = 12; i < 21; i += 2) //CREATE INTERPOLATE CURVE PROFILE
                {
                    Point3d selectVertice = cushMesh.Vertices.Point3dAt(i);
                    editPoints.Add(selectVertice);
                }
                //project girdle points to flat
                for (int i = 0; i < editPoints.Count; i++)
                {
                    Point3d point_x = editPoints[i];
                    point_x.Z = 0;
                    editPoints[i] = point_x;
                }
                // A cubic through the five flattened points spans one quarter of the outline, from
                // the -X axis to the -Y axis.
                Curve cushInter = Curve.CreateInterpolatedCurve(editPoints, 3);
              
                //mesh to create girdle outline
                //copy profile for rotation
                List<Curve> cushShape = new List<Curve>();
                Point3d zerovalue = Point3d.Origin; //origin X Y Z
                Vector3d rotationPlane = Vector3d.ZAxis;// z xis
                // Each pass adds the quarter and replaces it with a copy turned 90° anticlockwise.
                // (-0.5, 0) maps to (0, -0.5), so each quarter starts where the last one ends and
                // the four close the loop.
                for (int i = 0; i < 4; i++)
                {
                    cushShape.Add(cushInter);
                    Curve rotatedCopy = cushInter.DuplicateCurve();
                    rotatedCopy.Rotate(RhinoMath.ToRadians(90), rotationPlane, zerovalue);
                    cushInter = rotatedCopy;
                }
                Curve[] joinedCurves = Curve.JoinCurves(cushShape, doc.ModelAbsoluteTolerance);
                // The joined four-part curve is then rebuilt below as one cubic with 14 control
                // points, smoothing the joins. The false argument lets tangents at the ends
                // change.
                Curve cushPoly = joinedCurves[0];
                //rebuild for girdle path
                Curve cushPo = cushPoly.Rebuild(14, 3, false);

                //mesh to create girdle
                cushMesh.Unweld(0.001, false);
                Mesh plainCushion = new Mesh();
                {
                    // The same four 90° turns about the same axis and centre as the outline, so
                    // mesh and curve line up.
                    for (int i = 0; i < 4; i++)
                    {
                        plainCushion.Append(cushMesh);
                        cushMesh.Rotate(RhinoMath.ToRadians(90), rotationPlane, zerovalue);
                    }
                    //smooth only edge border for output
                    plainCushion.Compact();
                    plainCushion.Weld(0.001);
                }

                Point3d centerPlane1 = Point3d.Origin; //origin X Y Z
                Vector3d zAxis1 = Vector3d.ZAxis;// z xis
                Plane plane1 = new Plane(centerPlane1, zAxis1);
                // cushLength 8 and cushWidth 6 put the girdle at x = ±4 and y = ±3. Depth follows
                // the width, putting the culet at z = -2.664.
                var scaleTrans = Transform.Scale(plane1, cushLength, cushWidth, cushWidth);
                plainCushion.Transform(scaleTrans);
                cushPo.Transform(scaleTrans);

                return Tuple.Create(plainCushion, cushPo);
            }
        }

        /// <summary>
        /// Builds an antique cushion with CushGem's segment layout and face list but different
        /// coordinates. Its outline is made differently: each piece runs corner to corner along one
        /// side rather than axis to axis, and the joined curve is not rebuilt.
        /// </summary>
        public Tuple<Mesh, Curve> AntGem(RhinoDoc doc, double antLength, double antWidth)
        {
            // The quarter segment sits in the -X/-Y quadrant, with its girdle corner at (-0.419,
            // -0.419) and sides reaching (-0.5, 0) and (0, -0.5). The culet is at z = -0.44 and
            // the table at z = 0.16.
            Mesh antiMesh = new Mesh();
            //Index of vertex,  Name of point, (X, Y, Z)

            //Index 0: Pa2; (0, 0, -0.44);
            antiMesh.Vertices.Add(0, 0, -0.44);

            //Index 1: p1; (-0.115, 0, -0.382);
            antiMesh.Vertices.Add(-0.115, 0, -0.382);

            //Index 2: p2; (0, -0.115, -0.382);
            antiMesh.Vertices.Add(0, -0.115, -0.382);

            //Index 3: p7; (-0.5, 0, -0.014);
            antiMesh.Vertices.Add(-0.5, 0, -0.014);

            //Index 4: p8; (-0.491, -0.14, -0.008);
            antiMesh.Vertices.Add(-0.491, -0.14, -0.008);

            //Index 5: *p9; (-0.473, -0.245, -0.014); 
            antiMesh.Vertices.Add(-0.473, -0.245, -0.014);

            //Index 6: p10; (-0.451, -0.328, -0.011);
            antiMesh.Vertices.Add(-0.451, -0.328, -0.011);

            //Index 7: p11; (-0.419, -0.419, -0.014);
            antiMesh.Vertices.Add(-0.419, -0.419, -0.014);

            //Index 8: p12; (-0.328, -0.451, -0.011);
            antiMesh.Vertices.Add(-0.328, -0.451, -0.011);

            //Index 9: p13; (-0.245, -0.473, -0.014);
            antiMesh.Vertices.Add(-0.245, -0.473, -0.014);

            //Index 10: p14; (-0.14, -0.491, -0.008);
            antiMesh.Vertices.Add(-0.14, -0.491, -0.008);

            //Index 11: p15; (0, -0.5, -0.014);
            antiMesh.Vertices.Add(0, -0.5, -0.014);

            //Index 12: p23; (-0.5, 0, 0.014);
            antiMesh.Vertices.Add(-0.5, 0, 0.014);

            //Index 13: p24; (-0.491, -0.14, 0.009);
            antiMesh.Vertices.Add(-0.491, -0.14, 0.009);

            //Index 14: p25; (-0.473, -0.245, 0.014);
            antiMesh.Vertices.Add(-0.473, -0.245, 0.014);

            //Index 15: *p26; (-0.451, -0.328, 0.011);
            antiMesh.Vertices.Add(-0.451, -0.328, 0.011);

            //Index 16: p27; (-0.419, -0.419, 0.014);
            antiMesh.Vertices.Add(-0.419, -0.419, 0.014);

            //Index 17: p28; (-0.328, -0.451, 0.011);
            antiMesh.Vertices.Add(-0.328, -0.451, 0.011);

            //Index 18: *p29; (-0.245, -0.473, 0.014);
            antiMesh.Vertices.Add(-0.245, -0.473, 0.014);

            //Index 19: p30; (-0.14, -0.491, 0.009);
            antiMesh.Vertices.Add(-0.14, -0.491, 0.009);

            //Index 20: p31; (0, -0.5, 0.014);
            antiMesh.Vertices.Add(0, -0.5, 0.014);

            //Index 21: p39; (-0.357, -0.241, 0.109);
            antiMesh.Vertices.Add(-0.357, -0.241, 0.109);

            //Index 22: *p40; (-0.241, -0.357, 0.109);
            antiMesh.Vertices.Add(-0.241, -0.357, 0.109);

            //Index 23: p41; (0.241, -0.357, 0.109);
            antiMesh.Vertices.Add(0.241, -0.357, 0.109);

            //Index 24: p42; (-0.28, 0, 0.16);
            antiMesh.Vertices.Add(-0.28, 0, 0.16);

            //Index 25: *p43; (-0.234, -0.234, 0.16);
            antiMesh.Vertices.Add(-0.234, -0.234, 0.16);

            //Index 26: p44; (0, -0.28, 0.16);
            antiMesh.Vertices.Add(0, -0.28, 0.16);

            //Index 27: Pal; (0, 0, 0.16);
            antiMesh.Vertices.Add(0, 0, 0.16);

            //Faces for antique shape            
            {


                // The face list matches CushGem's index for index, so the vertex numbering above
                // must keep that layout.
                antiMesh.Faces.AddFace(0, 2, 7, 1); //center
                antiMesh.Faces.AddFace(1, 5, 4, 3);
                antiMesh.Faces.AddFace(1, 7, 6, 5);
                antiMesh.Faces.AddFace(2, 9, 8, 7);
                antiMesh.Faces.AddFace(2, 11, 10, 9);
                antiMesh.Faces.AddFace(3, 4, 13, 12);
                antiMesh.Faces.AddFace(4, 5, 14, 13);
                antiMesh.Faces.AddFace(5, 6, 15, 14); //profile profile etc.
                antiMesh.Faces.AddFace(6, 7, 16, 15);
                antiMesh.Faces.AddFace(7, 8, 17, 16);
                antiMesh.Faces.AddFace(8, 9, 18, 17);
                antiMesh.Faces.AddFace(9, 10, 19, 18);
                antiMesh.Faces.AddFace(10, 11, 20, 19);
                antiMesh.Faces.AddFace(12, 13, 14, 21);
                antiMesh.Faces.AddFace(14, 15, 16, 21);
                antiMesh.Faces.AddFace(16, 22, 25, 21);
                antiMesh.Faces.AddFace(16, 17, 18, 22);
                antiMesh.Faces.AddFace(18, 19, 20, 22);
                antiMesh.Faces.AddFace(22, 20, 23, 26);
                antiMesh.Faces.AddFace(21, 25, 24);
                antiMesh.Faces.AddFace(22, 26, 25);//center
                antiMesh.Faces.AddFace(24, 25, 26, 27);
            }

            List<Point3d> editPoints = new List<Point3d>();
            {
                // Points 16…20 run from the corner (-0.419, -0.419) to the axis point (0, -0.5).
                for (int i = 16; i < 21; i++) //CREATE INTERPOLATE CURVE PROFILE
                {
                    Point3d selectVertice = antiMesh.Vertices.Point3dAt(i);
                    editPoints.Add(selectVertice);
                }
                // Points 19…16 are mirrored to x → -x, continuing the side from (0, -0.5) to the
                // corner (0.419, -0.419): nine points in all.
                for (int i = 19; i > 15; i--)
                {
                    Point3d selectVertice = antiMesh.Vertices.Point3dAt(i); //19-16
                    var mirrorYZ = Transform.Mirror(Plane.WorldYZ);
                    selectVertice.Transform(mirrorYZ);
                    editPoints.Add(selectVertice);
                }
                //project girdle points to flat
                for (int i = 0; i < editPoints.Count; i++)
                {
                    Point3d point_x = editPoints[i];
                    point_x.Z = 0;
                    editPoints[i] = point_x;
                }

                //every second point for the profile
                List<Point3d> editPointsP = new List<Point3d>();
                // Every second point keeps indices 0, 2, 4, 6 and 8: (-0.419, -0.419), (-0.245,
                // -0.473), (0, -0.5), (0.245, -0.473), (0.419, -0.419).
                for (int i = 0; i < editPoints.Count; i += 2)
                {
                    editPointsP.Add(editPoints[i]);
                }
                // A cubic through these five points gives the whole -Y side, corner to corner.
                Curve sideCurve = Curve.CreateInterpolatedCurve(editPointsP, 3);

                //mesh to create girdle outline
                //copy profile for rotation
                List<Curve> padPoly = new List<Curve>();
                Point3d zerovalue = Point3d.Origin; //origin X Y Z
                Vector3d rotationPlane = Vector3d.ZAxis;// z xis
                // Four 90° anticlockwise turns. The end corner at -45° goes to 45°, and the start
                // corner at 225° goes to 315°, which is the previous side's end, so the sides
                // chain into one loop.
                for (int i = 0; i < 4; i++)
                {
                    padPoly.Add(sideCurve);
                    Curve rotatedCopy = sideCurve.DuplicateCurve();
                    rotatedCopy.Rotate(RhinoMath.ToRadians(90), rotationPlane, zerovalue);
                    sideCurve = rotatedCopy;
                }
                Curve[] joinedCurves = Curve.JoinCurves(padPoly, doc.ModelAbsoluteTolerance);
                // JoinCurves used the document tolerance, and element 0 is taken as the closed
                // outline.
                Curve antOutline = joinedCurves[0];

                antiMesh.Unweld(0.001, false);

                Mesh plainAnti = new Mesh();
                // Four 90° copies about the same axis and centre as the outline sides, so the
                // girdle and outline match.
                for (int i = 0; i < 4; i++)
                {
                    plainAnti.Append(antiMesh);
                    antiMesh.Rotate(RhinoMath.ToRadians(90), rotationPlane, zerovalue);

                }
                //smooth only edge border for output
                plainAnti.Compact();
                plainAnti.Weld(0.001);

                Point3d centerPlane1 = Point3d.Origin; //origin X Y Z
                Vector3d zAxis1 = Vector3d.ZAxis;// z xis
                Plane plane1 = new Plane(centerPlane1, zAxis1);
                // antLength 8 and antWidth 6 put the corners at (±3.352, ±2.514) and the axis
                // points at x = ±4 and y = ±3.
                var scaleTrans = Transform.Scale(plane1, antLength, antWidth, antWidth);
                plainAnti.Transform(scaleTrans);
                antOutline.Transform(scaleTrans);

                return Tuple.Create(plainAnti, antOutline);
            }
        }

        /// <summary>
        /// Builds a heart from a half model with PearGem's face list. It flips the half across the
        /// ZX plane, mirrors it across the YZ plane for the other half, normalises it to about 1 ×
        /// 1, and scales it to heartWidth × heartLength. The mesh is returned with a joined outline
        /// at z = 0.
        /// </summary>
        public Tuple<Mesh, Curve> HeartGem(double heartLength, double heartWidth)
        {
            // The half model (x ≥ 0) has its notch where the lobes meet at (0, -0.179), its tip at
            // (0, 0.688) and its widest girdle point at x = 0.487. The flip further down moves the
            // tip to -Y.
            Mesh heartMesh = new Mesh();
            //Index of vertex,  Name of point, (X, Y, Z)

            //Index 0: Pavillion Point 8; (0, 0, -0.461)
            heartMesh.Vertices.Add(0, 0, -0.461);

            //Index 1: Pavillion Point 3; (0.052, -0.078, -0.353)
            heartMesh.Vertices.Add(0.052, -0.078, -0.353);

            //Index 2: *Pavillion Point 2; (0.125, -0.033, -0.353)
            heartMesh.Vertices.Add(0.125, -0.033, -0.353);

            //Index 3: Pavillion cot; (0.125, 0.049, -0.353)
            heartMesh.Vertices.Add(0.125, 0.049, -0.353);

            //Index 4: *tak; (0, 0.127, -0.377)
            heartMesh.Vertices.Add(0, 0.127, -0.377);

            //Index 5: Crown nr 1; (0, -0.179, -0.061)
            heartMesh.Vertices.Add(0, -0.179, -0.061);

            //Index 6: p9; (0.089, -0.235, -0.021)
            heartMesh.Vertices.Add(0.089, -0.235, -0.021);

            //Index 7: p10; (0.191, -0.266, -0.039);
            heartMesh.Vertices.Add(0.191, -0.266, -0.039);

            //Index 8: p11; (0.278, -0.26, -0.02);
            heartMesh.Vertices.Add(0.278, -0.26, -0.02);

            //Index 9: p12; (0.36, -0.23, -0.029);
            heartMesh.Vertices.Add(0.36, -0.23, -0.029);

            //Index 10: p13; (0.416, -0.174, -0.02);
            heartMesh.Vertices.Add(0.416, -0.174, -0.02);

            //Index 11: p14; (0.45, -0.119, -0.029);
            heartMesh.Vertices.Add(0.45, -0.119, -0.029);

            //Index 12: p15; (0.477, -0.061, -0.02);
            heartMesh.Vertices.Add(0.477, -0.061, -0.02);

            //Index 13: p16; (0.487, 0, -0.029);
            heartMesh.Vertices.Add(0.487, 0, -0.029);

            //Index 14: p17; (0.487, 0.097, -0.02);
            heartMesh.Vertices.Add(0.487, 0.097, -0.02);

            //Index 15:  p18; (0.467, 0.193, -0.029);
            heartMesh.Vertices.Add(0.467, 0.193, -0.029);

            //Index 16:  p19; (0.426, 0.287, -0.02);
            heartMesh.Vertices.Add(0.426, 0.287, -0.02);

            //Index 17:  p20; (0.369, 0.378, -0.029);
            heartMesh.Vertices.Add(0.369, 0.378, -0.029);

            //Index 18:  p21; (0.297, 0.464, -0.02);
            heartMesh.Vertices.Add(0.297, 0.464, -0.02);

            //Index 19:  p22; (0.211, 0.545, -0.029);
            heartMesh.Vertices.Add(0.211, 0.545, -0.029);

            //Index 20:  p23; (0.112, 0.62, -0.02);
            heartMesh.Vertices.Add(0.112, 0.62, -0.02);

            //Index 21:  p25     (0, 0.688, -0.029);
            heartMesh.Vertices.Add(0, 0.688, -0.029);

            //Index 22: p124;   (0, -0.179, 0.041);
            heartMesh.Vertices.Add(0, -0.179, 0.041);

            //Index 23: p26;    (0.089, -0.235, 0.001);
            heartMesh.Vertices.Add(0.089, -0.235, 0.001);

            //Index 24: p27;    (0.191, -0.266, 0.019);
            heartMesh.Vertices.Add(0.191, -0.266, 0.019);

            //Index 25: p28;    (0.278, -0.26, 0);
            heartMesh.Vertices.Add(0.278, -0.26, 0);

            //Index 26: p29;    (0.36, -0.23, 0.009);
            heartMesh.Vertices.Add(0.36, -0.23, 0.009);

            //Index 27: p30;    (0.416, -0.174, 0);
            heartMesh.Vertices.Add(0.416, -0.174, 0);

            //Index 28: p31;    (0.45, -0.119, 0.009);
            heartMesh.Vertices.Add(0.45, -0.119, 0.009);

            //Index 29: p32;    (0.477, -0.061, 0);
            heartMesh.Vertices.Add(0.477, -0.061, 0);

            //Index 30: p33;    (0.487, 0, 0.009);
            heartMesh.Vertices.Add(0.487, 0, 0.009);

            //Index 31: p34;    (0.487, 0.097, 0);
            heartMesh.Vertices.Add(0.487, 0.097, 0);

            //Index 32: p35;    (0.467, 0.193, 0.009);
            heartMesh.Vertices.Add(0.467, 0.193, 0.009);

            //Index 33: p36;    (0.426, 0.287, 0);
            heartMesh.Vertices.Add(0.426, 0.287, 0);

            //Index 34: p37;    (0.369, 0.378, 0.009);
            heartMesh.Vertices.Add(0.369, 0.378, 0.009);

            //Index 35: p38;    (0.297, 0.464, 0);
            heartMesh.Vertices.Add(0.297, 0.464, 0);

            //Index 36: p39;    (0.211, 0.545, 0.009);
            heartMesh.Vertices.Add(0.211, 0.545, 0.009);

            //Index 37: p40;    (0.112, 0.62, 0);
            heartMesh.Vertices.Add(0.112, 0.62, 0);

            //Index 38: p41;    (0, 0.688, 0.009);
            heartMesh.Vertices.Add(0, 0.688, 0.009);

            //Index 39: p43;    (0.168, -0.195, 0.105);
            heartMesh.Vertices.Add(0.168, -0.195, 0.105);

            //Index 40: p44;    (0.362, -0.094, 0.105);
            heartMesh.Vertices.Add(0.362, -0.094, 0.105);

            //Index 41: p48;    (0.362, 0.143, 0.105);
            heartMesh.Vertices.Add(0.362, 0.143, 0.105);

            //Index 42: p53;    (0.104, 0.498, 0.105);
            heartMesh.Vertices.Add(0.104, 0.498, 0.105);

            //Index 43: p42;    (0, -0.046, 0.148);
            heartMesh.Vertices.Add(0, -0.046, 0.148);

            //Index 44: p46;    (0.224, -0.105, 0.148);
            heartMesh.Vertices.Add(0.224, -0.105, 0.148);

            //Index 45: p147;   (0.3, 0.02, 0.148);
            heartMesh.Vertices.Add(0.3, 0.02, 0.148);

            //Index 46: p50;    (0.212, 0.226, 0.148);
            heartMesh.Vertices.Add(0.212, 0.226, 0.148);

            //Index 47: p55;    (0, 0.413, 0.148);
            heartMesh.Vertices.Add(0, 0.413, 0.148);

            //Index 48:  *p57;    (0, 0, 0.148);
            heartMesh.Vertices.Add(0, 0, 0.148);

            //Index 49:  p54;    (-0.104, 0.797, 0.105);
            heartMesh.Vertices.Add(-0.104, 0.797, 0.105);

            //Mesh faces for heart shape
            heartMesh.Faces.AddFace(0, 1, 5);
            // Faces follow PearGem's indices one for one, so vertex numbering must keep the same
            // layout.
            heartMesh.Faces.AddFace(1, 7, 6, 5);
            heartMesh.Faces.AddFace(1, 9, 8, 7);
            heartMesh.Faces.AddFace(0, 2, 9, 1);
            heartMesh.Faces.AddFace(2, 11, 10, 9);
            heartMesh.Faces.AddFace(2, 13, 12, 11);
            heartMesh.Faces.AddFace(0, 3, 13, 2);
            heartMesh.Faces.AddFace(3, 15, 14, 13);
            heartMesh.Faces.AddFace(3, 17, 16, 15);
            heartMesh.Faces.AddFace(0, 4, 17, 3);
            heartMesh.Faces.AddFace(4, 19, 18, 17);
            heartMesh.Faces.AddFace(4, 21, 20, 19);
            heartMesh.Faces.AddFace(5, 6, 23, 22);
            heartMesh.Faces.AddFace(6, 7, 24, 23);
            heartMesh.Faces.AddFace(7, 8, 25, 24);
            heartMesh.Faces.AddFace(8, 9, 26, 25);
            heartMesh.Faces.AddFace(9, 10, 27, 26);
            heartMesh.Faces.AddFace(10, 11, 28, 27);
            heartMesh.Faces.AddFace(11, 12, 29, 28);
            heartMesh.Faces.AddFace(12, 13, 30, 29);
            heartMesh.Faces.AddFace(13, 14, 31, 30);
            heartMesh.Faces.AddFace(14, 15, 32, 31);
            heartMesh.Faces.AddFace(15, 16, 33, 32);
            heartMesh.Faces.AddFace(16, 17, 34, 33);
            heartMesh.Faces.AddFace(17, 18, 35, 34);
            heartMesh.Faces.AddFace(18, 19, 36, 35);
            heartMesh.Faces.AddFace(19, 20, 37, 36);
            heartMesh.Faces.AddFace(20, 21, 38, 37);
            heartMesh.Faces.AddFace(22, 39, 43);
            heartMesh.Faces.AddFace(22, 23, 24, 39);
            heartMesh.Faces.AddFace(24, 25, 26, 39);
            heartMesh.Faces.AddFace(26, 40, 44, 39);
            heartMesh.Faces.AddFace(26, 27, 28, 40);
            heartMesh.Faces.AddFace(28, 29, 30, 40);
            heartMesh.Faces.AddFace(30, 41, 45, 40);
            heartMesh.Faces.AddFace(30, 31, 32, 41);
            heartMesh.Faces.AddFace(32, 33, 34, 41);
            heartMesh.Faces.AddFace(34, 42, 46, 41);
            heartMesh.Faces.AddFace(34, 35, 36, 42);
            heartMesh.Faces.AddFace(36, 37, 38, 42);
            heartMesh.Faces.AddFace(39, 44, 43);
            heartMesh.Faces.AddFace(40, 45, 44);
            heartMesh.Faces.AddFace(41, 46, 45);
            heartMesh.Faces.AddFace(46, 42, 47);
            heartMesh.Faces.AddFace(42, 38, 47);
            heartMesh.Faces.AddFace(43, 44, 45, 48);
            heartMesh.Faces.AddFace(45, 46, 47, 48);

            //every second girdle point, projected flat
            List<Point3d> editPoints = new List<Point3d>();
            Point3d girdlePoint = new Point3d();
            // Even indices 22, 24, … 38 pick nine upper girdle points from the notch (0, -0.179)
            // to the tip (0, 0.688). Each point is copied, flattened to z = 0 and added.
            for (int ind = 22; ind < 39; ind++)
            {
                if (ind % 2 == 0)
                {
                    girdlePoint = heartMesh.Vertices.Point3dAt(ind);
                    girdlePoint.Z = 0;
                    editPoints.Add(girdlePoint);
                }
            }
            // A cubic through the nine flattened points.
            Curve interpCurve = Curve.CreateInterpolatedCurve(editPoints, 3);
            // Rebuild gives a cubic with 9 control points, and the true argument keeps its end
            // tangents.
            NurbsCurve halfOutline = interpCurve.Rebuild(9, 3, true);
            //mirror
            Point3d yMirrorOrigin = Point3d.Origin; //origin X Y Z
            Vector3d yMirrorNormal = Vector3d.YAxis;// y axis
            Plane yMirrorPlane = new Plane(yMirrorOrigin, yMirrorNormal);
            Transform yMirror = Transform.Mirror(yMirrorPlane);
            // Flipping across the plane with normal Y maps y to -y for both the half mesh and the
            // half outline. The tip moves to (0, -0.688) and the notch to (0, 0.179).
            heartMesh.Transform(yMirror);
            halfOutline.Transform(yMirror);
            // The copy becomes the -X half once mirrored below, while halfOutline stays as the +X
            // half.
            Curve otherHalf = halfOutline.DuplicateCurve();

            //mesh to create girdle
            heartMesh.Unweld(0.001, false);
            Mesh plainHeart = new Mesh();
            {
                // plainHeart takes the flipped half first. heartMesh is then mirrored across the
                // YZ plane and appended as the other half.
                plainHeart.Append(heartMesh);
                Point3d MirrorOrigin = Point3d.Origin; //origin X Y Z
                Vector3d MirrorPlaneZ = Vector3d.XAxis;// x xis
                Plane MirrorPlaneX = new Plane(MirrorOrigin, MirrorPlaneZ);
                var simpleMirror = Transform.Mirror(MirrorPlaneX);
                heartMesh.Transform(simpleMirror);
                otherHalf.Transform(simpleMirror);
                List<Curve> outlineHalves = new List<Curve>();
                outlineHalves.Add(halfOutline);
                outlineHalves.Add(otherHalf);
                // The halves share the tip and the notch on the Y axis, so joining them gives one
                // closed loop. The overload without a tolerance argument is used here.
                Curve[] joinedCurves = Curve.JoinCurves(outlineHalves);
                Curve heartOutline = joinedCurves[0];
                plainHeart.Append(heartMesh);
                plainHeart.UnifyNormals();
                //smooth only edge border for output
                plainHeart.Compact();
                plainHeart.Weld(0.001);

                Point3d centerPlaneS = Point3d.Origin; //origin X Y Z
                Vector3d orientPlane = Vector3d.ZAxis;// z xis
                Plane plane = new Plane(centerPlaneS, orientPlane);
                // After the flip the girdle spans x = ±0.487 and y from -0.688 to 0.266, or 0.974
                // × 0.954. The first scale makes that about 0.998 × 0.997, so the second sets
                // width and length to about heartWidth and heartLength. For heartWidth 6 and
                // heartLength 6 the tip lands near y = -4.31 and the lobes near y = 1.67.
                var scaleTrms = Transform.Scale(plane, 1.025, 1.045, 1);
                var scalexTrm = Transform.Scale(plane, heartWidth, heartLength, heartWidth);
                // Both scales go to the mesh and the outline in the same order, keeping the two
                // aligned.
                plainHeart.Transform(scaleTrms);
                plainHeart.Transform(scalexTrm);
                heartOutline.Transform(scaleTrms);
                heartOutline.Transform(scalexTrm);
                return Tuple.Create(plainHeart, heartOutline);
            }
        }
    }
}
