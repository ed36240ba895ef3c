using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using PJ_Settings;

namespace PJ_Hinge
{
    public class PJ_Hinge : Command
    {
        public PJ_Hinge()
        {
            Instance = this;
        }

        public static PJ_Hinge Instance { get; private set; }

        public override string EnglishName => "PJ_Hinge";

        // variables accessible between methods
        private Point3d pt1;
        private Point3d pt2;
        private Plane viewPlane = new Plane();
        private Circle circ1 = new Circle();

        // Preview circle
        private void CircleDraw(Object sender, GetPointDrawEventArgs e)
        {

            Point3d pt = e.CurrentPoint;
            var diameterLine = new Line(pt1, pt);
            var newCenter = diameterLine.PointAt(0.5);
            var circ = new Circle(viewPlane, newCenter, diameterLine.Length / 2);


            e.Display.DrawCircle(circ, Color.BlueViolet);

        }

        // Preview circle

        private void DrawCircle(Object sender, GetPointDrawEventArgs e)
        {

            Point3d pt = e.CurrentPoint;
            var circ = new Circle(viewPlane, circ1.Center, circ1.Center.DistanceTo(pt));


            e.Display.DrawCircle(circ, Color.Red);

        }
        // Preview all reference objects
        private void RefObjDraw(Object sender, GetPointDrawEventArgs e)
        {
            Point3d pt = e.CurrentPoint;

            var refCyl = new Cylinder(circ1, circ1.Center.DistanceTo(pt));

            var refBrep = refCyl.ToBrep(true, true);
            var newOrPlane = new Plane(viewPlane);
            newOrPlane.Origin = refCyl.BasePlane.Origin + refCyl.Height2 * refCyl.BasePlane.ZAxis;

            var tweakPlane = Transform.Scale(newOrPlane, 1.0, 1.0, 2.0);
            refBrep.Transform(tweakPlane);


            e.Display.DrawBrepWires(refBrep, Color.BlueViolet);

        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {

            if (!Check.Run())
            {

                return Result.Cancel;

            }
            // Create a list acting as a dynamic memory (store Guid)
            var deleteObjects = new List<Guid>();

            // Let the user pick the first point of the hinge diameter
            GetPoint getPoint = new GetPoint();
            getPoint.SetCommandPrompt("Pick starting point of hinge diameter");
            var pointresult1 = getPoint.Get();

            if (pointresult1 == GetResult.Point)
            {
                pt1 = getPoint.Point(); // Store the first picked point

            }
            // Cancel command
            else
            {
                return Result.Failure;
            }

            // Get the construction plane of the active view
            RhinoView viewCon = doc.Views.ActiveView;
            viewPlane = viewCon.ActiveViewport.ConstructionPlane();

            // Let the user pick the second point of the hinge diameter
            GetPoint getPoint2 = new GetPoint();
            getPoint2.SetCommandPrompt("Pick end point of hinge diameter");
            getPoint2.DrawLineFromPoint(pt1, true);
            getPoint2.DynamicDraw += new EventHandler<GetPointDrawEventArgs>(CircleDraw);

            // Store the second picked point
            var pointresult2 = getPoint2.Get();

            if (pointresult2 == GetResult.Point)
            {
                pt2 = getPoint2.Point();
            }

            else
            {
                return Result.Failure;
            }

            // Create a perfectly centered circle according to view with a radius of half the line created by the two picked points
            Line line = new Line(pt1, pt2);
            var newCenter = line.PointAt(0.5);
            circ1 = new Circle(viewPlane, newCenter, line.Length / 2);

            // Set default number used for the first input of the numeric input
            double cylinderLength = 1;

            var centerLine = new Line(newCenter, viewPlane.Normal, 1000);

            // Create getPoint to pick point or specify numeric value for the first cylinder
            GetPoint refLengthPoint = new GetPoint();
            refLengthPoint.SetCommandPrompt("Pick length of hinge or specify numeric value");
            refLengthPoint.Constrain(centerLine);
            refLengthPoint.AcceptNumber(true, false);
            refLengthPoint.DynamicDraw += new EventHandler<GetPointDrawEventArgs>(RefObjDraw);

            var refLengthResult = refLengthPoint.Get();

            // Store either the picked point or the numeric value in the memory
            if (refLengthResult == GetResult.Number)
            {
                cylinderLength = refLengthPoint.Number();
            }
            else if (refLengthResult == GetResult.Point)
            {
                Point3d resultPt = refLengthPoint.Point();
                cylinderLength = circ1.Center.DistanceTo(resultPt);
            }
            else if (refLengthResult == GetResult.Cancel)
            {
                return Result.Failure;
            }

            // Set the plane to conveniently create the cylinder
            Plane newOrPlane = new Plane(viewPlane);
            Cylinder refCylinder = new Cylinder(circ1, cylinderLength);

            newOrPlane.Origin = refCylinder.BasePlane.Origin + refCylinder.Height2 * refCylinder.BasePlane.ZAxis;
            var tweakPlane1 = Transform.Scale(newOrPlane, 1.0, 1.0, 2.0);

            // Create the orienting cylinder with its outcome
            Brep refBrep1 = refCylinder.ToBrep(true, true);
            refBrep1.Transform(tweakPlane1);

            // Create attributes and add the brep to the document
            ObjectAttributes attributes1 = new ObjectAttributes();
            attributes1.ObjectColor = Color.DarkSeaGreen;
            attributes1.ColorSource = ObjectColorSource.ColorFromObject;

            Guid brepGuid1 = doc.Objects.AddBrep(refBrep1, attributes1);

            // Store the guid of the brep in the dynamic memory
            deleteObjects.Add(brepGuid1);


            // Create GetPoint to pick point or specify numeric value for the second cylinder
            GetPoint refLengthPoint2 = new GetPoint();
            refLengthPoint2.SetCommandPrompt("Pick length of the hinges middle part or specify numeric value");
            refLengthPoint2.Constrain(centerLine);
            refLengthPoint2.AcceptNumber(true, false);
            refLengthPoint2.DynamicDraw += new EventHandler<GetPointDrawEventArgs>(RefObjDraw);

            var refLengthResult2 = refLengthPoint2.Get();

            // Store either the picked point or the numeric value in the dynamic memory
            if (refLengthResult2 == GetResult.Number)
            {
                cylinderLength = refLengthPoint2.Number();
            }
            else if (refLengthResult2 == GetResult.Point)
            {
                Point3d resultPt = refLengthPoint2.Point();
                cylinderLength = circ1.Center.DistanceTo(resultPt);
            }

            // Delete the first cylinder in case the command is cancelled
            else if (refLengthResult2 == GetResult.Cancel)
            {
                doc.Objects.Delete(brepGuid1, true);
                return Result.Failure;
            }

            // Create the center cylinder
            Cylinder refCylinder2 = new Cylinder(circ1, cylinderLength);
            newOrPlane.Origin = refCylinder2.BasePlane.Origin + refCylinder2.Height2 * refCylinder2.BasePlane.ZAxis;

            Brep refBrep2 = refCylinder2.ToBrep(true, true);
            tweakPlane1 = Transform.Scale(newOrPlane, 1.0, 1.0, 2.0);
            refBrep2.Transform(tweakPlane1);

            // Create attributes and add the brep to the document
            ObjectAttributes attributes2 = new ObjectAttributes();
            attributes2.ObjectColor = Color.DarkCyan;
            attributes2.ColorSource = ObjectColorSource.ColorFromObject;

            Guid brepGuid2 = doc.Objects.AddBrep(refBrep2, attributes2);

            // Store the guid of the brep
            deleteObjects.Add(brepGuid2);

            // Prefix default input value
            double pinRadius = 0.3;

            // Create GetPoint to pick or specify a numeric value for the pin cutting cylinder
            GetPoint refPointCircle = new GetPoint();
            refPointCircle.SetCommandPrompt("Pick pin radius or specify numeric value");
            refPointCircle.Constrain(viewPlane, false);
            refPointCircle.AcceptNumber(true, false);
            refPointCircle.DynamicDraw += new EventHandler<GetPointDrawEventArgs>(DrawCircle);

            // Store the picked point or the input value
            var refResultCircle = refPointCircle.Get();

            if (refResultCircle == GetResult.Number)
            {
                pinRadius = refPointCircle.Number();
            }
            else if (refResultCircle == GetResult.Point)
            {
                Point3d resultCir = refPointCircle.Point();
                pinRadius = circ1.Center.DistanceTo(resultCir);
            }
            else if (refResultCircle == GetResult.Cancel)
            {
                foreach (Guid ID in deleteObjects)
                {
                    doc.Objects.Delete(ID, true);
                }
                return Result.Failure;
            }

            Circle circ2 = new Circle(refCylinder.BasePlane, pinRadius);
            Cylinder refCyl3 = new Cylinder(circ2, refCylinder.Height2);

            newOrPlane.Origin = refCylinder.BasePlane.Origin + refCylinder.Height2 * refCylinder.BasePlane.ZAxis;
            var tweakPlane2 = Transform.Scale(newOrPlane, 1.0, 1.0, 2.0);

            // Create the pin cutting brep at the correct position
            Brep pinsCutBrep = refCyl3.ToBrep(true, true);
            pinsCutBrep.Transform(tweakPlane2);

            ObjectAttributes attrBrep = new ObjectAttributes();
            attrBrep.ObjectColor = Color.DarkRed;
            attrBrep.ColorSource = ObjectColorSource.ColorFromObject;

            var pinsCutBrepID = doc.Objects.AddBrep(pinsCutBrep, attrBrep);

            // Store the guid of the brep in the dynamic memory
            deleteObjects.Add(pinsCutBrepID);

            // Let the user pick an object
            const ObjectType filter = ObjectType.Brep;
            var rc = Rhino.Input.RhinoGet.GetOneObject("Select object to cut hinge with", false, filter, out ObjRef objRef);

            if (rc == Result.Cancel)
            {
                foreach (Guid ID in deleteObjects)
                {
                    doc.Objects.Delete(ID, true);
                }
                return Result.Failure;
            }

            if (objRef == null)
            {
                return Result.Nothing;
            }

            Guid objID = objRef.ObjectId;

            // Get the guid and add it to the delete list
            deleteObjects.Add(objID);

            // Create a Brep to cut the pins with
            Brep brepCutter = objRef.Brep();
            Brep[] breps = { brepCutter };


            // Classic cutter; the first part it adds is removed again if the bond cutter takes over
            Guid hingePart1 = Guid.Empty;
            try
            {
                // Hinge Part 1
                // Hard combine 1
                Brep[] cutterDifference1 = Brep.CreateBooleanDifference(brepCutter, refBrep1, doc.ModelAbsoluteTolerance);

                // Hard combine 2
                Brep[] refDifference1 = Brep.CreateBooleanDifference(refBrep1, refBrep2, doc.ModelAbsoluteTolerance);

                // Split 1
                Brep[] hingeSplit = Brep.CreateBooleanSplit(refDifference1, breps, doc.ModelAbsoluteTolerance);

                // Split 2
                Brep[] refSplit1 = Brep.CreateBooleanSplit(refBrep2, brepCutter, doc.ModelAbsoluteTolerance);

                // Soft Combine 1.
                Brep[] hingeAssemble = { cutterDifference1[0], hingeSplit[0], hingeSplit[2] };
                Brep[] hingeUnion1 = Brep.CreateBooleanUnion(hingeAssemble, doc.ModelAbsoluteTolerance);

                // Delete differences
                Brep[] deletedDifferences = Brep.CreateBooleanDifference(hingeUnion1[0], pinsCutBrep, doc.ModelAbsoluteTolerance);

                ObjectAttributes attr = new ObjectAttributes();
                attr.ObjectColor = Color.DarkSeaGreen;
                attr.ColorSource = ObjectColorSource.ColorFromObject;

                hingePart1 = doc.Objects.AddBrep(deletedDifferences[0], attr);

                // Hinge pin 

                // Weld pin parts
                Brep[] weldPinSplit = { cutterDifference1[1], refSplit1[0] };
                Brep[] hingePin = Brep.CreateBooleanUnion(weldPinSplit, doc.ModelAbsoluteTolerance);

                // Delete differences
                Brep[] deletedDifferences2 = Brep.CreateBooleanDifference(hingePin[0], pinsCutBrep, doc.ModelAbsoluteTolerance);

                ObjectAttributes attr2 = new ObjectAttributes();
                attr2.ObjectColor = Color.Gray;
                attr2.ColorSource = ObjectColorSource.ColorFromObject;

                doc.Objects.AddBrep(deletedDifferences2[0], attr2);

            }
            catch
            {
                // Bond cutter
                doc.Objects.Delete(hingePart1, true);
                Brep[] commonWithBrepCutter = Brep.CreateBooleanSplit(brepCutter, refBrep1, doc.ModelAbsoluteTolerance);
                Brep[] subResult1 = Brep.CreateBooleanDifference(commonWithBrepCutter[0], pinsCutBrep, doc.ModelAbsoluteTolerance);
                Brep[] splitRefBrep1 = Brep.CreateBooleanSplit(subResult1[0], refBrep2, doc.ModelAbsoluteTolerance);

                // Show difference
                ObjectAttributes splitAttr1 = new ObjectAttributes();
                splitAttr1.ObjectColor = Color.DarkSeaGreen;
                splitAttr1.ColorSource = ObjectColorSource.ColorFromObject;

                doc.Objects.AddBrep(splitRefBrep1[2], splitAttr1);
                doc.Objects.AddBrep(splitRefBrep1[1], splitAttr1);

                ObjectAttributes splitAttr2 = new ObjectAttributes();
                splitAttr2.ObjectColor = Color.Gray;
                splitAttr2.ColorSource = ObjectColorSource.ColorFromObject;

                doc.Objects.AddBrep(splitRefBrep1[0], splitAttr2);
                doc.Objects.AddBrep(commonWithBrepCutter[1]);
            }

            foreach (var ID in deleteObjects)
                doc.Objects.Delete(ID, true);

            doc.Views.Redraw();


            return Result.Success;

        }
    }
}
