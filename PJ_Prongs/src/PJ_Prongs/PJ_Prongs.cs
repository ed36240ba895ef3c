/*
 * A Rhino command that, after a license check, adds cylindrical prongs: pipes built along a short
 * line through a point, running along a unit normal from ProngDepth below the point to ProngHeight
 * above it. The user can pick a surface to take normals from, then pick curves or press Enter.
 * Picking curves places evenly spaced prongs along each curve, and every option change deletes and
 * rebuilds them. Pressing Enter places prongs one at a time on the surface, with a preview drawn
 * by RefProngDraw. The surface field is shared between RunCommand and RefProngDraw. Prong sizes
 * live in fields, so they carry over to later runs on the same instance, and the prongs made in
 * one run are grouped at the end.
 */
using PJ_Settings;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Collections.Generic;
using System.Drawing;


namespace PJ_Prongs
{
    /// <summary>
    /// Command class; the prong size and cap fields below are instance state read by both the
    /// preview handler and RunCommand.
    /// </summary>
    public class PJ_Prongs : Command
    {
        bool m_escape_key_pressed = false;
        /// <summary>
        /// Full prong diameter in model units; the pipe radius is half of it, for example 0.9 gives
        /// radius 0.45.
        /// </summary>
        double diamProng = 0.9;
        /// <summary>
        /// Length of the prong above the placement point along the normal; with depth 0.2 the
        /// default axis line is 0.7 long.
        /// </summary>
        double heigthProng = 0.5;
        /// <summary>
        /// Length the prong sinks below the placement point, measured opposite to the normal.
        /// </summary>
        double depthProng = 0.2;
        /// <summary>
        /// Set from the Delete toggle in point mode; when true, a loop for deleting prongs runs
        /// before the next point is taken.
        /// </summary>
        bool delBool = false;
        /// <summary>
        /// True gives Round pipe caps and false gives Flat ones in the created prongs.
        /// </summary>
        bool capBool = true;

        /// <summary>
        /// Surface that supplies normals; RunCommand sets it each run and RefProngDraw reads it. It
        /// stays null when surface selection is skipped.
        /// </summary>
        Surface surface = null;

        public PJ_Prongs()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            Instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static PJ_Prongs Instance
        {
            get; private set;
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "PJ_Prongs"; }
        }

        /// <summary>
        /// DynamicDraw handler for point mode: it projects the cursor onto the surface and draws
        /// the point, a circle of the prong diameter and the wires of a preview pipe. It returns
        /// early unless the GetPoint Tag holds a RhinoObject, which RunCommand sets to the picked
        /// surface object.
        /// </summary>
        private void RefProngDraw(object sender, GetPointDrawEventArgs e)
        {

            RhinoObject ro = e.Source.Tag as RhinoObject;
            if (ro == null) return;

            // preview work
            Point3d pt = e.CurrentPoint;

            // calculate normal at surface
            double surfaceParamU = 0d;
            double surfaceParamV = 0d;

            Point3d closestPt = e.CurrentPoint;

            // Closest point gives the UV parameters needed for the normal; the cursor is already
            // constrained to the surface, so this mainly finds its parameters.
            surface.ClosestPoint(closestPt, out surfaceParamU, out surfaceParamV);
            Vector3d normal = surface.NormalAt(surfaceParamU, surfaceParamV);

            double normalX = normal.X;
            double normalY = normal.Y;
            double normalZ = normal.Z;

            var orientNormal = new Vector3d(normalX, normalY, normalZ);
            // Unitizing makes depthProng and heigthProng act as true lengths along the normal.
            orientNormal.Unitize();

            // Circle plane is perpendicular to the normal, so the circle outlines the prong's
            // cross-section at the surface.
            Circle drawCircle = new Circle(new Plane(closestPt, orientNormal), closestPt, diamProng / 2);
            // Axis runs from depth below to height above; with normal (0,0,1), point at origin and
            // defaults, it spans z = -0.2 to z = 0.5.
            Line drawline = new Line(Point3d.Add(closestPt, orientNormal * (-depthProng)), Point3d.Add(closestPt, orientNormal * heigthProng));
            // Preview always uses Round caps and a fixed 0.01 tolerance, whatever capBool and the
            // document tolerances are; only the first Brep returned is drawn.
            Brep[] prongBrep = Brep.CreatePipe(drawline.ToNurbsCurve(), diamProng / 2, false, PipeCapMode.Round, false, 0.01, 0.01);

            // temporary draw
            e.Display.DrawPoint(closestPt);
            e.Display.DrawCircle(drawCircle, Color.DarkMagenta);
            e.Display.DrawBrepWires(prongBrep[0], Color.Blue);
        }




