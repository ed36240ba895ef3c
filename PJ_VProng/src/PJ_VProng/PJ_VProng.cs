/*
 * Rhino command that models a prong as a capped solid swept between two closed pointed profiles
 * along a three-point rail. RunCommand gets the base point, then the start size and direction,
 * then an end point in the vertical plane of that direction with an optional Bend value, then the
 * end size, and adds the three curves and the sweep. The dynamic-draw handlers read point1, vec1
 * and bendVal, so RunCommand sets each before the prompt whose preview uses it. The curves are
 * stored in a history record so that editing any of them makes ReplayHistory rebuild the solid.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Input;
using Rhino.Input.Custom;

namespace PJ_VProng
{
    public class PJ_VProng : Command
    {
        /// <summary>
        /// Written into each history record. ReadHistory refuses records carrying another number.
        /// </summary>
        private const int HISTORY_VERSION = 64759532;

        private Point3d point1, point2, point4;
        private Vector3d vec1;
        double bendVal;
        double tolerance;

        public PJ_VProng()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            Instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static PJ_VProng Instance { get; private set; }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "PJ_VProng"; }
        }

        /// <summary>
        /// Previews a profile sized and turned by the cursor. The unit outline, pointed at the
        /// origin and rounded toward +Y, is mapped into a plane at point1 whose Y axis points to
        /// the cursor. It is then scaled about point1 so its point stays there.
        /// </summary>
        private void RefObjDraw1(object sender, GetPointDrawEventArgs e)
        {
            Curve c1 = Curve.CreateControlPointCurve(new Point3d[] { new Point3d(0, 0, 0),
                    new Point3d(0.60, 0.4, 0), new Point3d(1, 1, 0) });
            Curve c2 = Curve.CreateControlPointCurve(new Point3d[] { new Point3d(0, 0, 0),
                    new Point3d(-0.60, 0.4, 0), new Point3d(-1, 1, 0) });
            Curve c3 = Curve.CreateControlPointCurve(new Point3d[] { new Point3d(1, 1, 0),
                new Point3d(0, 1.90, 0), new Point3d(-1, 1, 0) });
            Curve[] ccs = Curve.JoinCurves( new Curve[] {c1, c2, c3});
            Curve c = ccs[0];
            
            Vector3d v1 = e.CurrentPoint - point1;
            v1.Unitize();
            Point3d pt2 = e.CurrentPoint;
            // Rotating the cursor a quarter turn about the vertical axis through point1 gives a
            // direction across the cursor direction, which becomes the plane's X axis.
            pt2.Transform(Transform.Rotation(Math.PI / 2, point1));
            Vector3d v2 = pt2 - point1;
            v2.Unitize();

            Plane pln = new Plane(point1, v2, v1);
            Transform xfr1 = Transform.PlaneToPlane(Plane.WorldXY, pln);
            c.Transform(xfr1);

            // Dividing by 1.45 ties profile size to cursor distance. For example, a cursor 2.9
            // units from point1 doubles the unit outline.
            Transform xfr2 = Transform.Scale(point1, point1.DistanceTo(e.CurrentPoint) / 1.45);
            c.Transform(xfr2);

            e.Display.DrawCurve(c, System.Drawing.Color.DarkBlue);
        }

        /// <summary>
        /// Previews the rail from point1 to the cursor, using the same middle control point that
        /// RunCommand computes.
        /// </summary>
        private void RefObjDraw2(object sender, GetPointDrawEventArgs e)
        {
            Point3d pt2 = point1;
            // Puts the middle point directly below point1 at half the height drop. For example,
            // point1 at Z 0 and the cursor at Z -6 give Z -3.
            pt2.Z -= (point1.Z - e.CurrentPoint.Z) / 2;
            Point3d mid1 = e.CurrentPoint;
            mid1.Z = point1.Z;
            double mid1dist = mid1.DistanceTo(point1);

            // The shift along vec1 grows as Bend falls. With a horizontal distance of 4, Bend 1
            // moves it 0, Bend 0.5 moves it 2 and Bend 0 moves it the full 4.
            Transform xfr3 = Transform.Translation(vec1*(mid1dist * (1-bendVal)));
            pt2.Transform(xfr3);

            Curve cc = Curve.CreateControlPointCurve(new Point3d[] { point1, pt2, e.CurrentPoint });            
            e.Display.DrawCurve(cc, System.Drawing.Color.DarkBlue);
        }

        /// <summary>
        /// Rebuilds the solid when a recorded input curve changes. It reads the start profile, rail
        /// and end profile in the order WriteHistory stored them, sweeps with the same settings as
        /// RunCommand and replaces result 0. Any missing curve or empty sweep makes the replay
        /// fail.
        /// </summary>
        protected override bool ReplayHistory(ReplayHistoryData replay)
        {
            ObjRef objref0 = null;
            ObjRef objref1 = null;
            ObjRef objref2 = null;

            if (!ReadHistory(replay, ref objref0, ref objref1, ref objref2))
                return false;
            // Tolerance comes from the replaying document, not from the value set by the last
            // command run.
            tolerance = replay.Document.ModelAbsoluteTolerance;

            Curve startProfile = objref0.Curve();
            if (startProfile == null)
                return false;
            Curve rail = objref1.Curve();
            if (rail == null)
                return false;
            Curve endProfile = objref2.Curve();
            if (endProfile == null)
                return false;

            Brep[] sweeps = Brep.CreateFromSweep(rail, new Curve[] { startProfile, endProfile }, Point3d.Unset,
                Point3d.Unset, SweepFrame.Freeform, Vector3d.Unset, false,
                SweepBlend.Global, SweepMiter.None, tolerance, SweepRebuild.Refit, 0, tolerance);
            if (sweeps == null || sweeps.Length == 0)
                return false;
            Brep sweep = sweeps[0];
            Brep capped = sweep.CapPlanarHoles(tolerance);
            replay.Results[0].UpdateToBrep(capped, null);
            
            return true;
        }

        /// <summary>
        /// The version check comes first, so a record with another version is never read by slot.
        /// Slots 0, 1 and 2 hold the start profile, rail and end profile.
        /// </summary>
        private bool ReadHistory(ReplayHistoryData replay, ref ObjRef objref0, ref ObjRef objref1, ref ObjRef objref2)
        {
            if (HISTORY_VERSION != replay.HistoryVersion)
                return false;

            objref0 = replay.GetRhinoObjRef(0);
            if (objref0 == null)
                return false;

            objref1 = replay.GetRhinoObjRef(1);
            if (objref1 == null)
                return false;

            objref2 = replay.GetRhinoObjRef(2);
            if (objref2 == null)
                return false;

            return true;
        }

        /// <summary>
        /// Slot order must match ReadHistory. It stops at the first slot that cannot be set.
        /// </summary>
        private bool WriteHistory(HistoryRecord history, ObjRef objref0, ObjRef objref1, ObjRef objref2)
        {
            if (!history.SetObjRef(0, objref0))
                return false;

            if (!history.SetObjRef(1, objref1))
                return false;

            if (!history.SetObjRef(2, objref2))
                return false;

            return true;
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The license check gates the whole command. A refusal cancels before any prompt.
            if (!PJ_Settings.Check.Run())
                return Result.Cancel;

            tolerance = doc.ModelAbsoluteTolerance;
            // The unit outline is built from three control-point curves joined into one closed
            // loop. c1 to c3 are joined again later to get a separate end profile.
            Curve c1 = Curve.CreateControlPointCurve(new Point3d[] { new Point3d(0, 0, 0),
                new Point3d(0.60, 0.4, 0), new Point3d(1, 1, 0) });
            Curve c2 = Curve.CreateControlPointCurve(new Point3d[] { new Point3d(0, 0, 0),
                new Point3d(-0.60, 0.4, 0), new Point3d(-1, 1, 0) });
            Curve c3 = Curve.CreateControlPointCurve(new Point3d[] { new Point3d(1, 1, 0),
                new Point3d(0, 1.90, 0), new Point3d(-1, 1, 0) });
            Curve[] ccs = Curve.JoinCurves(new Curve[] { c1, c2, c3 });
            Curve c = ccs[0];

            GetPoint gp1 = new GetPoint();
            gp1.SetCommandPrompt("Pick point to insert prong");
            GetResult res = gp1.Get();
            if (res == GetResult.Cancel)
                return Result.Failure;
            if (res == GetResult.Point)
                point1 = gp1.Point();

            var gp2 = new GetPoint();
            gp2.SetCommandPrompt("Set size and direction");
            gp2.DrawLineFromPoint(point1, false);
            // Limiting the pick to the horizontal plane through point1 keeps vec1 and the
            // profile's cross direction level.
            gp2.Constrain( new Plane(point1, Vector3d.ZAxis),false);
            gp2.DynamicDraw += new EventHandler<GetPointDrawEventArgs>(RefObjDraw1);
            res = gp2.Get();
            if (res == GetResult.Cancel)
                return Result.Failure;
            if (res == GetResult.Point)
                point2 = gp2.Point();

            // vec1 is the prong's horizontal direction. It is read later by the rail preview, the
            // bend shift and the end-size prompt.
            vec1 = point2 - point1;
            vec1.Unitize();
            Point3d pt2 = point2;
            pt2.Transform(Transform.Rotation(Math.PI / 2, point1));
            Vector3d v2 = pt2 - point1;
            v2.Unitize();

            // Uses the same plane, mapping and scale as RefObjDraw1, so the committed start
            // profile matches the last preview.
            Plane pln = new Plane(point1, v2, vec1);
            Transform xfr1 = Transform.PlaneToPlane(Plane.WorldXY, pln);
            c.Transform(xfr1);
            
            Transform xfr2 = Transform.Scale(point1, point1.DistanceTo(point2)/1.45);
            c.Transform(xfr2);
            
            // Added now so it stays visible. Each later cancel deletes what has been added so far.
            Guid startProfileId = doc.Objects.AddCurve(c);

            // Reset every run so Bend starts at 1, the unshifted rail.
            bendVal = 1;
            OptionDouble od = new OptionDouble(bendVal);
            Plane pln2 = new Plane(point1, vec1, Vector3d.ZAxis);

            GetPoint gp3;
            // An Option result updates bendVal and prompts again with a fresh GetPoint. A point
            // ends the loop, and a cancel removes the start profile.
            while (true)
            {
                gp3 = new GetPoint();
                gp3.SetCommandPrompt("Pick end point of prong");
                gp3.AddOptionDouble("Bend", ref od);
                // pln2 is vertical and contains vec1, so the end point lies in the prong's own
                // vertical plane.
                gp3.Constrain(pln2, false);
                gp3.DynamicDraw += new EventHandler<GetPointDrawEventArgs>(RefObjDraw2);
                res = gp3.Get();
                if (res == GetResult.Cancel)
                {
                    doc.Objects.Delete(startProfileId, true);
                    return Result.Failure;
                }
                if (res == GetResult.Point)
                {                    
                    break;
                }
                if (res == GetResult.Option)
                    bendVal = od.CurrentValue;
            }

            Point3d point3 = gp3.Point();
            Point3d mid1 = point1; 
            mid1.Z -=(point1.Z - point3.Z) / 2;
            // At Bend 1 the shift would be zero, so the step is skipped.
            if (bendVal != 1)
            {
                Point3d mid2 = point3;
                mid2.Z = point1.Z;
                double mid2dist = mid2.DistanceTo(point1);
                Transform xfr3 = Transform.Translation(vec1 * (mid2dist * (1 - bendVal)));
                mid1.Transform(xfr3);
            }


            Curve rail = Curve.CreateControlPointCurve(new Point3d[] { point1, mid1, point3 });
            Guid vprong = doc.Objects.AddCurve(rail);
            // RefObjDraw1 reads point1, so moving it to the end point makes the next preview draw
            // the end profile there.
            point1 = point3;               

            Point3d endLine = point3 + vec1*10;
            GetPoint gp4 = new GetPoint();
            gp4.SetCommandPrompt("Set size at end");
            // The end size is measured along a 10-unit line from the end point in the vec1
            // direction, so the preview keeps the start profile's orientation.
            gp4.Constrain(point3, endLine);
            gp4.DynamicDraw += new EventHandler<GetPointDrawEventArgs>(RefObjDraw1);
            res = gp4.Get();
            if (res == GetResult.Cancel)
            {
                doc.Objects.Delete(startProfileId, true);
                doc.Objects.Delete(vprong, true);
                return Result.Failure;
            }
            if (res == GetResult.Point)
                point4 = gp4.Point();
            
            Curve[] ccs2 = Curve.JoinCurves(new Curve[] { c1, c2, c3 });
            Curve c4 = ccs2[0];
            // Built from the start profile's v2 and vec1, so both profiles face the same way and
            // differ only in position and size.
            pln = new Plane(point3, v2, vec1);
            xfr1 = Transform.PlaneToPlane(Plane.WorldXY, pln);
            c4.Transform(xfr1);

            // point1 now equals point3, so this is the distance from the end point, scaled as in
            // the preview.
            xfr2 = Transform.Scale(point3, point1.DistanceTo(point4) / 1.45);
            c4.Transform(xfr2);

            Guid endProfileId = doc.Objects.AddCurve(c4);

            // save ObjRefs (history)
            ObjRef o0 = new ObjRef(Rhino.RhinoDoc.ActiveDoc, startProfileId);
            ObjRef o1 = new ObjRef(Rhino.RhinoDoc.ActiveDoc, vprong);
            ObjRef o2 = new ObjRef(Rhino.RhinoDoc.ActiveDoc, endProfileId);
            // Carries the version tag that the replay checks before reading the curves.
            HistoryRecord history = new HistoryRecord(this, HISTORY_VERSION); 
            WriteHistory(history, o0, o1, o2);

            // Uses the same sweep settings as ReplayHistory, so a replay with unchanged curves
            // rebuilds the same shape.
            Brep[] sweeps = Brep.CreateFromSweep(rail, new Curve[] { c, c4 }, Point3d.Unset,
                Point3d.Unset, SweepFrame.Freeform, Vector3d.Unset, false,
                SweepBlend.Global, SweepMiter.None, doc.ModelAbsoluteTolerance, SweepRebuild.Refit, 0, doc.ModelAbsoluteTolerance);
            if (sweeps == null || sweeps.Length == 0)
                return Result.Failure;
            Brep sweep = sweeps[0];
            Brep capped = sweep.CapPlanarHoles(doc.ModelAbsoluteTolerance);

            // Adding the solid with the history record links it to the three curves.
            doc.Objects.AddBrep(capped, null, history, false);

            return Result.Success;
        }
    }
}
