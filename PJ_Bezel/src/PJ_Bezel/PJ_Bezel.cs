/*
 * Builds a bezel solid around a closed planar curve, or around a circle of a typed diameter, and
 * lets the user adjust it while a preview is shown. RunCommand first passes the license gate, then
 * gets the curve and its plane. It then loops: each pass builds an outer tapered solid and an
 * inner one from the instance fields, subtracts the inner from the outer, lofts a band over the
 * top, and adds both results to the document as a preview. Changed options are copied back to the
 * fields, the preview is deleted and the geometry is rebuilt. Enter ends the loop and keeps the
 * last preview. The fields live on the single command instance, so settings carry over between
 * runs in a session.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.DocObjects;
using System.Runtime.InteropServices;
using Rhino.DocObjects.Custom;
using Rhino.Render.Fields;

namespace PJ_Bezel
{
    public class PJ_Bezel : Command
    {
        /// <summary>
        /// Offset of the outer shell's top edge from the picked curve. The inner top edge uses
        /// distVal − wallVal, so with the defaults it is offset by 0.8 − 1.2 = −0.4, which puts it
        /// 0.4 to the other side of the curve.
        /// </summary>
        double distVal = 0.8;
        /// <summary>
        /// Wall thickness. It is subtracted from distVal for the inner top edge and used as a
        /// negative offset of the outer bottom curve to get the inner bottom curve.
        /// </summary>
        double wallVal = 1.2;
        /// <summary>
        /// Drop along −plane.ZAxis from the top edge to the bottom curve. Half of it places the
        /// middle control point of the arched profiles.
        /// </summary>
        double depthVal = 5;
        /// <summary>
        /// Scale factor applied about the bounding-box centre to make the bottom curve. For
        /// example, 0.8 shrinks a point 10 from the centre to 8 from it.
        /// </summary>
        double coneVal = 0.8;
        /// <summary>
        /// Height by which a copy of the picked curve is lifted along plane.ZAxis for the top band.
        /// </summary>
        double topVal = 0.7;
        /// <summary>
        /// Offset applied to the lifted copy of the curve, which sets the slope of the top band.
        /// </summary>
        double topSlopeVal = 0.2;
        /// <summary>
        /// When true, sweeps use degree-2 arched profiles; when false, they use one straight line
        /// profile.
        /// </summary>
        bool archedVal = true;
        /// <summary>
        /// Index into both offsetCorner and cornerStyles, so both arrays must keep the same order;
        /// 2 selects Smooth.
        /// </summary>
        int cornerIndex = 2;
        /// <summary>
        /// Copied from the Flip toggle. That toggle is rebuilt as Off on every pass, so turning it
        /// On flips the geometry once and the next prompt shows Off again.
        /// </summary>
        bool flipCurveValue = false;
        public PJ_Bezel()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            Instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static PJ_Bezel Instance { get; private set; }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName {get { return "PJ_Bezel"; } }

        /// <summary>
        /// Returns Failure if the license gate fails or an inner offset returns null, and Cancel on
        /// Esc or a bad pick. It returns Success only after Enter, leaving the previewed objects in
        /// the document.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            ///////////////////////////////////////////////////////license
            if (PJ_Settings.Check.Run() == false) //license
            {
                // No geometry is built and nothing is added to the document when the license check
                // fails.
                return Result.Failure;
            }
            /////////////////////////////////////////////////////////////

            Plane plane = Plane.WorldXY;
            // The picking loop below ends either with this set or by returning Cancel.
            Rhino.Geometry.Curve curve = null;

            //Get inputCurve +radius/////////////////////////////////////////////////////////////
            while (true)
            {
                // Get object set
                Rhino.Input.Custom.GetObject go = new GetObject();
                go.GeometryFilter = ObjectType.Curve;
                go.SetCommandPrompt("Pick closed curve or specify diameter for round bezel in mm");
                go.SubObjectSelect = false;
                // A typed number is taken as a diameter; the second argument false makes the
                // prompt refuse zero.
                go.AcceptNumber(true, false);
                GetResult res = go.Get();

                // A typed value builds a circle on world XY at the origin, for example 16 gives a
                // radius of 8, and keeps Plane.WorldXY.
                if (res == GetResult.Number)
                {
                    double diameter = go.Number();
                    Circle cir = new Circle(plane, Point3d.Origin, diameter / 2);
                    curve = cir.ToNurbsCurve();
                    break;
                }

                else if (res == GetResult.Object)
                {
                    ObjRef objref = go.Object(0);
                    RhinoObject rhObj = objref.Object();
                    // Returns Cancel if the picked reference resolves to no document object or no
                    // curve geometry.
                    if (rhObj == null) return Result.Cancel;

                    curve = objref.Curve();
                    if (curve == null) return Result.Cancel;

                    // An open or non-planar curve shows a warning, is deselected, and the prompt
                    // repeats through the continue below.
                    if (!curve.IsPlanar() || !curve.IsClosed) //check is closed and planar
                    {
                        Rhino.UI.Dialogs.ShowMessage("Pick a closed and planar curve.", "Warning!");
                        rhObj.Select(false);
                    }

                    else
                    {
                        // The plane's orientation matters later: its Z axis sets the direction of
                        // the depth drop and the top lift, and the plane sets the side each offset
                        // goes to.
                        bool rc = curve.TryGetPlane(out plane, 0.1);
                        if (!rc)
                        {
                            // If TryGetPlane fails within 0.1, a plane is built through the start
                            // point and two more points taken from the curve.
                            double curveLength = curve.GetLength();
                            Point3d pt1 = curve.PointAtStart;
                            Point3d pt2 = curve.PointAt(curveLength / 3);
                            Point3d pt3 = curve.PointAt((curveLength / 3) * 2);
                            plane = new Plane(pt1, pt2, pt3);
                        }
                        break;
                    }
                    continue;
                }
                else return Result.Cancel;
            }

            //center coordinates
            var bbox = curve.GetBoundingBox(false);
            // The centre comes from the fast (non-accurate) bounding box. It is fixed for the
            // whole loop and is the centre for scaling the bottom curve.
            var centrePnt = bbox.Center;

            // Holds the profile curves for the next sweep. It is cleared after each use because
            // the outer pass and the inner pass share it.
            var curveList = new List<Curve>();

            // Kept in the same order as cornerStyles, so the index the list option returns picks
            // the matching corner style.
            CurveOffsetCornerStyle[] offsetCorner = new CurveOffsetCornerStyle[4];
            offsetCorner[0] = CurveOffsetCornerStyle.Sharp;
            offsetCorner[1] = CurveOffsetCornerStyle.Round;
            offsetCorner[2] = CurveOffsetCornerStyle.Smooth;
            offsetCorner[3] = CurveOffsetCornerStyle.Chamfer;
            var cornerStyles = new List<string>() { "Sharp", "Round", "Smooth", "Chamfer" };

            // Each pass rebuilds all geometry from the current field values; the loop ends only on
            // Enter, Esc or a failed inner offset.
            for (; ; ) //loop until press Esc
            {
                //Bottom border
                Curve[] offsetCrv = curve.Offset(plane, distVal, doc.ModelAbsoluteTolerance,
                    offsetCorner[cornerIndex]);
                // Only the first piece of the offset result is used.
                Curve offsetMaster = offsetCrv[0];
                var offsetCone = offsetMaster.DuplicateCurve();

                Rhino.Geometry.Transform translationMatrix1 = Transform.Translation(-plane.ZAxis * depthVal);
                Rhino.Geometry.Transform scaleMatrix = Transform.Scale(centrePnt, coneVal);

                // Scaling runs before the drop, so the scale centre's height does not move. On
                // WorldXY with the centre at the origin, coneVal 0.8 and depthVal 5, the point
                // (10,0,0) goes to (8,0,0) and then to (8,0,−5).
                offsetCone.Transform(scaleMatrix);
                offsetCone.Transform(translationMatrix1);

                var crvStartPnt = offsetMaster.PointAtStart;
                var crvEndPnt = offsetCone.PointAtStart;
                // A straight profile from the start of the top edge to the start of the bottom
                // curve.
                Curve vector_01 = new Line(crvStartPnt, crvEndPnt).ToNurbsCurve();

                curveList.Add(vector_01);

                Rhino.Geometry.Brep brep = null;

                if (!archedVal)
                {
                    // Straight case: the two curves act as rails for a single profile.
                    var baseRoof = Brep.CreateFromSweep(offsetMaster, offsetCone, curveList, true, doc.ModelAbsoluteTolerance);
                    brep = baseRoof[0];
                }
                //arched
                else if (archedVal && offsetMaster.SpanCount == 1)
                {
                    curveList.Clear();
                    // The middle control point lies directly below the top start at half the
                    // depth. With top start (10,0,0), depth 5 and bottom start (8,0,−5), it is
                    // (10,0,−2.5), which makes the profile bow outward from the straight line.
                    var middlePnt = Point3d.Add(offsetMaster.PointAtStart, (-plane.ZAxis * depthVal) / 2);
                    var basePoints = new List<Point3d>()
                    {
                        offsetMaster.PointAtStart,middlePnt, offsetCone.PointAtStart
                    };

                    Curve vector_02 = Curve.CreateControlPointCurve(basePoints, degree: 2);

                    curveList.Add(vector_02);

                    var baseChamfer = Brep.CreateFromSweep(offsetMaster, offsetCone, curveList, true, doc.ModelAbsoluteTolerance);
                    brep = baseChamfer[0];
                }

                else if (archedVal && offsetMaster.SpanCount > 1)
                {
                    int index = 0;
                    curveList.Clear();

                    // One arched profile per segment start. The index walks the bottom curve's
                    // segments in step with the top edge's, since the bottom curve is a
                    // transformed copy of the top edge.
                    var baseCrvSegments = offsetMaster.DuplicateSegments();
                    var offsetConeSegments = offsetCone.DuplicateSegments();

                    foreach (var crvSeg in baseCrvSegments)
                    {
                        var middlePnt = Point3d.Add(crvSeg.PointAtStart, (-plane.ZAxis * depthVal) / 2);

                        var basePoints = new List<Point3d>()
                        {
                            crvSeg.PointAtStart, middlePnt, offsetConeSegments[index].PointAtStart
                        };
                        Curve vector_02 = Curve.CreateControlPointCurve(basePoints, degree: 2);

                        curveList.Add(vector_02);
                        index++;
                    }

                    // This sweep is not closed, so the span between the last segment start and the
                    // first profile is covered separately below.
                    var baseChamfer = Brep.CreateFromSweep(offsetMaster, offsetCone, curveList, false, doc.ModelAbsoluteTolerance);

                    try
                    {
                        // Sweeps the last segment pair between the last and first profiles and
                        // unions it with the main sweep. If any step throws, the open sweep alone
                        // is used.
                        var baseSide = Brep.CreateFromSweep(
                            baseCrvSegments[baseCrvSegments.Length - 1], offsetConeSegments[offsetConeSegments.Length - 1],
                            new List<Curve> { curveList[curveList.Count - 1], curveList[0] },
                            false, doc.ModelAbsoluteTolerance);

                        var joinBaseChamferAndSide = Brep.CreateBooleanUnion(new List<Brep> { baseChamfer[0], baseSide[0] }, doc.ModelAbsoluteTolerance);
                        brep = joinBaseChamferAndSide[0];
                    }
                    catch
                    {
                        brep = baseChamfer[0];
                    }
                }

                // The wall pass below builds its own profiles, so it must start from an empty
                // list.
                curveList.Clear();

                // Caps the planar openings at the top and bottom so the shell becomes a solid that
                // the boolean difference can use.
                var cappedBottom = brep.CapPlanarHoles(doc.ModelAbsoluteTolerance);

                //Start Top
                var offsetCrvTop = curve.DuplicateCurve();
                // The top band starts from a copy of the picked curve, not the offset curve,
                // lifted by topVal along plane.ZAxis.
                Rhino.Geometry.Transform moveCurvetopExecute = Transform.Translation(plane.ZAxis * topVal);
                offsetCrvTop.Transform(moveCurvetopExecute);

                var offsetCrvTopResult = offsetCrvTop.Offset(plane, topSlopeVal, doc.ModelAbsoluteTolerance, offsetCorner[cornerIndex]);
                var offsetCrvResultTop = offsetCrvTopResult[0];

                // The four curves in order are: the picked curve, its lifted copy, the offset of
                // the lift, and the outer top edge. A straight, closed loft runs from the last
                // back to the first, so the section forms a closed ring.
                var createTopRoof = Brep.CreateFromLoft(
                    new List<Curve> { curve, offsetCrvTop, offsetCrvResultTop, offsetMaster },
                    Point3d.Unset, Point3d.Unset, LoftType.Straight, true);

                //wall
                offsetCrv = curve.Offset(plane, distVal - wallVal, doc.ModelAbsoluteTolerance, offsetCorner[cornerIndex]);
                // Returns Failure, ending the command, if the inner top edge offset by distVal −
                // wallVal produces nothing; previews from earlier passes have already been
                // deleted.
                if (offsetCrv == null) return Result.Failure;
                offsetMaster = offsetCrv[0];
                // The inner bottom curve is the outer bottom curve offset by −wallVal, not a
                // scaled copy of the inner top edge.
                offsetCrvTopResult = offsetCone.Offset(plane, -wallVal, doc.ModelAbsoluteTolerance, offsetCorner[cornerIndex]);
                if (offsetCrvTopResult == null) return Result.Failure;
                offsetCone = offsetCrvTopResult[0];

                crvStartPnt = offsetMaster.PointAtStart;
                crvEndPnt = offsetCone.PointAtStart;
                vector_01 = new Line(crvStartPnt, crvEndPnt).ToNurbsCurve();

                curveList.Add(vector_01);

                // Same three profile cases as the outer shell, applied to the inner curves; the
                // arch midpoint still uses depthVal.
                if (!archedVal)
                {
                    var baseRoof = Brep.CreateFromSweep(offsetMaster, offsetCone, curveList, true, doc.ModelAbsoluteTolerance);
                    brep = baseRoof[0];
                }

                else if (archedVal && offsetMaster.SpanCount == 1)
                {
                    curveList.Clear();
                    var middlePnt = Point3d.Add(offsetMaster.PointAtStart, (-plane.ZAxis * depthVal) / 2);
                    var basePoints = new List<Point3d>()
                    {
                        offsetMaster.PointAtStart,middlePnt, offsetCone.PointAtStart
                    };

                    Curve vector_02 = Curve.CreateControlPointCurve(basePoints, degree: 2);

                    curveList.Add(vector_02);

                    var baseChamfer = Brep.CreateFromSweep(offsetMaster, offsetCone, curveList, true, doc.ModelAbsoluteTolerance);
                    brep = baseChamfer[0];
                }

                else if (archedVal && offsetMaster.SpanCount > 1)
                {
                    int index = 0;
                    curveList.Clear();

                    var baseCrvSegments = offsetMaster.DuplicateSegments();
                    var offsetConeSegments = offsetCone.DuplicateSegments();

                    foreach (var crvSeg in baseCrvSegments)
                    {
                        var middlePnt = Point3d.Add(crvSeg.PointAtStart, (-plane.ZAxis * depthVal) / 2);

                        var basePoints = new List<Point3d>()
                        {
                            crvSeg.PointAtStart, middlePnt, offsetConeSegments[index].PointAtStart
                        };

                        Curve vector_02 = Curve.CreateControlPointCurve(basePoints, degree: 2);

                        curveList.Add(vector_02);
                        index++;
                    }

                    var baseChamfer = Brep.CreateFromSweep(offsetMaster, offsetCone, curveList, false, doc.ModelAbsoluteTolerance);

                    try
                    {
                        var baseSide = Brep.CreateFromSweep(
                            baseCrvSegments[baseCrvSegments.Length - 1], offsetConeSegments[offsetConeSegments.Length - 1],
                            new List<Curve> { curveList[curveList.Count - 1], curveList[0] },
                            false, doc.ModelAbsoluteTolerance);

                        var joinBaseChamferAndSide = Brep.CreateBooleanUnion(new List<Brep> { baseChamfer[0], baseSide[0] }, doc.ModelAbsoluteTolerance);
                        brep = joinBaseChamferAndSide[0];
                    }
                    catch
                    {
                        brep = baseChamfer[0];
                    }
                }

                curveList.Clear();

                // Caps the inner shell so it can be subtracted as a solid.
                var coneResultTopCap = brep.CapPlanarHoles(doc.ModelAbsoluteTolerance);

                //Combine
                Brep[] booleanResult = null;
                // Subtracts the inner solid from the outer one. Any exception is swallowed and
                // leaves booleanResult null.
                try
                { booleanResult = Brep.CreateBooleanDifference(cappedBottom, coneResultTopCap, doc.ModelAbsoluteTolerance); }
                catch { ;}

                // Both are Guid.Empty until the previews are added.
                Guid previewBooleanGuid = new Guid();
                Guid previewTopGuid = new Guid();

                // With no boolean result, the preview shows the uncut outer solid together with
                // the top band.
                if (booleanResult == null)
                {
                    previewBooleanGuid = doc.Objects.AddBrep(cappedBottom);
                    previewTopGuid = doc.Objects.AddBrep(createTopRoof[0]);
                }

                else
                {
                    // Only the first piece of the difference is added.
                    previewBooleanGuid = doc.Objects.AddBrep(booleanResult[0]);
                    previewTopGuid = doc.Objects.AddBrep(createTopRoof[0]);

                }
                // Redraws so the preview is visible while the option prompt waits.
                doc.Views.Redraw();

                // Options are rebuilt on each pass from the current fields, so the prompt always
                // shows the values used for the preview.
                var optionDistance = new OptionDouble(distVal);
                var optionWall = new OptionDouble(wallVal);
                var optionDepth = new OptionDouble(depthVal);
                var optionCone = new OptionDouble(coneVal);
                var optionTop = new OptionDouble(topVal);
                var optionTopSlope = new OptionDouble(topSlopeVal);
                var optionArchedSlope = new OptionToggle(archedVal, "Straight", "Arched");
                var optionFlip = new OptionToggle(false, "Off", "On");

                var setIndex = new GetOption();
                setIndex.SetCommandPrompt("Set values. Press enter when done.");
                setIndex.AddOptionDouble("Distance", ref optionDistance);
                setIndex.AddOptionDouble("Wall", ref optionWall);
                setIndex.AddOptionDouble("Depth", ref optionDepth);
                setIndex.AddOptionDouble("Cone", ref optionCone);
                setIndex.AddOptionDouble("Top", ref optionTop);
                setIndex.AddOptionDouble("TopSlope", ref optionTopSlope);
                // The returned index is kept so the list option can be told apart from the others
                // after Get.
                var lsIndex = setIndex.AddOptionList("CornerStyle", cornerStyles, cornerIndex);
                setIndex.AddOptionToggle("BezelSlope", ref optionArchedSlope);
                setIndex.AddOptionToggle("Flip", ref optionFlip);
                // With AcceptNothing, Enter returns Nothing, which exits the loop before the
                // delete step, so the preview stays as the result.
                setIndex.AcceptNothing(true);
                var res = setIndex.Get();

                if (res == GetResult.Nothing)
                {
                    break;
                }

                // The corner index is only updated when the CornerStyle list was the option
                // picked.
                if (setIndex.OptionIndex() == lsIndex) cornerIndex = setIndex.Option().CurrentListOptionIndex;

                // The option values are copied back unconditionally; unchanged options keep their
                // prior values.
                distVal = optionDistance.CurrentValue;
                wallVal = optionWall.CurrentValue;
                depthVal = optionDepth.CurrentValue;
                coneVal = optionCone.CurrentValue;
                topVal = optionTop.CurrentValue;
                topSlopeVal = optionTopSlope.CurrentValue;
                archedVal = optionArchedSlope.CurrentValue;
                flipCurveValue = optionFlip.CurrentValue;

                // The preview is removed before either a rebuild or a cancel, so Esc leaves no
                // geometry behind.
                doc.Objects.Delete(previewBooleanGuid, true);
                doc.Objects.Delete(previewTopGuid, true);

                curveList.Clear();

                // Esc ends the command after the preview has been removed.
                if (res == GetResult.Cancel)
                {
                    return Result.Cancel;
                }

                // Plane.Flip swaps the X and Y axes and inverts Z, which reverses the depth drop
                // and the top lift. Curve.Reverse changes the curve's direction, which switches
                // the side the offsets go to.
                if (flipCurveValue)
                {
                    plane.Flip();
                    curve.Reverse();
                }
            }

            // Redraws once more after Enter so the kept geometry is shown.
            doc.Views.Redraw();

            return Result.Success;
        }

    }
}