        /// <summary>
        /// Runs the license check, asks for an optional surface, then a set of curves or Enter, and
        /// branches into the curve mode loop or the point mode loop. Both loops record created
        /// object ids in prongsObjsList, which is used for rebuilds, for undoing on Escape and for
        /// the final group.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The command does nothing unless the license or trial check passes.
            if (!Check.Run()) return Rhino.Commands.Result.Cancel;

            // Prong count and start angle are locals, so each run starts again at 4 prongs and 0
            // degrees, unlike the size fields.
            int numProngs = 4;
            double startDegree = 0.0;

            // Ids of prongs created in this run; entries are deleted on rebuild or Escape and
            // grouped on success.
            List<System.Guid> prongsObjsList = new List<System.Guid>();

            double docTol = doc.ModelAbsoluteTolerance;

            // Clears a surface left from an earlier run so it can't be reused when selection is
            // skipped this time.
            surface = null;

            // Get surface to orient prongs on
            GetObject goSurface = new GetObject();
            goSurface.SetCommandPrompt("Surface to orient prongs on. Press ENTER to skip surface selection");
            goSurface.GeometryFilter = Rhino.DocObjects.ObjectType.Surface;
            // Enter is accepted here and leaves surface null, which later means plane normals in
            // curve mode and failure in point mode.
            goSurface.AcceptNothing(true);
            goSurface.SubObjectSelect = true;     // choose specific surface in polysrf
            goSurface.DeselectAllBeforePostSelect = true;
            goSurface.OneByOnePostSelect = true;
            GetResult goS = goSurface.Get();

            // Any result other than success ends the command with that same result.
            if (goSurface.CommandResult() != Result.Success)
                return goSurface.CommandResult();

            // if surface 
            RhinoObject surfaceObj = null;
            if (goS == GetResult.Object)
            {

                //get surface
                ObjRef objRef = goSurface.Object(0);
                // Kept so it can become the GetPoint Tag that enables the preview in point mode.
                surfaceObj = objRef.Object();
                if (surfaceObj == null)
                    return Result.Failure;

                // With sub-object selection, this is the single picked face of a polysurface.
                surface = objRef.Surface();
                if (surface == null)
                    return Result.Failure;

                // Deselects the surface so it isn't carried into the following curve selection.
                surfaceObj.Select(false);
            }


            // Get Curve(s) to follow
            GetObject goCurve = new GetObject();
            goCurve.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
            goCurve.SetCommandPrompt("Select curves to orient prongs to. Press ENTER to place individual Prongs on the surface");
            goCurve.AcceptNothing(true);
            goCurve.GroupSelect = true;
            // At least one curve is required and there is no upper limit; Enter is allowed through
            // AcceptNothing.
            GetResult goC = goCurve.GetMultiple(1, 0);
            // Escape ends the command here; Enter continues to point mode.
            if (goC == GetResult.Cancel)
                return Result.Cancel;

