/*
 * Builds simple stones on closed planar curves picked by the user, after the license check in
 * PJ_Settings lets the command go on. For each accepted curve, a circle fitted to eight sampled
 * points supplies the girdle centre and diameter that size the stone. A loop then builds one brep
 * per curve and adds it to the document: the crown is lofted from an offset, raised table curve
 * down to the girdle curve, and the pavilion is extruded to a point below the centre. The loop
 * then shows the percentage prompt. After an option change it deletes those breps and builds them
 * again with the new values. Enter keeps the current stones and Cancel deletes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace PJ_SimpleGem
{
  public class PJ_SimpleGem : Rhino.Commands.Command
  {
    public PJ_SimpleGem()
    {
      Instance = this;
    }
    public static PJ_SimpleGem Instance { get; private set; }
    public override string EnglishName => "PJ_SimpleGem"; // This name is used when guessing or creating scripts.

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
            // When the check returns false, the command ends with Cancel before any curve is asked
            // for.
            if (!PJ_Settings.Check.Run()) return Result.Cancel; // license expired

            // creates a simple gem made of a pavilion (rise profile) and a crown (table diameter)
            // the user should avoid extreme rise/table
            double tolerance = doc.ModelAbsoluteTolerance;
            bool curveNotPlanar = false;
      List<Curve> gemCurves = new List<Curve>();
      List<Point3d> gemGirdles = new List<Point3d>();
      List<double> gemDiams = new List<double>();

      // Pick curves to apply gem
      GetObject go = new GetObject();
      go.SetCommandPrompt("Select closed and planar curve(s) to create stone(s)");
      go.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
      go.GroupSelect = true;
      go.SubObjectSelect = true;
      go.DeselectAllBeforePostSelect = true;
      go.OneByOnePostSelect = false;
      // GetMultiple(1, 0) needs at least one curve and sets no upper limit.
      GetResult gr = go.GetMultiple(1, 0);
      if (gr == Rhino.Input.GetResult.Cancel) return Rhino.Commands.Result.Failure;

      // set and store inputs and curve parameters
      for (int i = 0; i < go.ObjectCount; i++)
      {
        Rhino.DocObjects.ObjRef objref = go.Object(i);
        Rhino.DocObjects.RhinoObject obj = objref.Object();
        if (null == obj) return Rhino.Commands.Result.Failure;
        Curve crv = objref.Curve();
        if (null == crv) return Rhino.Commands.Result.Failure;

        // Open or non-planar curves are deselected and skipped, and the flag raises a single
        // warning after the loop instead of stopping the command.
        if (!crv.IsPlanar() || !crv.IsClosed)
        {
          curveNotPlanar = true;
          obj.Select(false);
          // no return command: just ignore the curves without a break
        }
        else
        {
          // evaluate overall bounding properties
          int pointCnt = 8;
          // The eight parameters sampled here are the only input to the circle fit, and the fitted
          // circle sizes everything else.
          double[] stepPoints = crv.DivideByCount(pointCnt, true);
          Point3d crvPt;
          Point3d[] crvPts = new Point3d[pointCnt];
          for (int j = 0; j < pointCnt; j++)
          {
            crvPt = crv.PointAt(stepPoints[j]);
            crvPts[j] = crvPt;
          }

          Circle girdle;
          // If fitting fails, a radius-5 circle at the world origin is used, so that stone gets
          // diameter 10 and its apex lies under the origin.
          if (!Circle.TryFitCircleToPoints(crvPts, out girdle)) girdle = new Circle(5);
          Point3d girdleCnt = girdle.Center;
          double girdleDiam = girdle.Diameter;

          obj.Select(false);

          // store properties
          gemDiams.Add(girdleDiam);
          gemGirdles.Add(girdleCnt);
          gemCurves.Add(crv);
        }
      }

      if (curveNotPlanar) Rhino.UI.Dialogs.ShowMessage("Some curve(s) excluded because not closed and/or planar.", "Warning!");

      List<Brep> breps = new List<Brep>();
      List<Guid> guids = new List<Guid>();

      // init options: straight pavilion 
      double rndmTable = 53.0;
      // The true/0.01 arguments set a lower limit of 0.01, so these percentages cannot reach zero
      // or go negative.
      OptionDouble o_Table = new OptionDouble(rndmTable, true, 0.01);

      double rndmCrown = 16.0;
      OptionDouble o_CrownHeigth = new OptionDouble(rndmCrown, true, 0.01);

      double rndmPavilion = 43.0;
      OptionDouble o_PavilionDepth = new OptionDouble(rndmPavilion, true, 0.01);

      int rndmPavilionFatness = 40;
      // Fatness is limited to the range 0–100.
      OptionInteger o_pavilion_rim = new OptionInteger(rndmPavilionFatness, 0, 100);

      bool rndmPavilionArched = false;
      OptionToggle o_pavilion_arch = new OptionToggle(rndmPavilionArched, "Off", "On");

      // Each pass rebuilds every stone from the current values, then waits for one prompt result.
      while (true)
      {
        // is stone flipped

        OptionToggle o_flip = new OptionToggle(false, "No", "Yes");
        GetOption go_getGemParam = new GetOption();
        go_getGemParam.SetCommandPrompt("Set values in percentage.");
        go_getGemParam.AcceptNothing(true);
        go_getGemParam.AddOptionDouble("Table", ref o_Table);
        go_getGemParam.AddOptionDouble("CrownHeigth", ref o_CrownHeigth);
        go_getGemParam.AddOptionDouble("PavilionDepth", ref o_PavilionDepth);
        go_getGemParam.AddOptionToggle("ArchedPavilion", ref o_pavilion_arch);
        // PavilionFatness is offered only while the arched pavilion was on at the end of the
        // previous pass.
        if (rndmPavilionArched)
          go_getGemParam.AddOptionInteger("PavilionFatness", ref o_pavilion_rim);
        // The returned option index is kept so a click on FlipStones can be told apart from the
        // other options.
        int optionFlip = go_getGemParam.AddOptionToggle("FlipStones", ref o_flip);

        // generate and bake gems in order
        for (int i = 0; i < gemCurves.Count; i++)
        {
          // When no plane is found within 0.1, a plane through three points evaluated on the curve
          // is used instead.
          bool planarCurve = gemCurves[i].TryGetPlane(out Plane crvPlane, 0.1);
          if (!planarCurve)
          {
            // Fit a plane to 3 points along the curve: start, one third and two thirds
            double crvLength = gemCurves[i].GetLength();
            Point3d point0 = gemCurves[i].PointAtStart;
            Point3d point1 = gemCurves[i].PointAt(crvLength / 3.0);
            Point3d point2 = gemCurves[i].PointAt(crvLength / 3.0 * 2.0);
            crvPlane = new Plane(point0, point1, point2);
          }

          //Create table and generate profile
          Curve[] tableArr = gemCurves[i].Offset(crvPlane, -(gemDiams[i] / 3.0) * (100.0 - rndmTable) / 100.0, tolerance, Rhino.Geometry.CurveOffsetCornerStyle.Sharp);
          // The table was offset by -(diameter/3)*(100-Table)/100: with diameter 9 and Table 53
          // that is -3*0.47 = -1.41. If the offset gives null, this curve gets no stone.
          if (tableArr == null) continue; // no stone where the outline cannot be offset
          // The table is lifted along the unit normal by diameter*Crown/100, for example 9*16/100
          // = 1.44.
          Transform crownXY = Transform.Translation(crvPlane.Normal * gemDiams[i] * rndmCrown / 100.0);
          tableArr[0].Transform(crownXY);

          // Fatness 40 gives a factor of 76, so the distance is -(9/3)*(76-99)*-1/100 = -0.69 for
          // diameter 9. Fatness 0 gives -1.17 and fatness 100 gives +0.03.
          double insetFactor = rndmPavilionFatness * 0.4 + 60.0;
          Curve[] inset = gemCurves[i].Offset(crvPlane, -(gemDiams[i] / 3.0) * (insetFactor - 99.0) * -1.0 / 100.0, tolerance, Rhino.Geometry.CurveOffsetCornerStyle.Sharp);
          if (inset == null) continue;
          // The inset drops a third of the pavilion depth: 9*43/100/3 = 1.29.
          Transform inset_xy = Transform.Translation(crvPlane.Normal * -1.0 * (gemDiams[i] * rndmPavilion / 100.0 / 3.0));
          inset[0].Transform(inset_xy);
          // The apex lies the full pavilion depth, 3.87 in the same example, below the fitted
          // girdle centre.
          Transform zDown = Transform.Translation(crvPlane.Normal * -1.0 * (gemDiams[i] * rndmPavilion / 100.0));
          Point3d gemPoint = zDown * gemGirdles[i];

          // make the pavilion and attach it to the crowns
          Brep[] crowns = Brep.CreateFromLoft(new Curve[] { tableArr[0], gemCurves[i] }, Point3d.Unset, Point3d.Unset, Rhino.Geometry.LoftType.Straight, false);
          // With a straight pavilion, the crown goes from table to girdle and the pavilion is a
          // cone from the girdle to the apex.
          Brep pavilion = Surface.CreateExtrusionToPoint(gemCurves[i], gemPoint).ToBrep();

          // With an arched pavilion, the crown loft goes on through the inset curve and the cone
          // starts from the inset instead.
          if (rndmPavilionArched)
          {
            crowns = Brep.CreateFromLoft(new Curve[] { tableArr[0], gemCurves[i], inset[0] }, Point3d.Unset, Point3d.Unset, Rhino.Geometry.LoftType.Straight, false);
            pavilion = Surface.CreateExtrusionToPoint(inset[0], gemPoint).ToBrep();
          }

          // Only the first joined brep is kept.
          Brep[] gemTemp = Brep.JoinBreps(new Brep[] { crowns[0], pavilion }, tolerance);

          // Capped the flat surfaces
          Brep capped = gemTemp[0].CapPlanarHoles(tolerance);
          // If capping the planar openings fails, the uncapped brep is added.
          if (null == capped) capped = gemTemp[0];
          
          // Keep the gem in an array with the following commands
          Guid gemId = doc.Objects.AddBrep(capped);
          // The tag "type" = "stonesimple" is written to the object's attributes. The id is
          // recorded so the next pass can delete the stone.
          Rhino.DocObjects.RhinoObject gem = doc.Objects.FindId(gemId);
          gem.Attributes.SetUserString("type", "stonesimple");
          gem.CommitChanges();
          guids.Add(gemId);

        }

        doc.Views.Redraw();

        // Get gives Option for a changed setting, Nothing for Enter, or Cancel.
        GetResult res = go_getGemParam.Get();

        if (res == Rhino.Input.GetResult.Option)
        {

          // flip curves of selected stones
          if (go_getGemParam.OptionIndex() == optionFlip)
          {
            // The picked curves are matched back to the stored outlines, so only curves that
            // already carry a stone are flipped.
            GetObject go_flip = new GetObject();
            go_flip.SetCommandPrompt("Pick curves of stones to flip");
            go_flip.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
            go_flip.GroupSelect = true;
            go_flip.SubObjectSelect = false;
            go_flip.DeselectAllBeforePostSelect = true;
            go_flip.OneByOnePostSelect = false;
            GetResult gr_flip = go_flip.GetMultiple(1, 0);
            if (gr_flip != Rhino.Input.GetResult.Cancel)
            {
              for (int i = 0; i < go_flip.ObjectCount; i++)
              {
                int index = -1;
                Rhino.DocObjects.ObjRef objref = go_flip.Object(i);
                Rhino.DocObjects.RhinoObject obj = objref.Object();
                if (null == obj) return Rhino.Commands.Result.Failure;
                Curve crv_flip = objref.Curve();
                if (null == crv_flip) return Rhino.Commands.Result.Failure;

                // Matching compares geometry, and if several stored curves are equal, the last
                // index wins.
                foreach (Curve item in gemCurves)
                {
                  // Compare the picked crv with the ones in the document
                  // Find index of the flipped crv
                  if (Curve.GeometryEquals(crv_flip, item))
                  {
                    index = gemCurves.IndexOf(item);
                  }
                }
                if (index < 0) continue;
                // The stored curve is reversed in place. Then the picked object is deleted and the
                // reversed curve is added as a new document object.
                gemCurves[index].Reverse();

                // delete obj from the doc and add the flipped crv
                doc.Objects.Delete(obj);
                doc.Objects.AddCurve(gemCurves[index]);
                obj.Select(false);
              }
            }
          }
          // get new values
          rndmTable = o_Table.CurrentValue;
          // These copies, like the Table copy above, run after any option result, including a
          // flip, so the next pass builds with them.
          rndmCrown = o_CrownHeigth.CurrentValue;
          rndmPavilion = o_PavilionDepth.CurrentValue;
          rndmPavilionArched = o_pavilion_arch.CurrentValue;
          rndmPavilionFatness = o_pavilion_rim.CurrentValue;
        }

        // Stop thecommand and save gems in doc
        else if (res == Rhino.Input.GetResult.Nothing)
        {
          // Enter leaves before the delete below, so the stones from this pass stay in the
          // document.
          break;
        }

        // Reset calculation, delete generated stones
        doc.Objects.Delete(guids, true);

        // Cancel the command, generated stones are deleted
        if (res == Rhino.Input.GetResult.Cancel)
        {
          // The stones of this pass are already deleted at this point. An Option result falls
          // through to rebuild.
          return Rhino.Commands.Result.Cancel;
        }

      } // while true
      // Reached only through the Enter break.
      return Rhino.Commands.Result.Success;
    }
  }
}
