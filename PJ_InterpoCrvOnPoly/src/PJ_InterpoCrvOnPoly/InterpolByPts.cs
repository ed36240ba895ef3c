/*
 * A Rhino command lets the user click points on a picked polysurface, SubD or mesh, shows a live
 * curve through them drawn onto that surface, and adds a rebuilt curve when ENTER is pressed.
 * RunCommand first calls Check.Run, then builds the shared mesh field from the picked object. Each
 * pass of the pick loop attaches RefDraw, which reads the same pList, mesh, boolClose and
 * intDegree fields. The ENTER and ESC paths both reset pList and mesh, so the next run starts with
 * no points and an empty mesh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects.Custom;

using PJ_Settings;

namespace PJ_InterpoCrvOnPoly
{
    public class PJ_InterpoCrvOnPoly : Command
    {
        /// <summary>
        /// Target surface shared by RunCommand and RefDraw; brep and SubD meshes are appended into
        /// it, so it has to start empty.
        /// </summary>
        Mesh mesh = new Mesh();
        /// <summary>
        /// Picked points in click order; the preview copies this list and adds the cursor point.
        /// </summary>
        List<Point3d> pList = new List<Point3d>();
        /// <summary>
        /// The closed flag and degree live on the command instance, and option changes write back
        /// to them, so they carry over to later runs.
        /// </summary>
        bool boolClose = false;
        int intDegree = 3;


        
        public PJ_InterpoCrvOnPoly()
        {
            Instance = this;
        }

        ///<summary>The only instance of the PJ_InterpoCrvOnPoly command.</summary>
        public static PJ_InterpoCrvOnPoly Instance
        {
            get; private set;
        }

        public override string EnglishName => "PJ_InterpoCrvOnPoly";

        /// <summary>
        /// Runs on each cursor move: it builds a curve through the picked points plus the cursor,
        /// pulls it onto the mesh at a fixed 0.1 tolerance, rebuilds it to 50 points and draws it
        /// in blue. It draws nothing unless the getter's Tag holds a RhinoObject, which RunCommand
        /// sets.
        /// </summary>
        private void RefDraw(object sender, GetPointDrawEventArgs e)
        {
            RhinoObject sourceObject = e.Source.Tag as RhinoObject;
            if (sourceObject is null)
                return;
            // Create a new list of points including the current cursor point
            List<Point3d> listWithCursor = new List<Point3d>(pList);
            listWithCursor.Add(e.CurrentPoint);


            // Create NurbsCurve and PolylineCurve
            int dg = intDegree;
            // Degree is capped by point count, cursor included: 2 points give degree 1 and 3
            // points give at most 2. For example, a chosen degree of 3 with two picks plus the
            // cursor draws a quadratic.
            if (listWithCursor.Count < 3) dg = 1;
            else if (listWithCursor.Count < 4) dg = Math.Min(dg, 2);

            NurbsCurve nC = NurbsCurve.Create(boolClose, dg, listWithCursor);
            if (nC is null)
                return;
            // A null result skips only this frame's drawing.
            var pLC = mesh.PullCurve(nC, 0.1);
            if (pLC is null)
                return;
            //// Rebuild the PolylineCurve to create a NurbsCurve
            nC = pLC.Rebuild(50, dg, false);

            e.Display.DrawCurve(nC, System.Drawing.Color.Blue);
        }


        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // A false licensing result cancels before anything is selected.
            if (!Check.Run())
            {
                return Result.Cancel;
            }

            SubD sD = new SubD();
            Brep brp = new Brep();

            GetObject gO = new GetObject();

            gO.SetCommandPrompt("PolySurface, SubD or Mesh to interpolate curve on");
            gO.GeometryFilter = Rhino.DocObjects.ObjectType.PolysrfFilter | Rhino.DocObjects.ObjectType.Mesh | Rhino.DocObjects.ObjectType.SubD;
            gO.SubObjectSelect = false;
            GetResult res = gO.Get();
            if (gO.CommandResult() != Result.Success)
                return gO.CommandResult();

            ObjRef objRef = gO.Object(0);
            RhinoObject rhO = objRef.Object();
            if (rhO is null)
                return Result.Failure;

            // Brep and SubD input is meshed with render-quality settings and every piece is
            // appended, so a multi-face object becomes one combined mesh.
            if (objRef.Brep() is not null)
            {
                brp = objRef.Brep();
                Mesh[] ms = Mesh.CreateFromBrep(brp, MeshingParameters.QualityRenderMesh);
                foreach (Mesh m in ms)
                {
                    mesh.Append(m);
                }
            }
            else if (objRef.Mesh() is not null)
            {
                // A picked mesh replaces the field instead of being appended to it.
                mesh = objRef.Mesh();
            }

            else if (objRef.SubD() is not null)
            {
                sD = objRef.SubD();
                brp = sD.ToBrep(SubDToBrepOptions.Default);
                Mesh[] ms = Mesh.CreateFromBrep(brp, MeshingParameters.QualityRenderMesh);
                foreach (Mesh m in ms)
                {
                    mesh.Append(m);
                }
            }

            rhO.Select(false);

            int intNP = 50;
            bool boolUndo = false;

            OptionToggle oTgClose = new OptionToggle(boolClose, "off", "on");
            // Point count for the final rebuild, from 2 to 300. It is a local starting at 50 each
            // run, unlike the closed and degree settings.
            OptionInteger oIntNPoints = new Rhino.Input.Custom.OptionInteger(intNP, 2, 300);
            OptionInteger oIntDegree = new OptionInteger(intDegree, 1, 3);

            while (true)
            {
                // A new getter is made on every pass, so Undo starts off and RefDraw is attached
                // to a fresh GetPoint.
                OptionToggle oTgUndo = new OptionToggle(boolUndo, "off", "on");
                GetPoint gP = new GetPoint();
                gP.SetCommandPrompt("Pick points to draw curve. Press ENTER when done");

                gP.AddOptionToggle("Closed", ref oTgClose);

                gP.AddOptionInteger("Points", ref oIntNPoints);

                gP.AddOptionInteger("Degree", ref oIntDegree);

                gP.AddOptionToggle("Undo", ref oTgUndo);
                gP.Constrain(mesh, false);
                gP.DynamicDraw += RefDraw;
                gP.Tag = rhO;
                // Lets ENTER with no point end picking, which is reported as Nothing.
                gP.AcceptNothing(true);
                GetResult r = gP.Get();


                if (r == GetResult.Point) // a point was clicked, add to list
                {
                    pList.Add(gP.Point());
                }
                else if (r == GetResult.Option) // Option was select, store for future sessions
                {
                    boolClose = oTgClose.CurrentValue;
                    intNP = oIntNPoints.CurrentValue;
                    intDegree = oIntDegree.CurrentValue;
                    boolUndo = oTgUndo.CurrentValue;
                }
                else if (r == GetResult.Nothing)  // ENTER was pressed
                {
                    break;
                }
                else if (r == GetResult.Cancel) // ESC was pressed
                {
                    pList = new List<Point3d>();
                    mesh = new Mesh();
                    return Result.Cancel;
                }

                // Undo acts as soon as its toggle is switched on: it drops the last point, if
                // there is one, and switches itself off, so each toggle removes one point.
                if (boolUndo)
                {
                    if (pList.Count > 0)
                        pList.RemoveAt(pList.Count - 1);
                    boolUndo = false;
                }
            }

            // Few points lower the degree of this curve only; the chosen degree is kept
            int dg = intDegree;
            if (pList.Count < 3) dg = 1;
            else if (pList.Count < 4) dg = Math.Min(dg, 2);

            // Construct the Curve to be added to the doc
            NurbsCurve nC = NurbsCurve.Create(boolClose, dg, pList);
            // The final pull uses the document's absolute tolerance, not the preview's 0.1. If
            // creating or pulling the curve fails, nC ends up null and nothing is added.
            var pLC = nC is null ? null : mesh.PullCurve(nC, doc.ModelAbsoluteTolerance);
            //// Rebuild the PolylineCurve to create a nurbscurve
            nC = pLC?.Rebuild(intNP, dg, false);

            if (nC is not null)
                doc.Objects.AddCurve(nC);
            pList = new List<Point3d>();
            mesh = new Mesh();
            

            return Result.Success;
        }


    }
    ///<summary>
    ///<para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
    ///class. DO NOT create instances of this class yourself. It is the
    ///responsibility of Rhino to create an instance of this class.</para>
    ///</summary>
    public class PJ_InterpoCrvOnPolyPlugin : Rhino.PlugIns.PlugIn
    {
        /// <summary>
        /// Rhino creates this object once; storing it in Instance gives static access to it.
        /// </summary>
        public PJ_InterpoCrvOnPolyPlugin()
        {
            Instance = this;
        }

        ///<summary>Gets the only instance of the PJ_InterpoCrvOnPolyPlugin plug-in.</summary>
        public static PJ_InterpoCrvOnPolyPlugin Instance { get; private set; }
    }
}
