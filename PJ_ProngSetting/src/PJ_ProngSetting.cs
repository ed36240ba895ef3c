/*
 * Builds a prong setting as Rhino breps around a closed planar curve, or around a circle when a
 * diameter is typed. RunCommand first fixes the outline and its plane. It then loops: each pass
 * builds a support below the outline (two round rails, or a solid band split in two), adds prongs
 * spaced evenly along the outline, puts everything in the document as a preview and asks for
 * option changes. Changed values are copied into the instance fields, the preview is deleted and
 * the geometry is rebuilt. Enter keeps the last preview, and because the settings live in fields
 * the next run starts from them.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Collections.Generic;

namespace PJ_ProngSetting
{
    public class PJ_ProngSetting : Command
    {
        /// <summary>
        /// Static handle to the single command object; the constructor assigns it.
        /// </summary>
        static public PJ_ProngSetting Instance
        {
            get; private set;
        }

        public override string EnglishName => "PJ_ProngSetting";

        /// <summary>
        /// Option values read back at the end of every pass of the option loop, so they seed both
        /// the next pass and the next run of the command.
        /// </summary>
        int prongNumVal = 4;
        double prongSizeTopVal = 1.2;
        double prongSizeBottomVal = 0.8;
        double prongSlopeVal = 0.7;
        double prongDepthVal = 5;
        double coneSlopeVal = 0.7;
        double coneDepthVal = 5;
        /// <summary>
        /// Scale factor applied about the bounding-box centre to the rail or band outlines; 1 keeps
        /// the outline size.
        /// </summary>
        double coneVal = 1;
        bool capValue = true;
        /// <summary>
        /// Length of the straight extension added above each round prong; 0 or less adds none.
        /// </summary>
        double prongHigthVal = 0;
        /// <summary>
        /// Used both as the middle rail pipe diameter and as the width of the band's inner offset.
        /// </summary>
        double midDiamVal = 1.5;
        /// <summary>
        /// A fraction of coneDepthVal rather than a distance: with the defaults the middle rail
        /// sits 5 × 0.4 = 2 below the outline.
        /// </summary>
        double midHeigthVal = 0.4;
        double bottomDiamVal = 1.2;
        bool archedVal = true;
        bool flipCurveValue = false;
        bool setProngVal = false;
        /// <summary>
        /// Offset distance of the outer wall for the Angular type only.
        /// </summary>
        double prongOffsetVal = 0.8;
        /// <summary>
        /// Recomputed from capValue on every pass, so its initial value is never used for a prong.
        /// </summary>
        PipeCapMode capMode = PipeCapMode.Round;

        public PJ_ProngSetting()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            Instance = this;
        }

        /// <summary>
        /// Returns Success with the last preview left in the document, Cancel on Esc or a cancelled
        /// pick, and Failure when no curve is got or a band offset fails.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Nothing is asked of the user when PJ_Settings.Check.Run returns false.
            if (!PJ_Settings.Check.Run()) return Result.Cancel;

            // Stays WorldXY for a typed diameter; a picked curve replaces it with its own plane.
            // Every depth below is measured along this plane's Z axis.
            Plane mainPlane = Plane.WorldXY;
            Curve crv = null;
            // Local, so the Type option starts at Round on every run while the other settings
            // carry over.
            int typeIndex = 0;

            while (true)
            {
                GetObject getObject = new GetObject();
                getObject.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
                getObject.SetCommandPrompt("Pick closed, single curve or specify diameter for prong setting in mm");
                getObject.SubObjectSelect = false;
                // A typed number is taken as a diameter; the second argument rejects zero.
                getObject.AcceptNumber(true, false);
                GetResult result = getObject.Get();

                if (result == GetResult.Number)
                {
                    double diameter = getObject.Number();
                    // A typed 6 gives a circle of radius 3 centred on the world origin.
                    Circle crc = new Circle(mainPlane, Point3d.Origin, diameter / 2);
                    crv = crc.ToNurbsCurve();
                    break;
                }
                else if (result == GetResult.Object)
                {
                    ObjRef oRef = getObject.Object(0);
                    RhinoObject rhObj = oRef.Object();
                    if (rhObj == null) return Result.Failure;

                    crv = oRef.Curve();
                    if (crv == null) return Result.Failure;

                    // An open or non-planar curve is deselected and the prompt is shown again
                    // rather than ending the command.
                    if (!crv.IsPlanar() || !crv.IsClosed)
                    {
                        Dialogs.ShowMessage("Pick a single, closed and planar curve.", "Warning!");
                        rhObj.Select(false);
                        continue;
                    }

                    // The plane is fitted with a 0.1 tolerance; if that fails, a plane through
                    // three points of the curve is built instead.
                    bool hasPlane = crv.TryGetPlane(out mainPlane, 0.1);
                    if (!hasPlane)
                    {
                        double len = crv.GetLength();
                        Point3d p1 = crv.PointAtStart;
                        Point3d p2 = crv.PointAt(len / 3);
                        Point3d p3 = crv.PointAt((len / 3) * 2);
                        mainPlane = new Plane(p1, p2, p3);
                    }
                    break;
                }
                else if (result == GetResult.NoResult)
                {
                    // No result ends the command with Failure; any other result, such as Esc, ends
                    // it with Cancel.
                    return Result.Failure;
                }
                else
                {
                    return Result.Cancel;
                }
            }

            // The box centre is the fixed point for every scaling below. The false argument asks
            // for a fast box, which may be looser than the curve.
            BoundingBox boundingBox = crv.GetBoundingBox(false);
            Point3d bbCenter = boundingBox.Center;
            // Ids of the preview objects added in each pass, used to delete them before the next
            // rebuild.
            List<Guid> tempGuds = new List<Guid>();

            while (true)
            {
                // List index 0 builds two round rails, 1 a solid band with round prongs, and 2 a
                // solid band with block-cut prongs.
                List<string> options = new List<string>{"Round", "Round_Angular", "Angular"};

                // Options are rebuilt from the fields on every pass so the prompt shows the latest
                // values.
                OptionInteger optionProngsNum = new OptionInteger(prongNumVal);
                OptionDouble optionProngsSizeTop = new OptionDouble(prongSizeTopVal);
                OptionDouble optionProngsSizeBottom = new OptionDouble(prongSizeBottomVal);
                OptionDouble optionProngsSlope = new OptionDouble(prongSlopeVal);
                OptionDouble optionProngsDepth = new OptionDouble(prongDepthVal);
                OptionDouble optionConeSlope = new OptionDouble(coneSlopeVal);
                OptionDouble optionConeDepth = new OptionDouble(coneDepthVal);
                OptionDouble optionConeSize = new OptionDouble(coneVal);
                OptionToggle optionProngCap = new OptionToggle(capValue, "Flat", "Round");
                OptionDouble optionProngHigth = new OptionDouble(prongHigthVal);
                OptionDouble optionMidDiam = new OptionDouble(midDiamVal);
                OptionDouble optionMidHeigth = new OptionDouble(midHeigthVal);
                OptionDouble optionBottomDiam = new OptionDouble(bottomDiamVal);
                OptionToggle optionBezelSlope = new OptionToggle(archedVal, "Straight", "Arched");
                // Flip and SetProng always start Off, so turning one On acts once on the pass that
                // follows.
                OptionToggle optionFlip = new OptionToggle(false, "Off", "On");
                OptionToggle optionSetProng = new OptionToggle(false, "Off", "On");
                OptionDouble optionProngOffset = new OptionDouble(prongOffsetVal);

                GetOption getOption = new GetOption();
                getOption.SetCommandPrompt("Set values. Press enter when done.");
                int typeOption = getOption.AddOptionList("Type", options, typeIndex);
                getOption.AddOptionInteger("ProngNumber", ref optionProngsNum);
                getOption.AddOptionDouble("ProngTopDiameter", ref optionProngsSizeTop);
                getOption.AddOptionDouble("ProngBottomDiameter", ref optionProngsSizeBottom);
                getOption.AddOptionDouble("ProngDepth", ref optionProngsDepth);
                getOption.AddOptionDouble("ProngSlope", ref optionProngsSlope);
                getOption.AddOptionDouble("ConeDepth", ref optionConeDepth);
                getOption.AddOptionDouble("ConeSize", ref optionConeSize);
                getOption.AddOptionDouble("ConeSlope", ref optionConeSlope);
                getOption.AddOptionToggle("ProngCap", ref optionProngCap);
                getOption.AddOptionDouble("ProngHight", ref optionProngHigth);
                getOption.AddOptionDouble("MiddleRailDiameter", ref optionMidDiam);
                getOption.AddOptionDouble("MiddleRailHeight", ref optionMidHeigth);
                getOption.AddOptionDouble("BottomRailDiameter", ref optionBottomDiam);
                getOption.AddOptionToggle("BezelSlope", ref optionBezelSlope);
                getOption.AddOptionToggle("Flip", ref optionFlip);
                getOption.AddOptionToggle("SetProng", ref optionSetProng);
                // Lets Enter return GetResult.Nothing, which ends the loop.
                getOption.AcceptNothing(true);

                List<Brep> breps = new List<Brep>();

                // Working copies, so transforms never touch crv, which later passes reuse.
                Curve topCrv = crv.DuplicateCurve();
                Curve bottomCrv = crv.DuplicateCurve();

                if (typeIndex == 0)
                {
                    // Round type with the defaults: the upper outline is scaled by 0.9 and lowered
                    // 2, and the lower one is scaled by 0.9 × 0.7 = 0.63 and lowered 5.
                    Transform topTranny = Transform.Translation(mainPlane.ZAxis * -coneDepthVal * midHeigthVal);
                    Transform scalerTop = Transform.Scale(bbCenter, coneVal * 0.9);

                    Transform bottomTranny = Transform.Translation(mainPlane.ZAxis * -coneDepthVal);
                    Transform scalerBottom = Transform.Scale(bbCenter, coneVal * 0.9 * coneSlopeVal);

                    topCrv.Transform(scalerTop);
                    topCrv.Transform(topTranny);

                    bottomCrv.Transform(scalerBottom);
                    bottomCrv.Transform(bottomTranny);

                    // Each rail is an uncapped pipe around its closed outline, and only the first
                    // brep returned is kept.
                    Brep[] railBrep = Brep.CreatePipe(topCrv, midDiamVal / 2, true, PipeCapMode.None, true, doc.ModelAbsoluteTolerance, doc.ModelAngleToleranceRadians);
                    if (railBrep.Length > 0) breps.Add(railBrep[0]);
                    railBrep = Brep.CreatePipe(bottomCrv, bottomDiamVal / 2, true, PipeCapMode.None, true, doc.ModelAbsoluteTolerance, doc.ModelAngleToleranceRadians);
                    if (railBrep.Length > 0) breps.Add(railBrep[0]);
                }

                if (typeIndex > 0)
                {
                    // Band types with the defaults: the top outline drops 5 × 0.4 − 0.75 = 1.25 at
                    // full scale, and the bottom one drops 5 + 0.6 = 5.6 at scale 0.7.
                    Transform topTranny = Transform.Translation(mainPlane.ZAxis * (-coneDepthVal * midHeigthVal + midDiamVal / 2));
                    Transform scalerTop = Transform.Scale(bbCenter, coneVal);

                    Transform bottomTranny = Transform.Translation(mainPlane.ZAxis * -(coneDepthVal + bottomDiamVal / 2));
                    Transform scalerBottom = Transform.Scale(bbCenter, coneVal * coneSlopeVal);

                    // A copy of the top outline lowered by the middle diameter (1.5 by default, so
                    // 2.75 below the outline) is the base of the splitter.
                    Transform bottomRailTranny = Transform.Translation(mainPlane.ZAxis * -midDiamVal);

                    topCrv.Transform(scalerTop);
                    topCrv.Transform(topTranny);

                    bottomCrv.Transform(scalerBottom);
                    bottomCrv.Transform(bottomTranny);

                    Curve bottomRailCrv = topCrv.DuplicateCurve();
                    bottomRailCrv.Transform(bottomRailTranny);

                    // Capped solid used to cut the band into an upper and a lower part. With the
                    // defaults its height is −(5 − (2 − 0.75 + 1.5 + 0.6)) = −1.65.
                    Extrusion middleSplitter = Extrusion.Create(bottomRailCrv, -(coneDepthVal - (coneDepthVal * midHeigthVal - midDiamVal / 2 + midDiamVal + bottomDiamVal / 2)), true);
                    // Inward offsets by the rail diameters give the inner wall of the band. Only
                    // the first offset curve is used; an outline too small for them ends the command.
                    Curve topOffset = topCrv.Offset(mainPlane, -midDiamVal, doc.ModelAbsoluteTolerance, CurveOffsetCornerStyle.Smooth)?[0];
                    Curve bottomOffset = bottomCrv.Offset(mainPlane, -bottomDiamVal, doc.ModelAbsoluteTolerance, CurveOffsetCornerStyle.Smooth)?[0];
                    if (topOffset == null || bottomOffset == null) return Result.Failure;

                    if (archedVal)
                    {
                        // The profile is a degree-2 curve whose control point lies below the top
                        // point by half of (5 − 2 + 0.6), that is 1.8 with the defaults, so the
                        // wall bows instead of running straight.
                        Point3d topMidPt = Point3d.Add(topCrv.PointAtNormalizedLength(0.5), mainPlane.ZAxis * -(coneDepthVal - coneDepthVal * midHeigthVal + prongSizeTopVal / 2) / 2);
                        Curve topMidCrv = Curve.CreateControlPointCurve(new Point3d[] { topCrv.PointAtNormalizedLength(0.5), topMidPt, bottomCrv.PointAtNormalizedLength(0.5) }, 2);
                        // A two-rail sweep between the outer top and bottom outlines gives the
                        // outer wall; the next sweep does the same for the inner wall.
                        Brep[] topSweep = Brep.CreateFromSweep(topCrv, bottomCrv, topMidCrv, true, doc.ModelAbsoluteTolerance);

                        topMidPt = Point3d.Add(topOffset.PointAtNormalizedLength(0.5), mainPlane.ZAxis * -(coneDepthVal - coneDepthVal * midHeigthVal + prongSizeTopVal / 2) / 2);
                        topMidCrv = Curve.CreateControlPointCurve(new Point3d[] { topOffset.PointAtNormalizedLength(0.5), topMidPt, bottomOffset.PointAtNormalizedLength(0.5) }, 2);
                        Brep[] offsetSweep = Brep.CreateFromSweep(topOffset, bottomOffset, topMidCrv, true, doc.ModelAbsoluteTolerance);

                        // Straight lofts close the ring between outer and inner curves at the top
                        // and at the bottom.
                        Brep[] tLoft = Brep.CreateFromLoft(new Curve[] { topCrv, topOffset }, Point3d.Unset, Point3d.Unset, LoftType.Straight, false);
                        Brep[] eLoft = Brep.CreateFromLoft(new Curve[] { bottomOffset, bottomCrv }, Point3d.Unset, Point3d.Unset, LoftType.Straight, false);

                        // The four surfaces are joined into one shell, and only the first joined
                        // brep is cut.
                        Brep[] joinedBreps = Brep.JoinBreps(new Brep[] { topSweep[0], offsetSweep[0], tLoft[0], eLoft[0] }, doc.ModelAbsoluteTolerance);

                        // When the difference gives null, the uncut band is kept.
                        Brep[] result = Brep.CreateBooleanDifference(joinedBreps[0], middleSplitter.ToBrep(), doc.ModelAbsoluteTolerance);
                        if (result != null)
                        {
                            foreach (Brep b in result)
                            {
                                breps.Add(b);
                            }
                        }
                        else breps.Add(joinedBreps[0]);
                    }
                    else if (!archedVal)
                    {
                        // A closed straight loft through the four outlines gives the band's
                        // four-sided cross-section in a single brep.
                        Brep[] mainBrep = Brep.CreateFromLoft(new Curve[] { topCrv, topOffset, bottomOffset, bottomCrv }, Point3d.Unset, Point3d.Unset, LoftType.Straight, true);
                        Brep[] result = Brep.CreateBooleanDifference(mainBrep[0], middleSplitter.ToBrep(), doc.ModelAbsoluteTolerance);
                        if (result != null)
                        {
                            foreach (Brep b in result)
                            {
                                breps.Add(b);
                            }
                        }
                        else breps.Add(mainBrep[0]);
                    }
                }

                //Prong
                double prongDist = crv.GetLength() / prongNumVal;
                // Prongs are evenly spaced by length, with the first at half a spacing: a 20 mm
                // outline with 4 prongs puts them at 2.5, 7.5, 12.5 and 17.5.
                double prongPointDist = prongDist / 2;

                // Lower guide for the prong feet: the outline scaled by prongSlopeVal (0.7 by
                // default) and lowered by prongDepthVal (5).
                Curve crvExtra = crv.DuplicateCurve();
                Transform depthTranforms = Transform.Translation(mainPlane.ZAxis * -prongDepthVal);
                Transform slopeTransforms = Transform.Scale(bbCenter, prongSlopeVal);
                crvExtra.Transform(slopeTransforms);
                crvExtra.Transform(depthTranforms);

                // The scaled curve is shorter, so it gets its own spacing, keeping each foot at
                // the same share of length as its top.
                double prongDistExtra = crvExtra.GetLength() / prongNumVal;
                double prongPointDistExtra = prongDistExtra / 2;

                // The share of the length up to the picked point is used as a fraction of both
                // lengths to move the first prong. The toggle is cleared so the pick is asked only
                // once; a cancelled pick leaves the prongs where they were.
                if (setProngVal)
                {
                    GetPoint gpt = new GetPoint();
                    gpt.SetCommandPrompt("Pick point on curve to set prong.");
                    gpt.Constrain(crv, false);
                    if (gpt.Get() == GetResult.Point)
                    {
                        Point3d pt = gpt.Point();
                        Curve swapCrv = crv.DuplicateCurve();
                        // Setting the domain to 0..1 on a copy leaves crv's own parameters
                        // unchanged.
                        swapCrv.Domain = new Interval(0, 1);

                        bool tp = swapCrv.ClosestPoint(pt, out double t);
                        // The parameter is turned into a share of arc length; a pick at 30% of a
                        // 20 mm outline puts the first prong at 6 mm and its foot at 30% of the
                        // lower curve.
                        t = swapCrv.GetLength(new Interval(0, t)) / swapCrv.GetLength();
                        prongPointDist = crv.GetLength() * t;
                        prongPointDistExtra = crvExtra.GetLength() * t;
                        setProngVal = false;
                        optionSetProng.CurrentValue = false;
                        RhinoApp.WriteLine(t.ToString());
                    }
                }

                // Toggle on maps to Round, off to Flat.
                if (!capValue) capMode = PipeCapMode.Flat;
                else capMode = PipeCapMode.Round;

                if (typeIndex == 2)
                {
                    // Offered only for Angular and added after the other options, so it is listed
                    // last.
                    getOption.AddOptionDouble("ProngOffset", ref optionProngOffset);
                    // Only the first offset curve is used as the outer top edge of the cut ring.
                    Curve[] outCrvs = crv.Offset(mainPlane, prongOffsetVal, doc.ModelAbsoluteTolerance, CurveOffsetCornerStyle.Smooth);
                    Curve offsetCrv = outCrvs[0];

                    Curve mainCrv = offsetCrv.DuplicateCurve();
                    // The outer bottom edge is the offset curve scaled by the prong slope and
                    // lowered by prongDepthVal plus half the bottom diameter, 5.4 with the
                    // defaults.
                    Transform depthTrannyExtra = Transform.Translation(mainPlane.ZAxis * -(prongDepthVal + prongSizeBottomVal / 2));
                    Transform slopeTrannyExtra = Transform.Scale(bbCenter, prongSlopeVal);
                    mainCrv.Transform(slopeTrannyExtra);
                    mainCrv.Transform(depthTrannyExtra);
                    // A straight profile between the two start points for the sweep; the arched
                    // branch replaces it.
                    Curve dLine = new Line(offsetCrv.PointAtStart, mainCrv.PointAtStart).ToNurbsCurve();
                    Brep[] dBrep = Brep.CreateFromSweep(offsetCrv, mainCrv, dLine, true, doc.ModelAbsoluteTolerance);

                    if (archedVal)
                    {
                        // The control point sits 5.4 / 2 = 2.7 below the start of the top edge
                        // with the defaults.
                        Point3d midPt = Point3d.Add(offsetCrv.PointAtStart, mainPlane.ZAxis * -(prongDepthVal + prongSizeBottomVal / 2) / 2);
                        dLine = Curve.CreateControlPointCurve(new Point3d[] { offsetCrv.PointAtStart, midPt, mainCrv.PointAtStart }, 2);
                        dBrep = Brep.CreateFromSweep(offsetCrv, mainCrv, dLine, false, doc.ModelAbsoluteTolerance);
                    }

                    // The inner top edge is offset the other way by the top diameter less the
                    // prong offset: 1.2 − 0.8 = 0.4 with the defaults.
                    Curve[] inCrvs = crv.Offset(mainPlane, -(prongSizeTopVal - prongOffsetVal), doc.ModelAbsoluteTolerance, CurveOffsetCornerStyle.Smooth);
                    Curve insideCrv = inCrvs[0];
                    // The inner bottom edge lies one bottom diameter inside the outer bottom edge.
                    Curve[] extraInCrvs = mainCrv.Offset(mainPlane, -prongSizeBottomVal, doc.ModelAbsoluteTolerance, CurveOffsetCornerStyle.Smooth);
                    Curve extraInCrv = extraInCrvs[0];

                    dLine = new Line(insideCrv.PointAtStart, extraInCrv.PointAtStart).ToNurbsCurve();
                    Brep[] dBrepIn = Brep.CreateFromSweep(insideCrv, extraInCrv, dLine, true, doc.ModelAbsoluteTolerance);

                    if (archedVal)
                    {
                        Point3d midPt = Point3d.Add(insideCrv.PointAtStart, mainPlane.ZAxis * -(prongDepthVal + prongSizeBottomVal / 2) / 2);
                        dLine = Curve.CreateControlPointCurve(new Point3d[] { insideCrv.PointAtStart, midPt, extraInCrv.PointAtStart }, 2);
                        dBrepIn = Brep.CreateFromSweep(insideCrv, extraInCrv, dLine, false, doc.ModelAbsoluteTolerance);
                    }


                    // These lofts close the ring at its top and bottom, so the joined shell can
                    // take part in the intersection below.
                    Brep[] firstLoft = Brep.CreateFromLoft(new Curve[] { offsetCrv, insideCrv }, Point3d.Unset, Point3d.Unset, LoftType.Straight, false);
                    Brep[] secondLoft = Brep.CreateFromLoft(new Curve[] { mainCrv, extraInCrv }, Point3d.Unset, Point3d.Unset, LoftType.Straight, false);
                    // Only the first brep of each step is used.
                    Brep[] joinedGemstone = Brep.JoinBreps(new Brep[] { dBrep[0], firstLoft[0], dBrepIn[0], secondLoft[0] }, doc.ModelAbsoluteTolerance);

                    List<Brep> prongs = new List<Brep>();

                    for (int i = 0; i < prongNumVal; i++)
                    {
                        // Each prong is cut by a block whose outer end is pushed out from the box
                        // centre by three top diameters, 3.6 by default, so the block spans the
                        // whole ring wall.
                        Point3d prongCrvPt = crv.PointAtLength(prongPointDist);
                        Vector3d outwardDir = new Vector3d(prongCrvPt - boundingBox.Center);
                        outwardDir.Unitize();
                        Transform outwardShift = Transform.Translation(outwardDir * prongSizeTopVal * 3);
                        prongCrvPt.Transform(outwardShift);

                        // The block's axis runs from that point to the centre of the outline.
                        NurbsCurve prongsTopLine = new Line(prongCrvPt, bbCenter).ToNurbsCurve();

                        // Offsetting the axis by half the top diameter on each side gives two
                        // parallel edges, joined into a closed rectangle as wide as the prong top.
                        Curve[] topLine1 = prongsTopLine.Offset(mainPlane, prongSizeTopVal / 2, doc.ModelAbsoluteTolerance, CurveOffsetCornerStyle.None);
                        Curve[] topLine2 = prongsTopLine.Offset(mainPlane, -prongSizeTopVal / 2, doc.ModelAbsoluteTolerance, CurveOffsetCornerStyle.None);

                        NurbsCurve topsurfaceCrv = new Polyline(new List<Point3d>()
                        {
                            topLine1[0].PointAtStart,
                            topLine1[0].PointAtEnd,
                            topLine2[0].PointAtEnd,
                            topLine2[0].PointAtStart,
                            topLine1[0].PointAtStart
                        }).ToNurbsCurve();

                        // The axis itself is moved down by the same depth as the ring's bottom
                        // edges, but not scaled, and the rectangle there is as wide as the prong
                        // bottom.
                        prongsTopLine.Transform(depthTrannyExtra);
                        Curve[] bottomLine1 = prongsTopLine.Offset(mainPlane, prongSizeBottomVal / 2, doc.ModelAbsoluteTolerance, CurveOffsetCornerStyle.None);
                        Curve[] bottomLine2 = prongsTopLine.Offset(mainPlane, -prongSizeBottomVal / 2, doc.ModelAbsoluteTolerance, CurveOffsetCornerStyle.None);

                        NurbsCurve bottomsurfaceCrv = new Polyline(new List<Point3d>()
                        {
                            bottomLine1[0].PointAtStart,
                            bottomLine1[0].PointAtEnd,
                            bottomLine2[0].PointAtEnd,
                            bottomLine2[0].PointAtStart,
                            bottomLine1[0].PointAtStart
                        }).ToNurbsCurve();

                        // Lofting the two rectangles and capping the planar ends gives a closed
                        // block for each prong.
                        Brep[] lofted = Brep.CreateFromLoft(new NurbsCurve[] { topsurfaceCrv, bottomsurfaceCrv }, Point3d.Unset, Point3d.Unset, LoftType.Straight, false);
                        Brep lofted2prong = lofted[0].CapPlanarHoles(doc.ModelAbsoluteTolerance);
                        prongs.Add(lofted2prong);

                        // Positions wrap past the end: from a first prong at 18 on a 20 mm curve,
                        // the next lands at 23 − 20 = 3.
                        prongPointDist += prongDist;

                        if (prongPointDist > crv.GetLength())
                        {
                            prongPointDist -= crv.GetLength();
                        }
                    }
                    // Intersecting the ring with the blocks keeps only the parts of the ring
                    // inside each block, which become the angular prongs.
                    Brep[] prongsIntersectedWGem = Brep.CreateBooleanIntersection(joinedGemstone, prongs, doc.ModelAbsoluteTolerance);

                    // If the intersection returns null, the uncut prongs are kept, as the band above.
                    if (prongsIntersectedWGem != null)
                    {
                        foreach (Brep brp in prongsIntersectedWGem)
                        {
                            breps.Add(brp);
                        }
                    }
                    else breps.AddRange(prongs);

                }
                else
                {
                    for (int i = 0; i < prongNumVal; i++)
                    {
                        // Round prongs start a third of the top diameter outside the outline, 0.4
                        // by default.
                        Point3d prongCrvPt = crv.PointAtLength(prongPointDist);
                        Vector3d outwardDir = new Vector3d(prongCrvPt - boundingBox.Center);
                        outwardDir.Unitize();
                        Transform outwardShift = Transform.Translation(outwardDir * prongSizeTopVal / 3);
                        prongCrvPt.Transform(outwardShift);

                        Point3d lowerProngCrvPt = crvExtra.PointAtLength(prongPointDistExtra);
                        // Pipe radii at normalised curve positions: half the top diameter at the
                        // start tapering to half the bottom diameter at the end.
                        double[] t = new double[] { 0, 1 };
                        double[] diams = new double[] { prongSizeTopVal / 2, prongSizeBottomVal / 2 };

                        if (!archedVal)
                        {
                            Curve connect = new Line(prongCrvPt, lowerProngCrvPt).ToNurbsCurve();
                            // A positive height adds a straight piece above the outline point. The
                            // radius then stays at the top value over that piece and tapers only
                            // below the outline.
                            if (prongHigthVal > 0)
                            {
                                Point3d topPoint = Point3d.Add(mainPlane.Normal * prongHigthVal, prongCrvPt);
                                NurbsCurve topConnect = new Line(topPoint, prongCrvPt).ToNurbsCurve();

                                Curve[] joined = Curve.JoinCurves(new Curve[] { connect, topConnect }, doc.ModelAbsoluteTolerance);
                                if (joined != null) connect = joined[0];
                                // Finds where the outline point lies on the joined curve, so the
                                // radius change happens there.
                                connect.ClosestPoint(prongCrvPt, out double t1);
                                // The parameter normalised over the domain is the 0..1 fraction the
                                // radius list expects.
                                double tt = connect.Domain.NormalizedParameterAt(t1);
                                t = new double[] { 0, tt, 1 };
                                diams = new double[] { prongSizeTopVal / 2, prongSizeTopVal / 2, prongSizeBottomVal / 2 };
                            }
                            // Only the first pipe brep is kept; an empty result adds no prong.
                            Brep[] prongBrep = Brep.CreatePipe(connect, t, diams, true, capMode, true, doc.ModelAbsoluteTolerance, doc.ModelAngleToleranceRadians);
                            if (prongBrep.Length > 0) breps.Add(prongBrep[0]);
                        }
                        else if (archedVal)
                        {
                            // The arc's control point sits half the cone depth below the prong
                            // top, 2.5 by default, so the bend follows coneDepthVal rather than
                            // prongDepthVal.
                            Point3d midPt = Point3d.Add(prongCrvPt, mainPlane.ZAxis * (-coneDepthVal / 2));
                            Curve connect = Curve.CreateControlPointCurve(new Point3d[] { prongCrvPt, midPt, lowerProngCrvPt }, 2);

                            if (prongHigthVal > 0)
                            {
                                Point3d topPoint = Point3d.Add(mainPlane.Normal * prongHigthVal, prongCrvPt);
                                NurbsCurve topConnect = new Line(topPoint, prongCrvPt).ToNurbsCurve();

                                Curve[] joined = Curve.JoinCurves(new Curve[] { topConnect, connect}, doc.ModelAbsoluteTolerance);
                                if (joined.Length != 0) connect = joined[0];
                                connect.ClosestPoint(prongCrvPt, out double t1);
                                double tt = connect.Domain.NormalizedParameterAt(t1);
                                t = new double[] { 0, tt, 1 };
                                diams = new double[] { prongSizeTopVal / 2, prongSizeTopVal / 2, prongSizeBottomVal / 2 };
                            }
                            
                            Brep[] prongBrep = Brep.CreatePipe(connect, t, diams, true, capMode, true, doc.ModelAbsoluteTolerance, doc.ModelAngleToleranceRadians);
                            if (prongBrep.Length > 0) breps.Add(prongBrep[0]);
                        }
                        // Top and foot positions advance by their own spacings and wrap together,
                        // keeping each foot paired with its top.
                        prongPointDist += prongDist;
                        prongPointDistExtra += prongDistExtra;

                        if (prongPointDist > crv.GetLength())
                        {
                            prongPointDist -= crv.GetLength();
                            prongPointDistExtra -= crvExtra.GetLength();
                        }
                    }
                }
                foreach (Brep brep in breps)
                {
                    // Every brep is added as a real object, and its id is recorded so the next
                    // pass can remove it.
                    var id = doc.Objects.AddBrep(brep);
                    tempGuds.Add(id);
                }
                doc.Views.Redraw();


                // Enter ends the loop before the delete below, so the current preview stays in
                // the document.
                GetResult res = getOption.Get();
                if (res == GetResult.Nothing)
                {
                    break;
                }
                // Only a pick of the Type list changes the type; a pick of another option leaves
                // it as is.
                if (getOption.OptionIndex() == typeOption) typeIndex = getOption.Option().CurrentListOptionIndex;

                // Values are copied back before the preview is rebuilt, so the next pass and the
                // next run both use them.
                prongNumVal = optionProngsNum.CurrentValue;
                prongSizeTopVal = optionProngsSizeTop.CurrentValue;
                prongSizeBottomVal = optionProngsSizeBottom.CurrentValue;
                prongSlopeVal = optionProngsSlope.CurrentValue;
                coneSlopeVal = optionConeSlope.CurrentValue;
                prongDepthVal = optionProngsDepth.CurrentValue;
                coneDepthVal = optionConeDepth.CurrentValue;
                coneVal = optionConeSize.CurrentValue;
                capValue = optionProngCap.CurrentValue;
                prongHigthVal = optionProngHigth.CurrentValue;
                midDiamVal = optionMidDiam.CurrentValue;
                midHeigthVal = optionMidHeigth.CurrentValue;
                bottomDiamVal = optionBottomDiam.CurrentValue;
                archedVal = optionBezelSlope.CurrentValue;
                flipCurveValue = optionFlip.CurrentValue;
                setProngVal = optionSetProng.CurrentValue;
                prongOffsetVal = optionProngOffset.CurrentValue;

                // Preview objects are deleted quietly before the next pass rebuilds them.
                foreach (var i in tempGuds)
                {
                    doc.Objects.Delete(i, true);
                }

                // Esc ends the command with Cancel only after the preview objects have been deleted
                // above.
                if (res == GetResult.Cancel)
                {
                    return Result.Cancel;
                }

                // Flipping the plane reverses its Z axis, so every depth is measured on the other
                // side. Reversing the curve changes the direction in which prongs are spaced.
                if (flipCurveValue)
                {
                    mainPlane.Flip();
                    crv.Reverse();
                }
            }
            // The objects from the final pass stay in the document as the command's result.
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
