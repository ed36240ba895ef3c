/*
 * Implements a Rhino command that builds halo jewellery geometry from a closed planar curve the
 * user picks: a top strip around the curve, one of three halo body styles, a ring of tapered
 * prongs and circles marking stone seats. After the pick, an option loop redraws a full preview on
 * each pass by adding the breps and circles to the document and waiting for input. Changed options
 * are copied into local variables that drive the next rebuild, and the preview is deleted before
 * that rebuild. Enter leaves the last preview in the document as the result. Cancel removes it and
 * ends the command.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using System.Collections.Generic;
using PJ_Settings;
using System;


namespace PJ_Halo
{
    public class PJ_Halo : Command
    {
        public PJ_Halo()
        {
            // Rhino creates the command object, and the constructor stores it so the static
            // Instance property can reach it.
            Instance = this;
        }

        public static PJ_Halo Instance { get; private set; }

        /// <summary>
        /// Name the user types to run the command.
        /// </summary>
        public override string EnglishName => "PJ_Halo";

        /// <summary>
        /// Returns Cancel at once when PJ_Settings.Check.Run reports false, before any input is
        /// asked for.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            //Checks if conditions are met to stop command functions from working.
            if (!PJ_Settings.Check.Run())
                return Result.Cancel;

            // WorldXY is only a starting value; the picked curve's plane replaces it, and every
            // later offset, translation and flip works in that plane.
            Plane halopl = Plane.WorldXY;
            // Stays null until a valid curve is picked; the selection loop breaks only after a
            // closed, planar curve is assigned, or on an unexpected get result.
            Curve? c = null;

            // Repeats the pick until the curve is closed and planar. No result or a cancel ends
            // the command with Failure.
            while (true)
            {
                //Get Curve
                GetObject get = new () { GeometryFilter = ObjectType.Curve};                
                get.SetCommandPrompt("Pick closed, single and planar curve for halo");
                // Whole curves only, so objref.Curve() returns the full object and not an edge or
                // segment.
                get.SubObjectSelect = false;
                GetResult res = get.Get();

                if (res == GetResult.Object)
                {
                    //Gets the picked curve
                    ObjRef objref = get.Object(0);
                    RhinoObject obj = objref.Object();
                    
                    if (obj == null)
                        return Result.Failure;
                    
                    c = objref.Curve();

                    //Shows error notification if curve is not closed and planar.
                    if (c == null)
                        return Result.Failure;

                    // A rejected curve is deselected and the loop asks again, so the user can pick
                    // another without leaving the command.
                    if (!c.IsPlanar() || !c.IsClosed)
                    {
                        Rhino.UI.Dialogs.ShowMessage("Pick a single, closed and planar curve.", "Warning!");
                        obj.Select(false);                        
                    }
                    else
                    {
                        // Uses a 0.1 tolerance to find the curve's plane. If that fails, a plane
                        // through three points on the curve is built instead.
                        bool planeFound = c.TryGetPlane(out halopl, 0.1);
                        if (planeFound == false)
                        {
                            // The three fallback points come from parameters spaced by a third of
                            // the curve length. The plane only needs them to be distinct and not
                            // collinear.
                            double length = c.GetLength();
                            Point3d pt0 = c.PointAtStart;
                            Point3d pt1 = c.PointAt(length / 3);
                            Point3d pt2 = c.PointAt((length / 3) * 2);
                            halopl = new Plane(pt0, pt1, pt2);
                        }
                        break;
                    }
                }
                else if (res == GetResult.NoResult)
                    return Result.Failure;

                else if (res == GetResult.Cancel)
                    return Result.Failure;

                else
                    break;
            }


            // The box centre is the fixed point for every inward scale (halo slope and prong
            // bottoms). Its distance from the world origin sets how deep the Full style reaches
            // down.
            BoundingBox bb = c.GetBoundingBox(false);
            Point3d bbCenter = bb.Center;

            //Sets default halo values
            PipeCapMode cap = PipeCapMode.Round;
            // Index into haloTypeList, picking the switch case: 0 Round, 1 Angular, 2 Full.
            int haloStyle = 0;
            var haloTypeList = new List<string>{"Round", "Angular", "Full"};
            double horOffset = 0.2;

            //GetOption values
            double vertOffset = 0.2;
            double fingerCircumf = 55.0;
            double topWidth = 1.8;
            double topHeight = 1.5;
            double topAngle = 5.0;
            double bottomWidth = 1.2;
            double bottomHeight = 1.2;
            double haloSlope = 0.4;
            // These plain variables drive the geometry. The Option objects below hold what the
            // user edits, and their values are copied back only after a non-Type option is chosen.
            int brillCount = 4; //Must be equal or above 2.
            double brillSize = 1.2;
            int prongCount = 4; //Must be equal or above 2.
            double prongTop = 1.2;
            double prongBottom = 0.8;
            double prongSlope = 0.7;
            double prongHght = 5.0;
            bool prongCap = true;
            double prongPos = 0.0;

            //Offset Options (X, Y)
            var horizontalOffset = new OptionDouble(horOffset);
            // Each Option object is created once outside the loop, so user edits survive when the
            // GetOption is rebuilt on every pass.
            var verticalOffset = new OptionDouble(vertOffset);
            var fingerCircumference = new OptionDouble(fingerCircumf);
            var width = new OptionDouble(topWidth);
            var height = new OptionDouble(topHeight);
            var angle = new OptionDouble(topAngle);
            var widthBottom = new OptionDouble(bottomWidth);
            var heightBottom = new OptionDouble(bottomHeight);
            var slope = new OptionDouble(haloSlope);

            //Integer Values (count).
            var brilldCount = new OptionInteger(brillCount);
            var brilldSize = new OptionDouble(brillSize);

            var prongdCount = new OptionInteger(prongCount);
            var topDiameter = new OptionDouble(prongTop);
            var bottomDiameter = new OptionDouble(prongBottom);
            var prongdHeight = new OptionDouble(prongHght);
            var prongdSlope = new OptionDouble(prongSlope);

            //Prong cap toggle.
            var prongdCap = new OptionToggle(prongCap,"Flat", "Round");

            //Prong position offset.
            var prongPositionOff = new OptionDouble(prongPos);

            //Bool default variables
            bool halostype = true; //sets the slope as straight or arched.
            // Read back from its toggle on each option change but never used in building the
            // geometry.
            bool hidedir = false;
            // Set true when the Flip toggle turns On. The next pass flips the plane and curve once
            // and resets it.
            bool autoflip = false;

            // True ("Arched") uses curved rails for the Full halo and the prongs; false
            // ("Straight") uses straight lofts and lines.
            OptionToggle halostyp = new (halostype, "Straight", "Arched");
            OptionToggle hidedire = new (hidedir, "Off", "On");
            OptionToggle flip = new (autoflip, "Off", "On");

            //Loops GetOption commands for adjusting settings based on user preference.
            while (true)
            {
                // A new GetOption is made each pass so the Type list shows the current style and
                // the Full-only options appear only when haloStyle is 2.
                GetOption get = new ();
                get.SetCommandPrompt("Set values. Press enter when done.");

                //Shows Halo options.
                int haloStyleOption = get.AddOptionList("Type", haloTypeList, haloStyle);
                // FingerCircumference, BottomWidth and BottomHeight are offered only for the Full
                // style, the only case that reads them.
                if (haloStyle == 2)
                    get.AddOptionDouble("FingerCircumference", ref fingerCircumference);

                get.AddOptionDouble("HorizontalOffset", ref horizontalOffset);
                get.AddOptionDouble("VerticalOffset", ref verticalOffset);
                get.AddOptionDouble("TopWidth", ref width);
                get.AddOptionDouble("TopHeight", ref height);
                get.AddOptionDouble("TopAngle", ref angle);
                if (haloStyle == 2)
                    get.AddOptionDouble("BottomWidth", ref widthBottom);
                if (haloStyle == 2)
                    get.AddOptionDouble("BottomHeight", ref heightBottom);
                get.AddOptionDouble("HaloSlope", ref slope);            
                get.AddOptionInteger("BrilliantCount", ref brilldCount); 
                get.AddOptionDouble("BrilliantSize", ref brilldSize);
                get.AddOptionInteger("ProngCount", ref prongdCount);                
                get.AddOptionDouble("ProngTopDiameter", ref topDiameter);
                get.AddOptionDouble("ProngBottomDiameter", ref bottomDiameter);
                get.AddOptionDouble("ProngDepth", ref prongdHeight);
                get.AddOptionDouble("ProngSlope", ref prongdSlope);       
                get.AddOptionToggle("ProngCap", ref prongdCap);
                get.AddOptionDouble("ProngHight", ref prongPositionOff);
                get.AddOptionToggle("SlopeType", ref halostyp);
                get.AddOptionToggle("Flip", ref flip);

                // Lets Enter return GetResult.Nothing, which ends the loop and keeps the current
                // preview.
                get.AcceptNothing(true);

                // objlist collects preview brep ids and grouplist the circle ids. Both are deleted
                // after input unless Enter ends the loop.
                List <Guid> objlist = new ();
                List <Guid> grouplist = new ();
                List<Brep> breplist = new ();

                //Flips sculpture direction if flip option is true.
                if (autoflip == true)
                {
                    // The plane and curve persist across passes, so every flip request reverses
                    // direction once more. Resetting the toggle and autoflip stops a flip on every
                    // later pass.
                    halopl.Flip();
                    c.Reverse();
                    flip.CurrentValue = false;
                    autoflip = flip.CurrentValue;
                }

                //Captures offsetted boundaries for offset curves and halo surface

                //Adds boundary curve
                Curve[] boundaryCurveArray = c.Offset(halopl, horOffset, doc.ModelAbsoluteTolerance, CurveOffsetCornerStyle.Smooth);
                // An offset that yields nothing ends the command. When the offset splits into
                // pieces, only the first is used.
                if (boundaryCurveArray == null) return Result.Failure;
                Curve boundaryCurve = boundaryCurveArray[0];
                // Example with defaults: the curve is offset outward by 0.2, then this boundary is
                // moved 0.2 down the plane's Z axis.
                Transform boundaryCurveTransform = Transform.Translation(halopl.ZAxis * -vertOffset);
                boundaryCurve.Transform(boundaryCurveTransform);

                //Adds lower offset curve
                Curve[] offsetCurveArray = boundaryCurve.Offset(halopl, topWidth, doc.ModelAbsoluteTolerance, CurveOffsetCornerStyle.Smooth);
                if (offsetCurveArray == null) return Result.Failure;
                Curve lowerCurve = offsetCurveArray[0];
                // 0.017453 converts degrees to radians. With defaults, tan(5°) × 1.8 ≈ 0.157, so
                // the lower curve sits about 0.157 below the boundary, 1.8 farther out.
                Transform lowerCurveTransform = Transform.Translation(halopl.ZAxis * -(Math.Tan(topAngle *		0.017453) * topWidth)); //Angle
                lowerCurve.Transform(lowerCurveTransform);

                // A straight loft between boundary and lower curve forms the top strip. Round
                // joins it with its arch sweep, while Full builds its own strip.
                Brep[] breps0 = Brep.CreateFromLoft(new Curve[] { boundaryCurve, lowerCurve }, Point3d.Unset, Point3d.Unset, LoftType.Straight, false);
                Line centerLine = new Line(boundaryCurve.PointAtStart, lowerCurve.PointAtStart);

                // Points across the strip from the boundary start to the lower curve start.
                Vector3d bcAtoLcA = lowerCurve.PointAtStart - boundaryCurve.PointAtStart;  // Loft direction.
                // Normal of the plane through the picked curve start and both strip starts, used
                // as the second axis of the cross-section plane.
                Vector3d cToBcA2 = new Plane(c.PointAtStart, lowerCurve.PointAtStart, boundaryCurve.PointAtStart).Normal;  //Loft dir

                // Its X axis runs across the strip and its normal is perpendicular to both input
                // directions, roughly along the halo's depth. The arch is scaled along that
                // normal.
                Plane centerlinep = new (boundaryCurve.PointAtStart, bcAtoLcA, cToBcA2);
                Vector3d curveNormalV3d = centerlinep.Normal;
                
                //Type 0, halo with rising slope.
                switch (haloStyle)
                {
                    case 0:
                        // With tangents opposite to each other along the normal, the blend makes
                        // an arch over the strip of about half its width in height.
                        Curve archedCurve = Curve.CreateArcBlend(boundaryCurve.PointAtStart, -curveNormalV3d, lowerCurve.PointAtStart, curveNormalV3d, 1.0);
                        NurbsCurve archedCurveb = archedCurve.Rebuild(4, 2, false); 
                        //Scale arched curve height to lower opening height distance / 2.
                        Transform transformz = Transform.Scale(new Plane(boundaryCurve.PointAtStart, bcAtoLcA, cToBcA2), 1, 1, topHeight / (topWidth / 2));
                        archedCurveb.Transform(transformz);
                        // The arch cross-section is swept between the two rails to form the raised
                        // top. It is then joined to the flat strip into one brep.
                        Brep[] sweep0 = Brep.CreateFromSweep(boundaryCurve, lowerCurve, archedCurveb, false, doc.ModelAbsoluteTolerance);
                        Brep[] joinedb = Brep.JoinBreps(new Brep[] {breps0[0],sweep0[0]}, doc.ModelAbsoluteTolerance);
                        breplist.Add (joinedb[0]);
                    break;

                    //Type 1 Halo, tubular.
                    case 1:

                        Curve bottomInnerCurve = boundaryCurve.DuplicateCurve();
                        Curve bottomOuterCurve = lowerCurve.DuplicateCurve();
                        // Both strip curves are shrunk toward the box centre by haloSlope (0.4
                        // keeps 40% of their size) and moved down by topHeight to form the bottom
                        // ring.
                        Transform scaleAz = Transform.Scale(bbCenter, haloSlope);
                        Transform translateAz = Transform.Translation(halopl.ZAxis * -topHeight);
                        bottomInnerCurve.Transform(scaleAz);
                        bottomOuterCurve.Transform(scaleAz);
                        bottomInnerCurve.Transform(translateAz);
                        bottomOuterCurve.Transform(translateAz);

                        // A closed straight loft through the four curves, in this order, makes a
                        // ring with a four-sided section: top, outer wall, bottom and inner wall.
                        Brep[] breps1 = Brep.CreateFromLoft(new Curve[] { boundaryCurve, lowerCurve, bottomOuterCurve, bottomInnerCurve }, Point3d.Unset, Point3d.Unset, LoftType.Straight, true);
                        breplist.Add(breps1[0]);

                        break;

                    //Type 2, oval halo
                    case 2:
                        //Cylinder 1.
                        double radiusm = fingerCircumf / (Math.PI * 2);
                        // WorldZX has its normal on the Y axis, so both cylinders run along Y.
                        // They are 100 long and moved −50 to centre them on the origin.
                        Circle fingerCircle = new (Plane.WorldZX, Point3d.Origin, radiusm);
                        Circle externalCircle = new (Plane.WorldZX, Point3d.Origin, radiusm + bottomHeight);

                        Cylinder cylinder = new (fingerCircle, 100.0);
                        Brep htcyl = cylinder.ToBrep(true, true);
                        Cylinder outcyl = new (externalCircle, 100.0);
                        Brep outercyl = outcyl.ToBrep(true, true);
                        htcyl.Translate(-(Vector3d.YAxis * 50));
                        outercyl.Translate(-(Vector3d.YAxis * 50));
                        
                        //Boss 1.
                        Surface surfaceBoss = Extrusion.Create (lowerCurve, -bbCenter.DistanceTo(Point3d.Origin), true);                        
                        Brep breppt = surfaceBoss.ToBrep();
                        Transform bossTransform = Transform.Translation(halopl.ZAxis * -topHeight);
                        breppt.Transform(bossTransform);

                        Brep[] boolbossdiff = Brep.CreateBooleanDifference(breppt, outercyl, doc.ModelAbsoluteTolerance);

                        // The finger cylinder and any boss pieces are all subtracted from the halo
                        // below. When the boss difference fails, only the finger cylinder is cut.
                        List<Brep> objarray = new () { htcyl};

                        if (boolbossdiff != null)
                        foreach (Brep piece in boolbossdiff)
                        {
                            objarray.Add(piece);
                        }
                        
                        Curve scaledBoundaryCurve = boundaryCurve.DuplicateCurve();
                        Curve scaledLowerCurve = lowerCurve.DuplicateCurve();
                        Transform scaleAza = Transform.Scale(bbCenter, haloSlope);
                        // The scaled copies sit 5 units short of the centre's distance from the
                        // origin. A centre at distance 12 moves them 7 down the plane's Z axis.
                        Transform translateAb = Transform.Translation(halopl.ZAxis * -(bbCenter.DistanceTo(Point3d.Origin) - 5));
                        scaledBoundaryCurve.Transform(scaleAza);
                        scaledLowerCurve.Transform(scaleAza);
                        scaledBoundaryCurve.Transform(translateAb);
                        scaledLowerCurve.Transform(translateAb);

                        if (halostype == true)
                        {
                            // Each arched rail is a degree-2 curve through the top start, a point
                            // halfway down the drop, and the matching start of the scaled copy.
                            Point3d midpoint = boundaryCurve.PointAtStart + halopl.ZAxis * -(((bbCenter.DistanceTo(Point3d.Origin)) - 5)/2);
                            Curve innerRail = Curve.CreateControlPointCurve (new Point3d[]{ boundaryCurve.PointAtStart, midpoint, scaledBoundaryCurve.PointAtStart },2);

                            Brep[] sweepaA = Brep.CreateFromSweep(boundaryCurve, scaledBoundaryCurve, innerRail, true, doc.ModelAbsoluteTolerance);

                            midpoint = lowerCurve.PointAtStart + halopl.ZAxis * -(((bbCenter.DistanceTo(Point3d.Origin)) - 5)/2);

                            Curve outerRail = Curve.CreateControlPointCurve (new Point3d[]{ lowerCurve.PointAtStart, midpoint, scaledLowerCurve.PointAtStart },2);

                            Brep[] sweepaB = Brep.CreateFromSweep(lowerCurve, scaledLowerCurve, outerRail, true, doc.ModelAbsoluteTolerance);

                            Brep[] halofromsweeps = Brep.CreateFromLoft(new Curve[] { boundaryCurve, lowerCurve}, Point3d.Unset, Point3d.Unset, LoftType.Straight, false);

                            Brep[] halofromsweeps2 = Brep.CreateFromLoft(new Curve[] { scaledBoundaryCurve, scaledLowerCurve}, Point3d.Unset, Point3d.Unset, LoftType.Straight, false);

                            // Inner and outer sweeps plus top and bottom strips are joined into
                            // one closed shell before the finger cut.
                            Brep[] joinsweeps = Brep.JoinBreps(new Brep[] { sweepaA[0], sweepaB[0], halofromsweeps[0],halofromsweeps2[0]}, doc.ModelAbsoluteTolerance);

                            Brep[] diffh = Brep.CreateBooleanDifference (joinsweeps, objarray, doc.ModelAbsoluteTolerance);

                            // A null boolean result keeps the uncut shell, so the preview still
                            // shows a halo.
                            if (diffh != null)
                            {
                                foreach (Brep final in diffh)
                                {
                                    breplist.Add(final);
                                }
                            }

                            else
                                breplist.Add(joinsweeps[0]);
                        }

                        if (halostype == false)
                        {
                            // A closed straight loft from the top strip down to the scaled copies
                            // replaces the two arched sweeps.
                            Brep[] halofromsweeps = Brep.CreateFromLoft(new Curve[] { boundaryCurve, lowerCurve, scaledLowerCurve, scaledBoundaryCurve }, Point3d.Unset, Point3d.Unset, LoftType.Straight, true);

                            Brep[] diffh = Brep.CreateBooleanDifference (halofromsweeps, objarray, doc.ModelAbsoluteTolerance);

                            if (diffh != null)
                            {
                                foreach (Brep final in diffh)
                                {
                                    breplist.Add(final);
                                }
                            }

                            else
                                breplist.Add(halofromsweeps[0]);
                        }

                    break;
                }

                // Prongs are spaced evenly by arc length and start half a spacing in. Length 20
                // with 4 prongs gives spacing 5 and positions 2.5, 7.5, 12.5, 17.5.
                double prongSpacing = (c.GetLength() / prongCount);
                double addLength = prongSpacing / 2;
                Curve scaling = c.DuplicateCurve();
                Transform scaleInTranslate = Transform.Translation(halopl.ZAxis * -prongHght);
                // Prong bottoms lie on a copy of the curve shrunk by prongSlope about the box
                // centre and moved down prongHght. Its own spacing comes from its shorter length.
                Transform scaleIn = Transform.Scale(bbCenter, prongSlope);
                scaling.Transform(scaleIn);
                scaling.Transform(scaleInTranslate);

                double prongSpacingB = (scaling.GetLength() / prongCount);
                double addLengthB = prongSpacingB / 2;

                if (prongCap == false)
                    cap = PipeCapMode.Flat;
                else
                    cap = PipeCapMode.Round;

                for (int i = 0; i < prongCount; i++)
                {
                    // Each top point is pushed outward from the box centre by prongTop/8, which is
                    // 0.15 with defaults.
                    Point3d ptAt = c.PointAtLength(addLength);
                    Vector3d vect = new (ptAt - bbCenter);
                    vect.Unitize();
                    Transform retract = Transform.Translation(vect * (prongTop / 8));
                    ptAt.Transform(retract);

                    Point3d scalePtAt = scaling.PointAtLength(addLengthB);

                    // Radius is given at normalised pipe parameters 0 and 1, tapering with
                    // defaults from 0.6 at the top to 0.4 at the bottom.
                    double[] radiusCurve = { 0.0, 1.0};
                    double[] radiusDist = { prongTop / 2.0, prongBottom / 2.0};

                    if (halostype == false)
                    {
                        Curve pipeCurve = new Line(ptAt,scalePtAt).ToNurbsCurve();
    
                        // A positive prong offset adds a segment above the top point along the
                        // plane normal. The radius stays at the top value up to the top point's
                        // parameter, then tapers.
                        if (prongPos > 0)
                        {
                            Point3d medPt = Point3d.Add(ptAt, halopl.Normal * prongPos);
                            NurbsCurve medLine = new Line(medPt, ptAt).ToNurbsCurve();
                            Curve[] curvesToJoin = Curve.JoinCurves(new Curve[] { pipeCurve, medLine }, doc.ModelAbsoluteTolerance);

                            if (curvesToJoin != null)
                            {
                                pipeCurve = curvesToJoin[0];
                            }

                            pipeCurve.ClosestPoint(ptAt, out double tVal);

                            double topParam = pipeCurve.Domain.NormalizedParameterAt(tVal);

                            radiusCurve = new [] {0.0, topParam, 1.0};
                            radiusDist = new [] {prongTop / 2.0, prongTop / 2.0, prongBottom / 2.0};
                        }

                        Brep[] pipe = Brep.CreatePipe(pipeCurve, radiusCurve, radiusDist, true, cap, true, doc.ModelAbsoluteTolerance, doc.ModelAngleToleranceRadians);
                        breplist.Add(pipe[0]);

                    }

                    else if (halostype == true)
                    {
                        // The arched prong is a degree-2 curve whose middle control point sits
                        // halfway down the prong depth, straight below the top point.
                        Point3d midPt = Point3d.Add(ptAt, halopl.ZAxis * (-prongHght / 2));
                        Curve midCurve = Curve.CreateControlPointCurve (new Point3d[]{ ptAt, midPt, scalePtAt },2);     
                        
                        if (prongPos > 0)
                        {
                            Point3d medPt = Point3d.Add(ptAt, halopl.Normal * prongPos);
                            NurbsCurve medLine = new Line(medPt, ptAt).ToNurbsCurve();
                            Curve[] curvesToJoin = Curve.JoinCurves(new Curve[] { medLine, midCurve }, doc.ModelAbsoluteTolerance);

                            if (curvesToJoin.Length != 0)
                            {
                                midCurve = curvesToJoin[0];
                            }

                            midCurve.ClosestPoint(ptAt, out double tVal);                            
                            double topParam = midCurve.Domain.NormalizedParameterAt(tVal);

                            radiusCurve = new [] {0.0, topParam, 1.0};
                            radiusDist = new [] {prongTop / 2.0, prongTop / 2.0, prongBottom / 2.0};
                        }

                        Brep[] pipe = Brep.CreatePipe(midCurve, radiusCurve, radiusDist, true, cap, true, doc.ModelAbsoluteTolerance, doc.ModelAngleToleranceRadians);
                        breplist.Add(pipe[0]);
                    }

                    // Both distances step by their own spacing, so each top point stays paired
                    // with the matching point on the shrunk curve.
                    addLength += prongSpacing;
                    addLengthB += prongSpacingB;

                }

                
                List<Circle> hidingCircles = new ();

                for (int i = 0; i < brillCount; i++)
                {
                    // The fractions run from 1/count to 1. Count 4 gives 0.25, 0.5, 0.75 and 1.0,
                    // and for a closed curve 1.0 lands back at the start.
                    double fraction = (1.0 / brillCount) * (i + 1);
                    // Prints each fraction on the Rhino command line.
                    RhinoApp.WriteLine(fraction.ToString());
                    Line diameterline = new (boundaryCurve.PointAtLength(fraction * boundaryCurve.GetLength()), lowerCurve.PointAtLength(fraction * lowerCurve.GetLength()));
                    Point3d circlecenter = diameterline.PointAt(0.5);
                    Vector3d circleNormal = lowerCurve.PointAtLength(fraction * lowerCurve.GetLength()) - boundaryCurve.PointAtLength(fraction * boundaryCurve.GetLength());
                    Vector3d extraNormal = new Plane(c.PointAtLength(fraction * c.GetLength()), lowerCurve.PointAtLength(fraction * lowerCurve.GetLength()), boundaryCurve.PointAtLength(fraction * boundaryCurve.GetLength())).Normal;
                    Plane circleplane = new (boundaryCurve.PointAtLength(fraction * boundaryCurve.GetLength()), circleNormal, extraNormal);
                    // Each marker is a circle of radius brillSize/2 (0.6 by default), centred
                    // midway across the strip. Its plane holds the strip's cross direction.
                    Circle hidingcircle = new (circleplane, circlecenter, brillSize / 2);
                    hidingCircles.Add(hidingcircle);

                }

                //Add preview shapes to grouplist.
                foreach (Brep brep in breplist)
                {
                    Guid guid = doc.Objects.AddBrep(brep);
                    objlist.Add(guid);
                }

                foreach (Circle circle in hidingCircles)
                {
                    Guid guid = doc.Objects.AddCircle(circle);
                    grouplist.Add(guid);
                }

                // Only the circles are grouped. The breps are added one by one.
                doc.Groups.Add(grouplist);
                doc.Views.Redraw();

                // Waits with the preview visible. Choosing an option, pressing Enter or cancelling
                // returns here.
                GetResult response = get.Get();

                
                if (response == GetResult.Nothing)
                {
                    // Ending here skips the deletion below, so this pass's breps and circles stay
                    // in the document as the result.
                    break;
                }

                //If the type list was picked, change the halo type.
                if (haloStyleOption == get.OptionIndex())
                {
                    // Picking a Type changes only the style. Values edited in the same pass are
                    // copied on a later option change.
                    haloStyle = get.Option().CurrentListOptionIndex;
                }

                //If none of conditions above are met, execute option doubles and integers.
                else
                {
                    // All values are copied back whatever option was chosen, including those
                    // hidden for the current style.
                    horOffset = horizontalOffset.CurrentValue;
                    
                    vertOffset = verticalOffset.CurrentValue;
                    fingerCircumf = fingerCircumference.CurrentValue;
                    topWidth = width.CurrentValue;
                    topHeight = height.CurrentValue;
                    topAngle = angle.CurrentValue;
                    haloSlope = slope.CurrentValue;
                    brillCount = brilldCount.CurrentValue;
                    brillSize = brilldSize.CurrentValue;
                    prongCount = prongdCount.CurrentValue;
                    prongTop = topDiameter.CurrentValue;
                    prongBottom = bottomDiameter.CurrentValue;
                    prongSlope = prongdSlope.CurrentValue;
                    prongHght = prongdHeight.CurrentValue;
                    prongCap = prongdCap.CurrentValue;
                    halostype = halostyp.CurrentValue;
                    bottomWidth = widthBottom.CurrentValue;
                    bottomHeight = heightBottom.CurrentValue;
                    prongPos = prongPositionOff.CurrentValue;

                    hidedir = hidedire.CurrentValue;
                    autoflip = flip.CurrentValue;

                }

                // The preview is removed before the next pass rebuilds it from the updated values.
                foreach (Guid item in objlist)
                {
                    doc.Objects.Delete(item, true);
                }

                foreach (Guid item in grouplist)
                {
                    doc.Objects.Delete(item, true);
                }

                // Checked after deletion, so a cancel leaves no preview geometry behind.
                if (response == GetResult.Cancel)
                {
                    return Result.Cancel;
                }

            }
            // Redraws so the kept geometry appears once the option prompt closes.
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
