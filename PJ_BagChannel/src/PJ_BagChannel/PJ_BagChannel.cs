/*
 * Cuts a stepped channel into a picked surface face between two rails and fills it with a row of
 * baguette solids, then lets the user adjust options against a live preview. RunCommand first
 * passes the license check, collects one face and two curves, pulls the curves onto the face and
 * adds two straight gap curves across their ends so the face can be split into pieces. The picked
 * object is replaced in the document by the first split piece, plus any other faces of its
 * polysurface. A loop then builds the channel and the stones from the current values, shows an
 * option prompt and deletes what it added. It stops on Enter, restores the surface on Cancel, and
 * otherwise rebuilds with the new values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.UI;
using Rhino.FileIO;
using PJ_Settings;
using Rhino.Runtime;

namespace PJ_BagChannel
{
    ///<summary>
    /// <para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
    /// class. DO NOT create instances of this class yourself. It is the
    /// responsibility of Rhino to create an instance of this class.</para>
    /// <para>To complete plug-in information, please also see all PlugInDescription
    /// attributes in AssemblyInfo.cs (you might need to click "Project" ->
    /// "Show All Files" to see it in the "Solution Explorer" window).</para>
    ///</summary>
    public class PJ_BagChannelPlugin : Rhino.PlugIns.PlugIn
    {
        public PJ_BagChannelPlugin()
        {
            Instance = this;
        }

        ///<summary>Gets the only instance of the PJ_BagChannelPlugin plug-in.</summary>
        public static PJ_BagChannelPlugin Instance { get; private set; }
    }

    /// <summary>
    /// Registered under the name in EnglishName; Rhino constructs it and the constructor stores
    /// that object in Instance.
    /// </summary>
    public class PJ_BagChannel : Rhino.Commands.Command
    {
        public PJ_BagChannel()
        {
            Instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static PJ_BagChannel Instance { get; private set; }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName => "PJ_BagChannel";

        /// <summary>
        /// Returns Cancel when the license check fails or the user cancels, the GetOneObject result
        /// when picking fails, Failure when the pick yields no surface, and Success once Enter
        /// accepts the preview.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // licensing
            if (!Check.Run())
                return Result.Cancel;
            //get surface
            ObjRef objRefSrf;
            var resG = RhinoGet.GetOneObject("Select surface for baguette channel", false, ObjectType.Surface, out objRefSrf);
            if (resG != Result.Success || (objRefSrf == null))
                return resG;
            // The surface is used later for normal offsets of the rails and is added back on
            // Cancel; the face is what the rails and gap lines are pulled onto.
            var surface = objRefSrf.Surface();
            var bFace = objRefSrf.Face();
            if (surface == null)
                return Result.Failure;

            //get two curves on surface
            var curves = new List<Curve>();
            GetObject go = new GetObject();
            go.SetCommandPrompt("Select two rails on the surface");
            go.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
            go.DeselectAllBeforePostSelect = true;
            go.OneByOnePostSelect = true;
            // Exactly two curves are required; any other outcome ends the command with the
            // getter's own result.
            if (go.GetMultiple(2, 2) != GetResult.Object)
                return go.CommandResult();
            for (var n = 0; n < go.ObjectCount; n++)
            {
                var objRef = go.Object(n);
                var curve = objRef.Curve();
                // Pulling can yield several pieces. The first is kept unless there is more than
                // one, in which case the first curve from joining them replaces it.
                var cSrf = curve.PullToBrepFace(bFace, doc.ModelAbsoluteTolerance);
                var c = cSrf[0];
                if (cSrf.Length > 1)
                {
                    var c2 = Curve.JoinCurves(cSrf, doc.ModelAbsoluteTolerance);
                    if (c2.Length != 0) c = c2[0];
                }
                curves.Add(c);
            }
            // add baguette layer
            int baguetteLayerIndex;
            // An existing layer named Baguette is reused; otherwise a white one is created. Its
            // index is where the stones are placed.
            if (doc.Layers.FindName("Baguette") == null)
            {
                var layer = new Layer();
                layer.Name = "Baguette";
                layer.Color = System.Drawing.Color.White;
                baguetteLayerIndex = doc.Layers.Add(layer);
            }
            else baguetteLayerIndex = doc.Layers.FindName("Baguette").Index;
            // get edit values
            var baguetteNumber = 4;
            var baguetteChannelDepth = 0.3;
            var baguetteChannelSlopeDepth = 0.5;
            var baguetteTableHeight = 0.5;
            var baguetteDynamic = false;
            var gemFlip = false;

            // Each option has a lower limit: 1 stone, and 0.1 for each distance.
            var OptionBaguetteNumber = new OptionInteger(baguetteNumber, true, 1);
            var OptionBaguetteChannelDepth = new OptionDouble(baguetteChannelDepth, true, 0.1);
            var OptionBaguetteChannelSlopeDepth = new OptionDouble(baguetteChannelSlopeDepth, true, 0.1);
            var OptionbaguetteTableHeight = new OptionDouble(baguetteTableHeight, true, 0.1);
            var OptionBaguetteDynamic = new OptionToggle(baguetteDynamic, "Off", "On");
            var OptionGemFlip = new OptionToggle(gemFlip, "Off", "On");

            // Makes both rails run the same way. If rail 0's start is farther from rail 1's start
            // than from its end, rail 1 is reversed. For example, starts 5 apart and start-to-end
            // 1 apart means a reversal, so the starts pair up.
            if (curves[0].PointAtStart.DistanceTo(curves[1].PointAtStart) >
                curves[0].PointAtStart.DistanceTo(curves[1].PointAtEnd))
            {
                curves[1].Reverse();
            }

            //create 2 gap curves
            var gapLine = new Line(curves[0].PointAtStart, curves[1].PointAtStart);
            // The gap lines join start to start and end to end, closing the region between the
            // rails so the split can cut it out.
            var gapCrv = gapLine.ToNurbsCurve();
            var cSrf2 = gapCrv.PullToBrepFace(bFace, doc.ModelAbsoluteTolerance);
            curves.Add(cSrf2[0]);
            gapLine = new Line(curves[0].PointAtEnd, curves[1].PointAtEnd);
            gapCrv = gapLine.ToNurbsCurve();
            var cSrf3 = gapCrv.PullToBrepFace(bFace, doc.ModelAbsoluteTolerance);
            curves.Add(cSrf3[0]);

            //create transition planes
            var splits = surface.ToBrep().Split(curves, doc.ModelAbsoluteTolerance);
            // Each piece is ranked by the area of its bounding box, not by its true surface area.
            var areaList = new List<double>();
            foreach (var piece in splits)
            {
                var area = piece.GetBoundingBox(false).Area;
                areaList.Add(area);
            }
            // Sorts the areas descending, skips the largest and keeps the indices of the next two.
            // Only the first of these, the second-largest, is used below as the channel region.
            var areaOrderd = areaList
                .Select((area, index) => new KeyValuePair<int, double>(index, area))
                .OrderByDescending(c => c.Value).Skip(1).Take(2).ToList();
            // -------------- start ------------
            var srfId = doc.Objects.AddBrep(splits[0]);
            // a face picked from a polysurface: the polysurface's other faces stay
            var restBrep = objRefSrf.Brep();
            // The other faces of a picked polysurface are added back as a separate object when any
            // remain, and the original object is deleted.
            restBrep.Faces.RemoveAt(bFace.ComponentIndex().Index);
            if (restBrep.Faces.Count > 0) doc.Objects.AddBrep(restBrep);
            doc.Objects.Delete(objRefSrf, true);
            // Each pass builds a full preview from the current values; the loop ends only through
            // break on Enter or return on Cancel.
            while (true)
            {
                //  edge curve
                var edges = splits[areaOrderd[0].Key].DuplicateEdgeCurves(true);
                // Joined border of the channel region; this becomes the top edge of the channel
                // walls.
                var edgeCrv = Curve.JoinCurves(edges, doc.ModelAbsoluteTolerance);
                // offset to cut away
                var offBrep = Brep.CreateOffsetBrep(splits[areaOrderd[0].Key], -baguetteChannelDepth, false, true, doc.ModelAbsoluteTolerance, out Brep[] topologySrf2, out Brep[] geometrySrf2);
                // Border of the region offset by minus ChannelDepth, which forms the channel floor
                // outline.
                var edges2 = offBrep[0].DuplicateEdgeCurves(true);
                var edgeCrv2 = Curve.JoinCurves(edges2, doc.ModelAbsoluteTolerance);
                // stair step
                var offBrep2 = Brep.CreateOffsetBrep(offBrep[0], -baguetteChannelSlopeDepth, false, true, doc.ModelAbsoluteTolerance, out Brep[] topologySrf3, out Brep[] geometrySrf3);
                // The floor is offset a further minus ChannelSlopeDepth. Its border is then offset
                // along that surface by the same distance to give edgeCrv4.
                var edges3 = offBrep2[0].DuplicateEdgeCurves(true);
                var edgeCrv3 = Curve.JoinCurves(edges3, doc.ModelAbsoluteTolerance);
                // top edge
                var offCrv3 = edgeCrv3[0].OffsetOnSurface(offBrep2[0].Faces[0], baguetteChannelSlopeDepth, doc.ModelAbsoluteTolerance);
                var edgeCrv4 = Curve.JoinCurves(offCrv3, doc.ModelAbsoluteTolerance);

                // If the top border and the floor border start more than twice the channel depth
                // apart (0.6 for depth 0.3), the top border's seam is moved to its point closest
                // to the floor border's start. This lines up the sections of the straight loft.
                if (edgeCrv[0].PointAtStart.DistanceTo(edgeCrv2[0].PointAtStart) > 2 * baguetteChannelDepth)
                {
                    edgeCrv[0].ClosestPoint(edgeCrv2[0].PointAtStart, out var t);
                    edgeCrv[0].ChangeClosedCurveSeam(t);

                }

                // channel surface
                var surfaceADir = Brep.CreateFromLoftRefit(
                    new List<Curve> { edgeCrv[0], edgeCrv2[0], edgeCrv4[0] },
                    Point3d.Unset, Point3d.Unset, LoftType.Straight, false, doc.ModelAbsoluteTolerance);
                //  add pervious surface and remove the stripe part put stair step surface on feace 1 
                var topBrep = offBrep2[0].Split(edgeCrv4, doc.ModelAbsoluteTolerance);
                // The loft through the three borders forms the channel walls. It is joined with
                // piece 1 of the deeper offset surface split along edgeCrv4.
                var channelBrep = Brep.JoinBreps(new[] { surfaceADir[0], topBrep[1] }, doc.ModelAbsoluteTolerance);
                // The id is kept so this preview object can be deleted after the prompt.
                var channelSrf = doc.Objects.AddBrep(channelBrep[0]);
                // bagette curve 1
                var bagCrv1 = curves[0].OffsetNormalToSurface(surface, -baguetteChannelDepth);
                // bagette curve 2
                var bagCrv2 = curves[1].OffsetNormalToSurface(surface, -baguetteChannelDepth);
                // bagette curve 3 to determine u direction
                var bagCrv3 = Curve.CreateTweenCurvesWithSampling(bagCrv1, bagCrv2, 1, 30, doc.ModelAbsoluteTolerance);
                // create points to match u to later keep start positions 
                var midPoints = new List<Point3d>();
                // The tween curve bagCrv3 runs midway between the two offset rails; mid points on
                // it mark where one stone ends and the next begins.
                var p1List = new List<Point3d>();
                var p2List = new List<Point3d>();

                // select the right path and divide it in the right amount of points
                bagCrv3[0].Domain = new Interval(0, 1);
                // In fixed mode the middle curve is rebuilt with degree 1 and baguetteNumber+1
                // control points, giving baguetteNumber straight segments, and each segment's end
                // point is collected. For 4 stones that gives 5 points, 4 segments and 4 end
                // points, and only the first 3 are used below.
                if (!baguetteDynamic)
                {
                    var bRange = bagCrv3[0].Rebuild(baguetteNumber + 1, 1, false).DuplicateSegments();
                    foreach (var mp in bRange)
                    {
                        midPoints.Add(mp.PointAtEnd);
                    }
                }
                else if (baguetteDynamic)
                {
                    // In adaptive mode both rails are cut into baguetteNumber segments. The gap
                    // between matching segment midpoints sets each stone's share of the middle
                    // curve's 0 to 1 domain, so wider stretches get longer stones. For gaps 1, 1
                    // and 2 (sum 4) the parameters are 0.25, 0.5 and 1.0.
                    var rangeB1 = bagCrv1.Rebuild(baguetteNumber + 1, 1, false).DuplicateSegments();
                    foreach (var b in rangeB1) { b.Domain = new Interval(0, 1); }
                    var rangeB2 = bagCrv2.Rebuild(baguetteNumber + 1, 1, false).DuplicateSegments();
                    foreach (var b in rangeB2) { b.Domain = new Interval(0, 1); }
                    var rangeDiffList = new List<double>();
                    var rangeDiffSum = 0.0;
                    // get the distance between the segment midpoints which gets added up
                    for (var rb = 0; rb < rangeB2.Length; rb++)
                    {
                        var md = rangeB1[rb].PointAt(0.5).DistanceTo(rangeB2[rb].PointAt(0.5));
                        rangeDiffList.Add(md);
                        rangeDiffSum += md;
                    }
                    var rSum = 0.0;
                    for (var rc = 0; rc < baguetteNumber; rc++)
                    {
                        var tt = rSum + rangeDiffList[rc] / rangeDiffSum;
                        var midPt = bagCrv3[0].PointAt(tt);
                        midPoints.Add(midPt);
                        rSum = tt;
                    }
                }


                // get 2 curves on the fly for echa mid points
                bagCrv1.Domain = new Interval(0, 1);
                p1List.Add(bagCrv1.PointAtStart);
                bagCrv2.Domain = new Interval(0, 1);
                p2List.Add(bagCrv2.PointAtStart);
                // Each rail gets its start, then the closest rail point to each of the first
                // baguetteNumber-1 mid points, then its end. That makes baguetteNumber+1 points
                // per rail.
                for (var c = 0; c < baguetteNumber - 1; c++)
                {
                    var found = bagCrv1.ClosestPoint(midPoints[c], out var t);
                    var p1 = bagCrv1.PointAt(t);
                    p1List.Add(p1);
                    found = bagCrv2.ClosestPoint(midPoints[c], out t);
                    var p2 = bagCrv2.PointAt(t);
                    p2List.Add(p2);

                }
                p1List.Add(bagCrv1.PointAtEnd);
                p2List.Add(bagCrv2.PointAtEnd);

                // The rails become degree-1 polylines through those points, so each span is
                // straight and lofts into one flat face per stone.
                bagCrv1 = Curve.CreateInterpolatedCurve(p1List, 1);
                bagCrv2 = Curve.CreateInterpolatedCurve(p2List, 1);

                // bands
                var loftCurves = new[] { bagCrv1, bagCrv2 };
                // Flipping only swaps the loft order, which reverses the direction the lofted
                // faces face and therefore the side the offsets below go to.
                if (gemFlip) loftCurves = new[] { bagCrv2, bagCrv1 };

                var loftBreps = Brep.CreateFromLoft(
                        loftCurves,
                        Point3d.Unset, Point3d.Unset, LoftType.Straight, false);

                var baguetteSrf = loftBreps[0];
                // Splitting at kinks separates the straight spans into individual faces, one for
                // each stone.
                baguetteSrf.Faces.SplitKinkyFaces();

                // doc/layer setting
                var currentLayer = doc.Layers.CurrentLayerIndex;
                doc.Layers.SetCurrentLayerIndex(baguetteLayerIndex, true);
                // equally distant object
                var guids = new List<Guid>();
                // For each face, a solid offset of minus TableHeight has its face 1 scaled to 70%
                // about its box centre and its face 0 removed. A second solid offset of
                // 3×TableHeight (1.5 for 0.5) has its face 1 scaled to 10% and its face 0 removed.
                // The two open parts are then joined into one stone.
                foreach (var face in baguetteSrf.Faces)
                {
                    var offBrepA1 = Brep.CreateOffsetBrep(
                        face.ToBrep(), -baguetteTableHeight, true, true, doc.ModelAbsoluteTolerance,
                        out var topologySrfB1, out var geometrySrfB1);
                    var offBrepB1 = offBrepA1[0].Faces;
                    var bbox1 = offBrepB1[1].GetBoundingBox(true);
                    var cp1 = bbox1.Center;
                    var xform1 = Transform.Scale(cp1, 0.7);
                    offBrepA1[0].TransformComponent(new[] { offBrepB1[1].ComponentIndex() }, xform1, doc.ModelAbsoluteTolerance, 0.0, true);
                    offBrepA1[0].Faces.RemoveAt(0);
                    var offBrepA2 = Brep.CreateOffsetBrep(
                        face.ToBrep(), baguetteTableHeight * 3, true, true, doc.ModelAbsoluteTolerance,
                        out var topologySrfB2, out var geometrySrfB2);
                    var offBrepB2 = offBrepA2[0].Faces;
                    var bbox2 = offBrepB2[1].GetBoundingBox(true);
                    var cp2 = bbox2.Center;
                    var xform2 = Transform.Scale(cp2, 0.1);
                    offBrepA2[0].TransformComponent(new[] { offBrepB2[1].ComponentIndex() }, xform2, doc.ModelAbsoluteTolerance, 0.0, true);
                    offBrepA2[0].Faces.RemoveAt(0);
                    var brepList = new[] { offBrepA1[0], offBrepA2[0] };
                    var brep = Brep.JoinBreps(brepList, doc.ModelAbsoluteTolerance);
                    var guid = doc.Objects.AddBrep(brep[0]);
                    guids.Add(guid);
                }
                doc.Layers.SetCurrentLayerIndex(currentLayer, true);

                // ------------------------------------
                doc.Views.Redraw();
                // Enter returns Nothing and keeps the current preview. Every other result falls
                // through, and the preview is deleted and rebuilt.
                var go2 = new GetOption();
                go2.SetCommandPrompt("Set parameters and press ENTER to accept");
                go2.AcceptNothing(true);
                go2.AddOptionInteger("NumberOfBaguettes", ref OptionBaguetteNumber);
                go2.AddOptionDouble("ChannelDepth", ref OptionBaguetteChannelDepth);
                go2.AddOptionDouble("ChannelSlopeDepth", ref OptionBaguetteChannelSlopeDepth);
                go2.AddOptionDouble("BaguetteTableHeight", ref OptionbaguetteTableHeight);
                go2.AddOptionToggle("AdaptiveBaguetteLength", ref OptionBaguetteDynamic);
                go2.AddOptionToggle("FlipBaguettes", ref OptionGemFlip);
                GetResult getResult = go2.Get();
                if (getResult == GetResult.Nothing) break;

                // get edit values
                baguetteNumber = OptionBaguetteNumber.CurrentValue;
                baguetteChannelDepth = OptionBaguetteChannelDepth.CurrentValue;
                baguetteChannelSlopeDepth = OptionBaguetteChannelSlopeDepth.CurrentValue;
                baguetteTableHeight = OptionbaguetteTableHeight.CurrentValue;
                baguetteDynamic = OptionBaguetteDynamic.CurrentValue;
                gemFlip = OptionGemFlip.CurrentValue;

                // delete surfaces
                var removeObj = doc.Objects.Find(channelSrf);
                doc.Objects.Delete(removeObj);
                foreach (var g in guids)
                {
                    removeObj = doc.Objects.Find(g);
                    doc.Objects.Delete(removeObj);
                }
                // On Cancel the split piece added earlier is removed and the untrimmed surface is
                // added back. Faces re-added from a polysurface stay as their own object.
                if (getResult == GetResult.Cancel)
                {
                    doc.Objects.Delete(srfId, true);
                    doc.Objects.AddSurface(surface);
                    return Result.Cancel;
                }
            }
            return Result.Success;
        }
    }
}
