/*
 * Runs a Rhino command that replaces each picked object with a copy of one chosen replacement
 * object. RunCommand first runs the license check, then collects all targets, then asks for the
 * replacement. For each target it deletes the target, adds the replacement's geometry, and moves
 * that copy so its bounding-box center sits on the target's old center.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.Collections;

namespace PJ_Replace
{
    public class PJ_Replace : Command
    {
        public PJ_Replace()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            Instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static PJ_Replace Instance { get; private set; }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName => "PJ_Replace";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
    // A failed license check ends the command before any prompt, so the document is left
    // unchanged.
    if (!PJ_Settings.Check.Run())
     {
      return Result.Failure;
     }

            List<RhinoObject> replaceObjs = new List<RhinoObject>();

            GetObject go = new GetObject();
            go.SetCommandPrompt("Pick object(s) to replace. Press ENTER when done");
            go.GroupSelect = true;
            // GetMultiple(1, 0) requires at least one object and sets no upper limit, and
            // GroupSelect makes a click on a grouped object pick the whole group.
            GetResult res = go.GetMultiple(1, 0);
            if (res == GetResult.Cancel)
            {
                return Result.Cancel;
            }

            // Targets are resolved to RhinoObjects before the second prompt, so the replacement
            // pick cannot disturb the list.
            foreach (ObjRef objRef in go.Objects())
            {
              RhinoObject rObj = objRef.Object();
              replaceObjs.Add(rObj);
            }

            GetObject go1 = new GetObject();
            go1.SetCommandPrompt("Pick replacement object");
            res = go1.Get();
            if (res == GetResult.Cancel)
            {
                return Result.Cancel;
            }

            RhinoObject replaceObj = go1.Object(0).Object();
            // This center is the anchor for every copy. Example: if the replacement's center is
            // (1,1,0) and a target's center is (6,3,0), the copy moves by (5,2,0).
            Point3d replaceCenter = replaceObj.Geometry.GetBoundingBox(accurate:true).Center;

            foreach (RhinoObject obj in replaceObjs)
            {
              // The target's center is read before Delete, because the target is gone afterwards.
              Point3d center = obj.Geometry.GetBoundingBox(accurate: true).Center;
              doc.Objects.Delete(obj);
              Guid newId = doc.Objects.Add(replaceObj.Geometry);
              Vector3d v = new Vector3d(center - replaceCenter);
              Transform move = Transform.Translation(v);
              // Passing true makes the moved copy take the place of the unmoved one just added, so
              // only one copy per target remains.
              doc.Objects.Transform(newId, move, true);
            }

            // The views are redrawn once, after every target has been handled.
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