            // ------ if curveselect ------------------------------
            if (goC == GetResult.Object)
            {
                // Each pass builds prongs from the current values, then shows the options. A
                // changed option deletes the batch and rebuilds it, Enter keeps it, and Escape
                // deletes it and leaves.
                while (true)
                {
                    // Get Prong Parameters: Radius, Orientation Vector?, number of prongs)
                    GetOption go = new GetOption();
                    go.SetCommandPrompt("Set Parameters");
                    go.AcceptNothing(true);
                    // Options are created again each pass from the current values, so the prompt
                    // always shows what was last built.
                    OptionInteger optInt = new OptionInteger(numProngs);
                    OptionDouble prongDiam = new OptionDouble(diamProng);
                    OptionDouble prongHeigth = new OptionDouble(heigthProng);
                    OptionDouble prongDepth = new OptionDouble(depthProng);

                    // Start angle is limited to 0..360 to match the curve domain set below.
                    OptionDouble startAngleDegree = new OptionDouble(startDegree, 0.0, 360.0);

                    OptionToggle toggleCap = new OptionToggle(capBool, "Off", "On");

                    go.AddOptionInteger("NumberOfProngs", ref optInt);
                    go.AddOptionDouble("ProngDiameter", ref prongDiam);
                    go.AddOptionDouble("ProngHeight", ref prongHeigth);
                    go.AddOptionDouble("ProngDepth", ref prongDepth);
                    go.AddOptionDouble("ProngStartForClosedCurvesDegree", ref startAngleDegree);
                    go.AddOptionToggle("RoundCap", ref toggleCap);
                    // Cap mode is taken from capBool before building, so a RoundCap change takes
                    // effect on the rebuild after it is stored.
                    PipeCapMode pipeMode = capBool ? PipeCapMode.Round : PipeCapMode.Flat;

                    // Construct Prongs OnCurve
                    for (int i = 0; i < goCurve.ObjectCount; i++)
                    {
                        Curve curveToOrientOn = goCurve.Object(i).Curve();
                        // Reparameterizing to 0..360 lets startDegree be used directly as a seam
                        // parameter; for example, 90 moves the seam of a closed curve a quarter of
                        // the way through its parameter range.
                        curveToOrientOn.Domain = new Interval(0.0, 360);
                        curveToOrientOn.ChangeClosedCurveSeam(startDegree);
                        // Equal-length division with ends included: a closed curve gives numProngs
                        // points, since the end meets the start, and an open curve gives numProngs
                        // + 1 points.
                        double[] tValues = curveToOrientOn.DivideByCount(numProngs, true);
                        foreach (double t in tValues)
                        {
                            // Falls back to world Z when there is no surface and the curve isn't
                            // planar.
                            Vector3d orientNormal = new Vector3d(Vector3d.ZAxis); // internal variable to be adjusted by translation and surface alignment

                            Point3d closestPt = curveToOrientOn.PointAt(t);

                            // if no surface was selected, attempt to use plane normal
                            if (surface == null)
                            {
                                // A curve planar within 0.1 gives its plane normal; a non-planar
                                // curve keeps Z.
                                if (curveToOrientOn.TryGetPlane(out Plane pl, 0.1))
                                    orientNormal = pl.Normal;
                            }


                            // if surface was selected, get normal at surface
                            else
                            {
                                // calculate normal at surface
                                double surfaceParamU = 0d;
                                double surfaceParamV = 0d;

                                // The normal is taken at the surface point nearest the curve
                                // point, so the curve doesn't have to lie exactly on the surface.
                                surface.ClosestPoint(closestPt, out surfaceParamU, out surfaceParamV);
                                Vector3d normal = surface.NormalAt(surfaceParamU, surfaceParamV);

                                double normalX = normal.X;
                                double normalY = normal.Y;
                                double normalZ = normal.Z;

                                orientNormal = new Vector3d(normalX, normalY, normalZ);
                            }

                            // Unitizes the normal from either branch so depth and height are real
                            // lengths.
                            orientNormal.Unitize();

                            Line createdLine = new Line(Point3d.Add(closestPt, orientNormal * (-depthProng)), Point3d.Add(closestPt, orientNormal * heigthProng));
                            // Uses the document tolerances, unlike the preview pipe, and keeps
                            // only the first Brep returned.
                            Brep[] prongBrep = Brep.CreatePipe(createdLine.ToNurbsCurve(), diamProng / 2, false, pipeMode, false, docTol, doc.ModelAngleToleranceRadians);

                            System.Guid prongGuid = doc.Objects.AddBrep(prongBrep[0]);
                            prongsObjsList.Add(prongGuid);
                            doc.Views.Redraw();

                        }

                    }

                    // The options are asked for after the prongs are added, so the user sees the
                    // current result while deciding.
                    GetResult paramDone = go.Get();

                    // Stores every option value so the next pass rebuilds with all of them, not
                    // only the one that changed.
                    if (paramDone == GetResult.Option)
                    {
                        startDegree = startAngleDegree.CurrentValue;
                        numProngs = optInt.CurrentValue;
                        diamProng = prongDiam.CurrentValue;
                        heigthProng = prongHeigth.CurrentValue;
                        depthProng = prongDepth.CurrentValue;
                        capBool = toggleCap.CurrentValue;
                    }
                    // Enter accepts the prongs built in this pass and leaves them in the document.
                    if (paramDone == GetResult.Nothing)
                    {
            
                        break;
                    }

                    // Reached for an option change or for Escape: the batch just built is removed
                    // either way.
                    foreach (System.Guid prongId in prongsObjsList)
                    {
                        doc.Objects.Delete(doc.Objects.FindId(prongId));
                    }
                    prongsObjsList.Clear();
                    // On Escape nothing from curve mode stays in the document.
                    if (paramDone == GetResult.Cancel)
                    {
                        break;
                    }
                }

            }

