using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.PlugIns;

using System.Drawing;

using PJ_Settings;


using System.Runtime.InteropServices;
using Rhino.Display;


using System.Runtime.CompilerServices;

namespace PJ_VoronoiTest
    {
        /// <summary>
        /// Command named PJ_AJour. It builds cutter breps between selected circles on a surface,
        /// places them on the "AJour Cutters" layer and groups them.
        /// </summary>
        public class PJ_VoronoiTest : Command
        {
            public PJ_VoronoiTest()
            {
                Instance = this;
            }
            public static PJ_VoronoiTest Instance { get; private set; }

            public override string EnglishName => "PJ_AJour";

            protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
            {

            if (Check.Run() == false)
                return Rhino.Commands.Result.Cancel;

            List<Circle> cirList = new List<Circle>();
            double sumPipD = 0;

            GetObject getPave = new GetObject();
            getPave.SetCommandPrompt("Select pave circles");
            getPave.GeometryFilter = ObjectType.Curve;
            getPave.GroupSelect = true;

            // At least two curves are required, with no upper limit, so the average below never
            // divides by zero.
            GetResult getResult = getPave.GetMultiple(2, 0);
            if (getResult == GetResult.Cancel)
                return Rhino.Commands.Result.Failure;
 

            for (int i = 0; i < getPave.ObjectCount; i++)
            {
                Curve curve = getPave.Object(i).Curve();
                // Any picked curve that is not a circle aborts the whole command.
                bool isCir = curve.TryGetCircle(out Circle circle);

                if (!isCir)
                {
                    Dialogs.ShowMessage("Only select circles!", "Warning!");
                    return Rhino.Commands.Result.Failure;
                }

                double cD = circle.Diameter;
                sumPipD += cD;
                cirList.Add(circle);
            }

            double avPipD = sumPipD / getPave.ObjectCount;

            Result gS = RhinoGet.GetOneObject("Select Surface", false, ObjectType.Surface, out ObjRef objref);
            if (gS != Rhino.Commands.Result.Success)
                return gS;
            Surface surf = objref.Surface();
            Brep surfToBrep = surf.ToBrep();
            BrepFace brepFcSurf = objref.Face();

            NurbsCurve outline = null;

            GetObject getOutline = new GetObject();
            getOutline.SetCommandPrompt("Select outline or press ENTER to skip");
            getOutline.GeometryFilter = ObjectType.Curve;
            getOutline.AcceptNothing(true);
            GetResult getOulineResult = getOutline.Get();
            if (getOulineResult == GetResult.Object)
            {
                outline = getOutline.Object(0).Curve().ToNurbsCurve();
            }
            else if (getOulineResult == GetResult.Cancel)
                return Rhino.Commands.Result.Failure;

            

            double height = 1;
            OptionDouble optH = new OptionDouble(height);
            double brBorder = 1.5;
            OptionDouble optBrBorder = new OptionDouble(brBorder);
            double offset = 0.1;
            OptionDouble optOffset = new OptionDouble(offset);

            List<Guid> idGuids;

            // Each pass builds and adds the cutters, then asks for options. An option change
            // deletes them and rebuilds, Enter keeps them, and Cancel deletes them and fails.
            while (true)
            {
                // Reset on each pass, so only the final pass's objects get grouped.
                idGuids = new List<Guid>();

                List<Brep> cutBreps = new List<Brep> { };
                foreach (Circle act in cirList)
                {
                    Point3d onPoint = surfToBrep.ClosestPoint(act.Center);
                    double dist = onPoint.DistanceTo(act.Center);

                    // A circle lying on the surface would give a cone of zero height, so 1 is used
                    // instead.
                    if (dist <= 0)
                    dist = 1;

                    Plane plane = act.Plane;
                    Vector3d normal = plane.Normal;
                    normal.Unitize();
                    plane.Translate(normal * dist);


                    // The act.Diameter terms cancel, so every cone gets the radius avPipD / 1.2 ·
                    // brBorder. For example, an average of 1.2 with a border of 1.5 gives a radius
                    // of 1.5.
                    Cone cylinder = new Cone(plane, -dist * 3,  act.Diameter * (avPipD /( 1.2 * act.Diameter) ) * brBorder);
                    Brep cylBrep = cylinder.ToBrep(false);
                    Brep cylBrep2 = cylBrep.CapPlanarHoles(doc.ModelAbsoluteTolerance);
                    cutBreps.Add(cylBrep2);
                }
                // CreateBooleanUnion returns null when the union fails.
                Brep[] union = Brep.CreateBooleanUnion(cutBreps, doc.ModelAbsoluteTolerance);
                if (union == null)
                    return Rhino.Commands.Result.Failure;

                // cutter[0] and cutter[1] are taken as the two sides of the union split by the
                // surface.
                Brep[] cutter = union[0].Split(surfToBrep, doc.ModelAbsoluteTolerance);


                // outide tol
                Curve[] outCur1 = cutter[0].DuplicateEdgeCurves(); 
                List<Curve> outBroder1 = new List<Curve>(outCur1);
                for (int i = 0; i < outBroder1.Count; i++)
                {
                    // Only curved edges are kept. i-- rechecks the item that slides into the
                    // removed slot.
                    if (outBroder1[i].Degree == 1)
                    {
                        outBroder1.RemoveAt(i);
                        i--;
                    }
                }

                Curve[] outCur2 = cutter[1].DuplicateEdgeCurves();
                List<Curve> outBroder2 = new List<Curve>(outCur2);
                for (int i = 0; i < outBroder2.Count; i++)
                {
                    if (outBroder2[i].Degree == 1)
                    {
                        outBroder2.RemoveAt(i);
                        i--;
                    }
                }
                List<Curve> innerBrd = new List<Curve>();
                // The side with fewer curved edges is pulled onto the face. Equal counts leave
                // innerBrd empty.
                if (outBroder1.Count < outBroder2.Count)
                {
                    foreach (Curve crv in outBroder1)
                    {
                        Curve[] outBrCurve = Curve.PullToBrepFace(crv, brepFcSurf, doc.ModelAbsoluteTolerance);
                        innerBrd.Add(outBrCurve[0]);
                    }

                }
                else if (outBroder1.Count > outBroder2.Count)
                {
                    foreach (Curve crv in outBroder2)
                    {
                        Curve[] outBrCurve = Curve.PullToBrepFace(crv, brepFcSurf, doc.ModelAbsoluteTolerance);
                        innerBrd.Add(outBrCurve[0]);
                    }
                }

                Brep TrimmingBrep = null;
                if (outline != null)
                {
                    Curve[] curvesOnSurfCrvs = Curve.PullToBrepFace(outline, brepFcSurf, doc.ModelAbsoluteTolerance);
                    Brep[] splitUC = surfToBrep.Split(curvesOnSurfCrvs, doc.ModelAbsoluteTolerance);
                    // The second piece of the outline split is taken as the area to trim.
                    TrimmingBrep = splitUC[1];
                }
                else if (outline == null)
                    TrimmingBrep = surfToBrep;

                //inside tol
                bool builtFail = false;
                Brep[] sub = TrimmingBrep.Split(innerBrd, doc.ModelAbsoluteTolerance);
                List<Curve> outerBrd = new List<Curve>();
                // sub[0] is skipped; only the later pieces get border curves.
                for (int k = 1; k < sub.Length; k++)
                {
                    List<Curve> pulledCrvs = new List<Curve>();
                    List<Curve> edgeCrvs = new List<Curve>();
                    Curve[] boderCurves = sub[k].DuplicateEdgeCurves();

                    foreach (Curve c in boderCurves)
                    {
                        edgeCrvs.Add(c);
                    }

                    // Joins an edge whose end meets another's start with a matching tangent. It
                    // restarts after each join because the list changed, and it ends when a full
                    // scan joins nothing. End points must be exactly equal, not within tolerance.
                    bool joined = true;
                    while (joined)
                    {
                        joined = false;
                        for (int i = 0; i < edgeCrvs.Count && !joined; i++)
                        {
                            Vector3d vEnd = edgeCrvs[i].TangentAtEnd;
                            foreach (Curve cur in edgeCrvs)
                            {
                                Vector3d vStart = cur.TangentAtStart;
                                if (cur != edgeCrvs[i] && vEnd.EpsilonEquals(vStart, doc.ModelAbsoluteTolerance) && edgeCrvs[i].PointAtEnd == cur.PointAtStart)
                                {
                                    List<Curve> joinCurves = new List<Curve>() { edgeCrvs[i], cur };
                                    Curve[] join = Curve.JoinCurves(joinCurves, doc.ModelAbsoluteTolerance);
                                    edgeCrvs.RemoveAt(i);
                                    edgeCrvs.Remove(cur);
                                    edgeCrvs.Add(join[0]);
                                    joined = true;
                                    break;
                                }
                            }
                        }
                    }

                    foreach (Curve crv in edgeCrvs)
                    {
                        // Two points at degree 1 turn each edge into a straight segment between
                        // its ends. With an outline, the edge's own shape is kept instead.
                        NurbsCurve lastCrv = crv.Rebuild(2, 1, false);
                        if (outline != null)
                            lastCrv = crv.ToNurbsCurve();
                        Curve[] outerBoderCurves = Curve.PullToBrepFace(lastCrv, brepFcSurf, doc.ModelAbsoluteTolerance);
                        pulledCrvs.Add(outerBoderCurves[0]);

                    }


                    Curve[] borderCrvs = Curve.JoinCurves(pulledCrvs, doc.ModelAbsoluteTolerance);
                    // Offset by half the Offset option, e.g. 0.1 gives 0.05. A failed offset drops
                    // that cutter and triggers the warning below.
                    Curve[] inOffset = borderCrvs[0].OffsetOnSurface(surf, offset / 2, doc.ModelAbsoluteTolerance);
                    if (inOffset != null)
                        outerBrd.Add(inOffset[0]);
                    else
                        builtFail = true;
                    

                }

                if (builtFail)
                    Dialogs.ShowMessage("One or more cutters failed to build. Try increasing the boarder cutter size value", "Warning!");


                Brep[] cutBreps2 = TrimmingBrep.Split(outerBrd, doc.ModelAbsoluteTolerance);

                List<Brep> cutPieces = new List<Brep>();
                List<double> areaList = new List<double>();

                foreach (Brep srf in cutBreps2)
                {
                    cutPieces.Add(srf);
                    double area = srf.GetBoundingBox(false).Area;
                    areaList.Add(area);
                }
                // Size is measured by bounding-box area. The largest piece is removed and the rest
                // become cutters.
                var indexMax = areaList.IndexOf(areaList.Max());
                cutPieces.RemoveAt(indexMax);

                

                int layAdd = 0;
                // The layer is reused by name, or created the first time.
                Layer preCutLayer = doc.Layers.FindName("AJour Cutters");
                if (preCutLayer != null)
                    layAdd = preCutLayer.Index;
                if (preCutLayer == null)
                    layAdd = doc.Layers.Add("AJour Cutters", Color.DarkSlateBlue);

                ObjectAttributes preCutter = new ObjectAttributes();
                preCutter.LayerIndex = layAdd;


                for (int i = 0; i < cutPieces.Count; i++)
                {
                    List<Brep> toJoinS=new List<Brep> { };
                    Point3d topPt = new Point3d();


                    Curve[] edge = cutPieces[i].DuplicateNakedEdgeCurves(true, false);

                    // A piece farther than 1000 from every circle center keeps topPt at the
                    // origin.
                    double minDist= 1000;
                    foreach (Circle cir in cirList)
                    {
                        double dist = cir.Center.DistanceTo(cutPieces[i].GetBoundingBox(false).Center);
                        if (dist < minDist)
                        {
                            minDist = dist;
                            // The apex rises Height along the nearest circle's normal.
                            topPt = Point3d.Add(cir.Center, cir.Normal * height);
                        }
                    }

                    foreach (Curve crv in edge)
                    {

                        // Each naked edge is extruded to the apex, and the piece is joined with
                        // these sides into one closed cutter.
                        Surface extSurf = Surface.CreateExtrusionToPoint(crv, topPt);
                        Brep extBrep = extSurf.ToBrep();
                        toJoinS.Add(extBrep);
                    }
                    toJoinS.Add(cutPieces[i]);
                    Brep[] joinedBreps = Brep.JoinBreps(toJoinS, doc.ModelAbsoluteTolerance);

                    Guid id=doc.Objects.AddBrep(joinedBreps[0], preCutter);
                    idGuids.Add(id);
                }
                
                GetOption gOption = new GetOption();
                gOption.SetCommandPrompt("Set parameters. Press ENTER when done");
                gOption.AcceptNothing(true);

                gOption.AddOptionDouble("Height", ref optH);
                gOption.AddOptionDouble("BorderCuttersSize", ref optBrBorder);
                gOption.AddOptionDouble("Offset", ref optOffset);

                GetResult optRes = gOption.Get();
                if (optRes == GetResult.Option)
                {
                    height = optH.CurrentValue; 
                    brBorder = optBrBorder.CurrentValue;
                    offset = optOffset.CurrentValue;
                }
                else if (optRes == GetResult.Nothing)
                {
                    break;
                }

                foreach (Guid id in idGuids)
                {
                    doc.Objects.Delete(id, true);
                }
                if (optRes == GetResult.Cancel)
                    return Rhino.Commands.Result.Failure;

            }
            // Only the objects from the final pass are grouped.
            doc.Groups.Add(idGuids);
            doc.Views.Redraw();
            return Rhino.Commands.Result.Success;
        }          
    }
}
