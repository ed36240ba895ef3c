/*
 * Builds a ring solid in Rhino by sweeping placed profile curves along a closed rail. RunCommand
 * first takes the rail, either a picked closed curve or a circle made from a typed circumference,
 * and optionally a second closed outer rail, which it turns to match the first rail's direction.
 * It then loops while the user places profiles: a preset from ProfileCurve or a custom curve is
 * placed on the rail, then scaled for height and width, and each step is previewed live by the
 * three DynamicDraw handlers. The fields ringSize, pl1, ptc and profileHeight are set by
 * RunCommand before each prompt whose handler reads them. Last, the profiles are ordered along the
 * rail and swept with one or two rails, and the sweep is rebuilt each time an option changes until
 * the user accepts or cancels.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace PJ_RingMaker
{
    /// <summary>
    /// Rhino command whose whole workflow runs inside RunCommand; the private draw handlers only
    /// serve its point prompts.
    /// </summary>
    public class PJ_RingMaker : Command
    {
        public PJ_RingMaker()
        {
            // Stores the object being built so other code can reach it through the static Instance
            // property.
            Instance = this;
        }

        public static PJ_RingMaker Instance { get; private set; }

        /// <summary>
        /// Name under which the command is run from the Rhino command line.
        /// </summary>
        public override string EnglishName => "PJ_RingMaker";
        /// <summary>
        /// Main rail. It is set by the first prompt and is read by the placement preview. The sweep
        /// loop later reverses it and moves its seam in place.
        /// </summary>
        private Curve ringSize;
        /// <summary>
        /// Plane of the main rail; its Normal sets each profile's orientation and is the axis of
        /// the width scaling.
        /// </summary>
        private Plane pl1;
        /// <summary>
        /// Last point picked on the rail; it is the fixed point for the uniform height scaling and
        /// its preview.
        /// </summary>
        Point3d ptc = new Point3d();
        /// <summary>
        /// Height of the profile being placed; the width step divides by it to get a ratio.
        /// </summary>
        double profileHeight;

        /// <summary>
        /// Deletes every document object whose id is in the list. The list itself is left as it is.
        /// </summary>
        void DelGuidList(List<Guid> gL, RhinoDoc doc)
        {
            foreach (Guid id in gL)
            {
                var objrr = new ObjRef(doc, id);
                RhinoObject obj = objrr.Object();
                doc.Objects.Delete(obj);
            }
        }

        /// <summary>
        /// Placement preview: draws the Tag object moved from WorldXY into a frame at the cursor,
        /// with world X along the rail tangent and world Y along the negated rail-plane normal, the
        /// same frame RunCommand uses when the point is picked.
        /// </summary>
        private void RefObjTransDraw(object sender, GetPointDrawEventArgs e)
        {
            var refOb = e.Source.Tag as RhinoObject;
            if (refOb == null) return;
            Point3d pt = e.CurrentPoint;
            ringSize.ClosestPoint(pt, out double tp);
            Vector3d ax = ringSize.TangentAt(tp);
            Plane rPl = new Plane(pt, ax, -pl1.Normal);

            Transform tr = Transform.PlaneToPlane(Plane.WorldXY, rPl);
            e.Display.DrawObject(refOb, tr);
        }

        /// <summary>
        /// Height preview: scales the Tag object uniformly about ptc by half the cursor distance. A
        /// cursor 6 mm from ptc gives factor 3, which matches the scale RunCommand applies once a
        /// height is set.
        /// </summary>
        private void RefObjScaleDraw(object sender, GetPointDrawEventArgs e)
        {
            var refOb = e.Source.Tag as RhinoObject;
            if (refOb == null) return;
            Point3d pt = e.CurrentPoint;
            double dis = ptc.DistanceTo(pt);
            Transform tr = Transform.Scale(ptc, dis / 2.0);
            e.Display.DrawObject(refOb, tr);
        }

        /// <summary>
        /// Width preview: scales only along pl1's Z axis (the rail normal), about pl1's origin, by
        /// cursor distance over profileHeight. For a height of 4 and a cursor 6 mm away the factor
        /// is 1.5.
        /// </summary>
        private void RefObjScale2Draw(object sender, GetPointDrawEventArgs e)
        {
            var refOb = e.Source.Tag as RhinoObject;
            if (refOb == null) return;
            Point3d pt = e.CurrentPoint;
            double dis = ptc.DistanceTo(pt);
            Transform tr = Transform.Scale(pl1,1,1,dis/profileHeight);
            e.Display.DrawObject(refOb, tr);
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // When the settings check fails, the command cancels before any prompt.
            bool check = PJ_Settings.Check.Run();
            if (!check) return Result.Cancel;

            // --------------- SELECT RING SIZE OR SPECIFY CIRCUMFERENCE -------------------------
            CurveOrientation o1 = CurveOrientation.Undefined;
            // Orientations of the main and outer rail relative to pl1; when they differ, the outer
            // rail is reversed after both are chosen.
            CurveOrientation o2 = CurveOrientation.Undefined;

            GetObject circum1;
            // Repeats until a closed curve is picked or a number is typed; picking an open curve
            // shows a warning and prompts again.
            while (true)
            {
                circum1 = new GetObject();
                circum1.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
                circum1.SetCommandPrompt("Pick curve for ring-size or specify circumference in mm");
                circum1.SubObjectSelect = false;
                // Typed numbers are accepted as a circumference; zero is not accepted.
                circum1.AcceptNumber(true, false);
                GetResult gR1 = circum1.Get();

                if (gR1 == GetResult.Number)
                {
                    // A typed circumference puts the ring in WorldZX at the origin, and pl1 is set
                    // to that same plane so later orientation and normal checks agree with it.
                    pl1 = Plane.WorldZX;
                    double circumference = circum1.Number();

                    // Radius is circumference over 2π; for example 54 mm gives a radius of about
                    // 8.59 mm.
                    var c1 = new Circle(Rhino.Geometry.Plane.WorldZX, Rhino.Geometry.Point3d.Origin, circumference / (2.0 * Math.PI));
                    ringSize = c1.ToNurbsCurve();
                    o1 = ringSize.ClosedCurveOrientation(Rhino.Geometry.Plane.WorldZX);
                    // The generated circle is added to the document so the rail is visible.
                    doc.Objects.AddCurve(ringSize);
                    break;
                }
                else if (gR1 == GetResult.Object)
                {
                    Rhino.DocObjects.ObjRef objr = circum1.Object(0);
                    RhinoObject obj = objr.Object();
                    if (obj == null) return Result.Failure;
                    ringSize = objr.Curve();

                    if (ringSize == null) return Result.Failure;

                    // Uses the curve's own plane when it is planar within 0.1. Otherwise it builds
                    // a plane through the start point and the points at parameters length/3 and
                    // 2·length/3.
                    bool checkPl = ringSize.TryGetPlane(out pl1, 0.1);
                    if (!checkPl)
                    {
                        double length = ringSize.GetLength();
                        Point3d p1 = ringSize.PointAtStart;
                        Point3d p2 = ringSize.PointAt(length / 3);
                        Point3d p3 = ringSize.PointAt((length / 3) * 2);
                        pl1 = new Plane(p1, p2, p3);
                    }
                    
                    if (ringSize.IsClosed)
                    {
                        // Orientation is measured against pl1, the same plane later used for the
                        // outer rail, so the two results can be compared.
                        o1 = ringSize.ClosedCurveOrientation(pl1);
                        break;
                    }
                    else
                    {
                        Dialogs.ShowMessage("Curve is not closed. Pick a closed curve.", "Warning!");
                        // Deselects the rejected curve before the prompt is shown again.
                        obj.Select(false);
                    }                    
                }
                else if (gR1 == GetResult.NoResult) return Result.Failure;
                else if (gR1 == GetResult.Cancel) return Result.Failure;
                else break;
            }

            // ---------------- SELECT ANOTHER RAIL IF DOESNT EXIST ------------------------------
            Curve outerRail;
            while (true)
            {
                // Reset on every pass so that an open curve rejected on an earlier pass is not
                // kept if the user then presses ENTER.
                outerRail = null;
                GetObject circum2 = new GetObject();
                circum2.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
                circum2.SetCommandPrompt("Pick outer rail or press ENTER to continue with one rail");
                circum2.SubObjectSelect = false;
                // Objects that are already selected, such as the main rail, are not taken as the
                // answer; the user must pick again.
                circum2.EnablePreSelect(false, false);
                circum2.DeselectAllBeforePostSelect = false;
                // ENTER returns Nothing, which leaves outerRail null and leads to the one-rail
                // sweep.
                circum2.AcceptNothing(true);
                GetResult gR2 = circum2.Get();

                if (gR2 == GetResult.Object)
                {
                    Rhino.DocObjects.ObjRef objr = circum2.Object(0);
                    RhinoObject obj = objr.Object();
                    if (obj == null) return Result.Failure;
                    outerRail = objr.Curve();
                    if (outerRail == null) return Result.Failure;
                    if (outerRail.IsClosed)
                    {                        
                        break;
                    }
                    else
                    {
                        Dialogs.ShowMessage("Second rail is not closed. Pick a closed curve.", "Warning!");
                        obj.Select(false);
                    }
                }
                else if (gR2 == GetResult.Nothing) break;
                else if (gR2 == GetResult.Cancel) return Result.Failure;
                else break;
            }
            if (outerRail != null)
            {
                // Both rails must run the same way relative to pl1, so the outer rail is reversed
                // when its orientation differs from the main rail's.
                o2 = outerRail.ClosedCurveOrientation(pl1);
                if (o1 != o2) outerRail.Reverse();
            }

            // --------------------- GENERATE PUCK PROFILES AND ADD TO SCENE -----------------------
            doc.Objects.UnselectAll();
            // Source of the preset profile shapes used by the switch below.
            var pC = new ProfileCurve();
            var selPucks = new List<NurbsCurve>();
            var selPuckPlane = new List<Plane>();
            var selPt = new List<Point3d>();
            // Index of the current profile; it selects the switch case and is the highlighted item
            // in the Profile option list.
            int profileIndex = 0;
            // Round is the starting profile; the switch rebuilds pPuck on every pass anyway.
            var pPuck = pC.Round();

            // State of the Undo toggle; it is reset to false after each use.
            bool toggleHistory = false;
            // Id of the last placed profile. It is taken again from guidDelList when undoing.
            Guid geomId = new Guid();

            // Ids of placed profile curves, in placement order. Undo removes the last one, and a
            // cancel deletes all of them.
            var guidDelList = new List<Guid>();

            //-------------------------------------------------------------
            while (true)
            {
                // Rebuilds the current profile on every pass. Custom-pick resets profileIndex to 0
                // afterwards, so the option list shows Round again on the next prompt.
                switch (profileIndex)
                {
                    case 0:
                        pPuck = pC.Round();
                        break;
                    case 1:
                        pPuck = pC.Rectangle();
                        break;
                    case 2:
                        pPuck = pC.Oshape();
                        break;
                    case 3:
                        pPuck = pC.Dshape();
                        break;
                    case 4:
                        pPuck = pC.Vshape();
                        break;
                    case 5:
                        pPuck = pC.Ushape();
                        break;
                    case 6:
                        pPuck = pC.Wshape();
                        break;
                    case 7:
                        // Custom profile: a closed curve followed by three points that define its
                        // frame.
                        GetObject cur;
                        bool pickBase = false;
                        // Repeats until a closed curve is picked, ENTER is pressed or the prompt
                        // is cancelled; an open curve brings a warning and a new prompt.
                        while (true)
                        {
                            cur = new GetObject();
                            cur.SetCommandPrompt("Pick custom curve from scene or press ENTER to exit");
                            cur.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
                            cur.AcceptNothing(true);
                            cur.AcceptEnterWhenDone(true);
                            GetResult res = cur.Get();
                            // ENTER leaves pickBase false, so the switch ends with pPuck unchanged
                            // and profileIndex still 7.
                            if (res == GetResult.Nothing)
                                break;
                            // Cancel falls back to Round and index 0.
                            if (res == GetResult.Cancel)
                            {
                                pPuck = pC.Round();
                                profileIndex = 0;
                                break;
                            }
                            if (res == GetResult.Object)
                            {
                                var obRe = cur.Object(0);
                                RhinoObject obj = obRe.Object();
                                // The picked curve is converted to a NURBS curve before its closed
                                // check and any transform.
                                pPuck = obRe.Curve().ToNurbsCurve();
                                if (pPuck == null) return Result.Failure;
                                if (pPuck.IsClosed)
                                {
                                    pickBase = true;
                                    break;
                                }
                                else
                                {
                                    Dialogs.ShowMessage("Custom profile curve is not closed. Pick a closed curve.", "Warning!");
                                    obj.Select(false);
                                }
                            }
                            else
                            {
                                // Any other result also goes on to the base-point prompts with the
                                // current pPuck.
                                pickBase = true;
                                break;
                            }
                        }
                        if (!pickBase) break;

                        // The base point becomes the profile origin in the mapping below.
                        GetPoint geoP2 = new GetPoint();
                        geoP2.SetCommandPrompt("Pick custom profile base point");
                        GetResult resGP2 = geoP2.Get();
                        if (resGP2 == GetResult.Cancel)
                        {
                            pPuck = pC.Round();
                            profileIndex = 0;
                            doc.Objects.UnselectAll();
                            break;
                        }
                        var bp = geoP2.Point();

                        GetPoint geoP3 = new GetPoint();
                        geoP3.SetCommandPrompt("Pick width direction");
                        // Rubber-band line from the base point to show the width direction being
                        // picked.
                        geoP3.DrawLineFromPoint(bp, false);
                        resGP2 = geoP3.Get();
                        if (resGP2 == GetResult.Cancel)
                        {
                            pPuck = pC.Round();
                            profileIndex = 0;
                            doc.Objects.UnselectAll();
                            break;
                        }
                        var wp = geoP3.Point();

                        GetPoint geoP4 = new GetPoint();
                        geoP4.SetCommandPrompt("Pick height direction");
                        geoP4.DrawLineFromPoint(bp, false);
                        resGP2 = geoP4.Get();
                        if (resGP2 == GetResult.Cancel)
                        {
                            pPuck = pC.Round();
                            profileIndex = 0;
                            doc.Objects.UnselectAll();
                            break;
                        }
                        var hp = geoP4.Point();

                        // Frame from the base point, with X toward the width point and Y toward
                        // the height point, which the plane constructor straightens to be
                        // perpendicular to X.
                        Plane cplane = new Plane(bp, wp, hp);
                        // After the Y flip, the mapping onto WorldYZ sends the width direction to
                        // world Y and the height direction to negative world Z, with the base
                        // point at the origin.
                        cplane.YAxis = -cplane.YAxis;

                        Transform tr1 = Rhino.Geometry.Transform.PlaneToPlane(cplane, Rhino.Geometry.Plane.WorldYZ);

                        pPuck.Transform(tr1);
                        doc.Objects.UnselectAll();
                        profileIndex = 0;
                        break;
                    default:
                        pPuck = pC.Round();
                        break;
                }

                // Each placement transforms its own duplicate, so pPuck stays in its base frame
                // for later passes.
                NurbsCurve cloneNc = pPuck.DuplicateCurve().ToNurbsCurve();

                // Adding and then deleting the curve gives a RhinoObject that the placement
                // preview draws through the prompt's Tag.
                Guid idP = doc.Objects.AddCurve(cloneNc);
                var objRef1 = new ObjRef(doc, idP);
                RhinoObject obj1 = objRef1.Object();
                doc.Objects.Delete(obj1);

                // Order must match the switch cases 0 to 7, because the chosen list index becomes
                // profileIndex.
                string[] puckList = { "Round", "Rectangle", "O_shape", "D_shape", "V_shape", "U_shape", "W_shape", "Custom_pick" };
                GetPoint pPt = new GetPoint();
                //references obj transfortm prewiew
                pPt.SetCommandPrompt("Pick point on rail to place ring profile or press ENTER to exit");
                pPt.AddOptionList("Profile", puckList, profileIndex);
                var refRemoveBool = new OptionToggle(toggleHistory, "OFF", "ON");
                pPt.AddOptionToggle("Undo", ref refRemoveBool);
                // Picked points are kept on the main rail.
                pPt.Constrain(ringSize, false);
                pPt.AcceptNothing(true);

                pPt.DynamicDraw += RefObjTransDraw;
                // The draw handler reads the profile object from Tag, so Tag must be set before
                // Get.
                pPt.Tag = obj1;

                GetResult resAcc = pPt.Get();

                // ENTER ends placement; if no profile was placed, the command returns Nothing
                // below.
                if (resAcc == GetResult.Nothing) break;
                else if (resAcc == GetResult.Cancel)
                {
                    // Cancel removes every profile placed so far before failing.
                    DelGuidList(guidDelList, doc);
                    return Result.Failure;
                }
                else if (resAcc == GetResult.Option)
                {
                    // The Profile list and the Undo toggle both come back as Option; the switch
                    // rebuilds the profile on the next pass.
                    profileIndex = pPt.Option().CurrentListOptionIndex;
                    toggleHistory = refRemoveBool.CurrentValue;
                    // Undo removes the last placed profile, its id and its entries in all three
                    // parallel lists. Those lists must stay index-aligned for the sweep ordering.
                    if (toggleHistory && selPt.Count != 0)
                    {
                        geomId = guidDelList[guidDelList.Count - 1];
                        guidDelList.RemoveAt(guidDelList.Count - 1);
                        var objrr2 = new ObjRef(doc, geomId);
                        RhinoObject obj2 = objrr2.Object();
                        doc.Objects.Delete(obj2);
                        selPt.RemoveAt(selPt.Count - 1);
                        selPucks.RemoveAt(selPucks.Count - 1);
                        selPuckPlane.RemoveAt(selPuckPlane.Count - 1);
                    }
                    // Undo acts once; it is turned on again for each further profile to remove.
                    toggleHistory = false;
                }
                else if (resAcc == GetResult.Point)
                {
                    // Stored in the field so the height and width previews scale about this point.
                    ptc = pPt.Point();

                    ringSize.ClosestPoint(ptc, out double tp);
                    Vector3d ax = ringSize.TangentAt(tp);
                    // Same frame as the placement preview, so the placed profile lands where it
                    // was drawn.
                    Plane rPl = new Plane(ptc, ax, -pl1.Normal);
                    // Plane through ptc whose normal is the rail tangent; the height pick is held
                    // to it, and it is stored with the profile.
                    Plane rPlSc = new Plane(ptc, ax);

                    Transform tr = Rhino.Geometry.Transform.PlaneToPlane(Plane.WorldXY, rPl);

                    // Moves the profile from its WorldXY frame into the rail frame at ptc.
                    cloneNc.Transform(tr);

                    // Refreshes the preview object so the height prompt draws the profile that was
                    // placed, not the base shape.
                    idP = doc.Objects.AddCurve(cloneNc);
                    objRef1 = new ObjRef(doc, idP);
                    obj1 = objRef1.Object();
                    doc.Objects.Delete(obj1);

                    GetPoint pPt2 = new GetPoint();
                    pPt2.SetCommandPrompt("Pick hight reference point or specify a number in mm.");
                    pPt2.AcceptNumber(true, false);
                    pPt2.Constrain(rPlSc, false);
                    pPt2.DrawLineFromPoint(ptc, true);
                    pPt2.DynamicDraw += RefObjScaleDraw;
                    pPt2.Tag = obj1;

                    GetResult resAcc2 = pPt2.Get();
                    // A typed height is used as it is; a picked point gives its distance from ptc.
                    if (resAcc2 == GetResult.Number) profileHeight = pPt2.Number();
                    else if (resAcc2 == GetResult.Point) profileHeight = ptc.DistanceTo(pPt2.Point());
                    else if (resAcc2 == GetResult.Cancel) continue;
                    // Uniform scale about ptc by half the height; for example a height of 4 gives
                    // factor 2.
                    Transform tr1 = Rhino.Geometry.Transform.Scale(ptc, profileHeight / 2.0);

                    cloneNc.Transform(tr1);
                    idP = doc.Objects.AddCurve(cloneNc);
                    objRef1 = new ObjRef(doc, idP);
                    obj1 = objRef1.Object();
                    doc.Objects.Delete(obj1);

                    // Reference line from ptc along the rail normal, 100 mm long; the width pick
                    // is held to it.
                    Line lReference = new Line(ptc, pl1.Normal, 100.0);
                    double factor2 = 1.0;

                    GetPoint pPt3 = new GetPoint();
                    pPt3.SetCommandPrompt("Pick width reference point or specify a number in mm. To skip and scale uniform press ENTER");
                    pPt3.AcceptNumber(true, false);
                    pPt3.AcceptNothing(true);
                    pPt3.Constrain(lReference);
                    pPt3.DrawLineFromPoint(ptc, true);
                    pPt3.DynamicDraw += RefObjScale2Draw;
                    pPt3.Tag = obj1;

                    GetResult resAcc3 = pPt3.Get();
                    // Width ratio is width over height; a width of 6 with a height of 4 gives 1.5,
                    // so the profile becomes 1.5 times wider than it is high.
                    if (resAcc3 == GetResult.Number) factor2 = pPt3.Number()/profileHeight;
                    else if (resAcc3 == GetResult.Point) factor2 = ptc.DistanceTo(pPt3.Point()) / profileHeight;
                    else if (resAcc3 == GetResult.Nothing)
                    {
                        // ENTER keeps the uniform shape from the height step.
                        factor2 = 1.0;
                    }
                    else if (resAcc3 == GetResult.Cancel) continue;

                    // Stretches only along the rail normal, about pl1's origin, by the width
                    // ratio.
                    Transform tr2 = Rhino.Geometry.Transform.Scale(pl1,1,1,factor2);

                    cloneNc.Transform(tr2);

                    // The finished profile stays in the document, and its id is recorded for Undo
                    // and for a cancel.
                    geomId = doc.Objects.AddCurve(cloneNc);
                    guidDelList.Add(geomId);

                    // The three parallel lists get their entries together, once both prompts are done.
                    selPt.Add(ptc);
                    selPuckPlane.Add(rPlSc);
                    selPucks.Add(cloneNc);
                }
            }
            // With no placed profile there is nothing to sweep.
            if (selPt.Count == 0) return Result.Nothing;

            //--------------------------SPECIFY PARAMETERS FOR SWEEP-----------------------------
            var mySweepOpt1 = new List<Guid>();
            // Current sweep option values; each pass builds a sweep from them.
            bool sweepClosedBool = true;
            bool sweepMaintainHight = true;
            bool sweepAutoAdjust = true;
            bool sweepFlipRail = false;
            // Tracks whether ringSize is now reversed, so that a change of the Flip_Rail toggle
            // reverses it exactly once.
            bool railFlipped = false;

            // Index into both rebuild lists below, which are kept in the same order; the two-rail
            // sweep reads them with this index.
            int rebuildIndex = 0;
            List<string> optXyRebuild = new List<string> { "None", "Rebuild", "Refit" };
            List<SweepRebuild> rhinoXyRebuild = new List<SweepRebuild> { SweepRebuild.None, SweepRebuild.Rebuild, SweepRebuild.Refit };
            int rebuildPoints = 0;
            var intOp1 = new OptionInteger(rebuildPoints, true, 0);

            // Each pass builds a sweep, shows it and asks for options. Picking an option deletes
            // the shown sweep and builds a new one with the new values.
            while (true)
            {
                // The rail is reversed only when the Flip_Rail toggle changes, so it follows the toggle.
                if (sweepFlipRail != railFlipped)
                {
                    railFlipped = sweepFlipRail;
                    ringSize.Reverse();
                }
                // Without an outer rail the sweep uses one rail.
                if (outerRail == null)
                {
                    // ---------------------------- SWEEP COMMAND ------------------------------------

                    var selC = new NurbsCurve[selPucks.Count];
                    // Moves the seam to the first placed profile's point so the sweep starts
                    // there. The placement loop leaves at least one placed profile.
                    ringSize.ClosestPoint(selPt[0], out double tPara);
                    ringSize.ChangeClosedCurveSeam(tPara);

                    // Sorts the profiles by their rail parameters so they are passed to the sweep
                    // in order along the rail. For example, parameters 3.1, 0.2 and 1.5 become the
                    // order 0.2, 1.5, 3.1.
                    if (selPucks.Count > 1)
                    {
                        int rightOrder = 0;
                        double[] dList = new double[selPt.Count];
                        foreach (var item in selPt)
                        {
                            ringSize.ClosestPoint(item, out tPara);
                            dList[rightOrder] = tPara;
                            selC[rightOrder] = selPucks[rightOrder];
                            rightOrder++;
                        }
                        // Array.Sort reorders selC together with dList, its keys.
                        Array.Sort(dList, selC);
                    }
                    else selC[0] = selPucks[0];

                    // ---------------------SWEEP COMMAND_Variabelen-------------
                    Brep[] sweep01 = Brep.CreateFromSweep(ringSize, selC, Point3d.Unset, Point3d.Unset, SweepFrame.Freeform, Vector3d.Unset, sweepClosedBool, SweepBlend.Local, SweepMiter.None, doc.ModelAbsoluteTolerance, SweepRebuild.None, 0, 0.0);
                    foreach (var sp in sweep01)
                    {
                        // The sweep is added so the user can see it before accepting; the ids
                        // allow it to be removed.
                        mySweepOpt1.Add(doc.Objects.AddBrep(sp));
                    }
                    var goSub = new GetOption();
                    goSub.SetCommandPrompt("Select options or press ENTER to accept");
                    var boolSwep = new OptionToggle(sweepClosedBool, "OFF", "ON");
                    goSub.AddOptionToggle("Closed_Sweep", ref boolSwep);
                    var boolSwap = new OptionToggle(sweepFlipRail, "OFF", "ON");
                    goSub.AddOptionToggle("Flip_Rail", ref boolSwap);

                    goSub.AcceptNothing(true);
                    GetResult objGetSwep01 = goSub.Get();
                    if (objGetSwep01 == GetResult.Option)
                    {
                        // The shown sweep is removed before the loop rebuilds it with the new
                        // toggle values.
                        DelGuidList(mySweepOpt1, doc);
                        sweepClosedBool = boolSwep.CurrentValue;
                        sweepFlipRail = boolSwap.CurrentValue;
                    }
                    else if (objGetSwep01 == GetResult.Cancel)
                    {
                        // Cancel removes both the shown sweep and every placed profile.
                        DelGuidList(mySweepOpt1, doc);
                        DelGuidList(guidDelList, doc);
                        return Result.Failure;
                    }
                    else if (objGetSwep01 == GetResult.Nothing)
                    {
                        // ENTER keeps the last sweep and the placed profiles in the document.
                        break;
                    }
                }
                else if (outerRail != null)
                {
                    // ---------------------------- SWEEP COMMAND ------------------------------------

                    var selC = new NurbsCurve[selPucks.Count];
                    ringSize.ClosestPoint(selPt[0], out double tPara);
                    // Same seam move as the one-rail case, so that sorting by parameter starts at
                    // the first placed profile.
                    ringSize.ChangeClosedCurveSeam(tPara);

                    if (selPucks.Count > 1)
                    {
                        int rightOrder = 0;
                        double[] dList = new double[selPt.Count];
                        foreach (var item in selPt)
                        {
                            ringSize.ClosestPoint(item, out tPara);
                            dList[rightOrder] = tPara;
                            selC[rightOrder] = selPucks[rightOrder];
                            rightOrder++;
                        }
                        // Profiles are ordered by their position on the main rail, as in the
                        // one-rail case.
                        Array.Sort(dList, selC);
                    }
                    else selC[0] = selPucks[0];

                    // ---------------------SWEEP COMMAND_Variabelen-------------
                    Brep[] sweep01 = Brep.CreateFromSweep(ringSize, outerRail, selC, Point3d.Unset, Point3d.Unset, sweepClosedBool, doc.ModelAbsoluteTolerance, rhinoXyRebuild[rebuildIndex], rebuildPoints, doc.ModelAbsoluteTolerance, sweepMaintainHight);
                    foreach (var sp in sweep01)
                    {
                        mySweepOpt1.Add(doc.Objects.AddBrep(sp));
                    }
                    var goSub = new GetOption();
                    goSub.AcceptNothing(true);
                    goSub.SetCommandPrompt("Select options or press ENTER to accept");
                    var boolSwep = new OptionToggle(sweepClosedBool, "OFF", "ON");
                    goSub.AddOptionToggle("Closed_Sweep", ref boolSwep);
                    var boolMaintainHight = new OptionToggle(sweepMaintainHight, "OFF", "ON");
                    goSub.AddOptionToggle("Maintain_Hight", ref boolMaintainHight);
                    var boolAutoAdjust = new OptionToggle(sweepAutoAdjust, "OFF", "ON");
                    goSub.AddOptionToggle("Auto_Adjust", ref boolAutoAdjust);
                    var boolSwap = new OptionToggle(sweepFlipRail, "OFF", "ON");
                    goSub.AddOptionToggle("Flip_Rail", ref boolSwap);

                    GetResult objGetSwep01 = goSub.Get();
                    if (objGetSwep01 == GetResult.Option)
                    {
                        // The shown sweep is deleted and the new toggle values are taken; the
                        // Flip_Rail change is applied at the top of the next pass.
                        DelGuidList(mySweepOpt1, doc);
                        sweepClosedBool = boolSwep.CurrentValue;
                        sweepMaintainHight = boolMaintainHight.CurrentValue;
                        sweepAutoAdjust = boolAutoAdjust.CurrentValue;
                        sweepFlipRail = boolSwap.CurrentValue;

                    }
                    else if (objGetSwep01 == GetResult.Nothing)
                    {
                        // ENTER accepts the current two-rail sweep.
                        break;
                    }
                    else if (objGetSwep01 == GetResult.Cancel)
                    {
                        DelGuidList(mySweepOpt1, doc);
                        DelGuidList(guidDelList, doc);
                        return Result.Failure;
                    }
                }
            }

            // Redraws the views so the accepted sweep is shown.
            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