            // ----- if Point select------------------------
            else if (goC == GetResult.Nothing)
            {
                // Point mode needs a surface for the constraint and the normals, so it fails when
                // selection was skipped.
                if (surface == null) return Rhino.Commands.Result.Failure;

                // Each pass takes one point or one option change, adding at most one prong.
                while (true)
                {


                    GetPoint gp = new GetPoint();
                    gp.SetCommandPrompt("Please select insert point(s) on surface.");
                    // Constraining to the surface keeps every picked point on it.
                    gp.Constrain(surface, false);
                    OptionDouble prongDiam = new OptionDouble(diamProng);
                    OptionDouble prongHeigth = new OptionDouble(heigthProng);
                    OptionDouble prongDepth = new OptionDouble(depthProng);
                    OptionToggle toggleCap = new OptionToggle(capBool, "Off", "On");
                    // Delete starts Off each pass, so the deletion loop runs only when toggled in
                    // that pass.
                    OptionToggle toggleDel = new OptionToggle(false, "Off", "On");
                    OptionToggle toggleDone = new OptionToggle(false, "Off", "On");


                    gp.AddOptionDouble("ProngDiameter", ref prongDiam);
                    gp.AddOptionDouble("ProngHeight", ref prongHeigth);
                    gp.AddOptionDouble("ProngDepth", ref prongDepth);
                    gp.AddOptionToggle("RoundCap", ref toggleCap);
                    gp.AddOptionToggle("Delete", ref toggleDel);

                    // A new GetPoint is made each pass, so the handler is attached to that new
                    // object every time.
                    gp.DynamicDraw += RefProngDraw;
                    // Without this Tag, RefProngDraw returns early and no preview appears.
                    gp.Tag = surfaceObj;

                    gp.AcceptString(true);
                    gp.AcceptNothing(true);

                    GetResult gotPt = gp.Get();

                    // Enter ends point mode and keeps the prongs placed so far.
                    if (gotPt == GetResult.Nothing)
                    {
                        break;
                    }

                    if (m_escape_key_pressed)
                    {
                        break;
                    }

                    // Escape removes every prong placed in this run before ending.
                    if (gotPt == GetResult.Cancel)
                    {
                        foreach (System.Guid prongId in prongsObjsList)
                        {
                            doc.Objects.Delete(prongId, true);
                        }
                        break;
                    }
                    

                    // Values are copied after every Get, so option changes apply to the next prong
                    // placed.
                    diamProng = prongDiam.CurrentValue;
                    heigthProng= prongHeigth.CurrentValue;
                    depthProng = prongDepth.CurrentValue;
                    capBool = toggleCap.CurrentValue;
                    delBool = toggleDel.CurrentValue;

                

                    // Deletes one picked Brep at a time until the user presses Enter or picks
                    // nothing.
                    if (delBool == true)
                    {
                        while (true)
                        {
                            GetObject goDelProng = new GetObject();
                            goDelProng.SetCommandPrompt("Select prongs to delete. Press ENTER when done");
                            goDelProng.GeometryFilter = Rhino.DocObjects.ObjectType.Brep;
                            goDelProng.SubObjectSelect = false;
                            goDelProng.DeselectAllBeforePostSelect = true;
                            goDelProng.AcceptNothing(true);
                            GetResult goD = goDelProng.Get();
                            if (goD != GetResult.Object)
                                break;

                            ObjRef objRef = goDelProng.Object(0);

                            var obj = objRef.Object();
                            doc.Objects.Delete(obj, true);
                            doc.Views.Redraw();
                        }
                        // Reset so the deletion loop doesn't run again on the next pass.
                        delBool = false;
                    }


                    PipeCapMode pipeMode = capBool ? PipeCapMode.Round : PipeCapMode.Flat;

                    // Only a picked point makes a prong; option changes only loop back with the
                    // new values.
                    if (gotPt == GetResult.Point)
                    {
                        var pt = gp.Point();

                        double surfaceParamU = 0d;
                        double surfaceParamV = 0d;

                        // Same normal step as the preview, so the prong placed matches the one
                        // drawn.
                        surface.ClosestPoint(pt, out surfaceParamU, out surfaceParamV);
                        Vector3d normal = surface.NormalAt(surfaceParamU, surfaceParamV);

                        double normalX = normal.X;
                        double normalY = normal.Y;
                        double normalZ = normal.Z;

                        var orientNormal = new Vector3d(normalX, normalY, normalZ);
                        orientNormal.Unitize();

                        Line createdLine = new Line(Point3d.Add(pt, orientNormal * (-depthProng)), Point3d.Add(pt, orientNormal * heigthProng));
                        // Uses capBool through pipeMode and the document tolerances.
                        Brep[] prongBrep = Brep.CreatePipe(createdLine.ToNurbsCurve(), diamProng / 2, false, pipeMode, false, docTol, doc.ModelAngleToleranceRadians);

                        System.Guid prongGuid = doc.Objects.AddBrep(prongBrep[0]);
                        prongsObjsList.Add(prongGuid);
                        doc.Views.Redraw();
                    }

                }

            }



            // from here - user clicked ESC or ENTER of other "final" selection
            doc.Groups.Add(prongsObjsList);
            // Reached after the curve or point loop ends by Enter or Escape, once the prongs of
            // this run have been grouped.
            return Result.Success;
        }
    }
}
