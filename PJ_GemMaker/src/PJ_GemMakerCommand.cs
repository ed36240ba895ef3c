/*
 * Adds one gemstone model to the Rhino document. The user first picks a cut and a stone material
 * from two option lists, then edits that cut's sizes in a loop that redraws a preview after every
 * change. Each pass builds the geometry from the current values (through Gems, or directly for
 * cabochon and pearl), adds it with an outline curve, applies the material through ApplyMaterial,
 * and prompts again. Any answer but Enter deletes both objects so the next pass replaces them.
 * After the loop the chosen material is looked up or created once more and set on the object whose
 * id is left in objId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry;


using PJ_Materials;
using Rhino.Render;
using Rhino.DocObjects;

using Rhino.UI;



namespace PJ_GemMaker
{
    /// <summary>
    /// Rhino command class; the single instance is reachable through the static Instance property
    /// set in the constructor.
    /// </summary>
    public class PJ_GemMakerCommand : Command
    {
        public PJ_GemMakerCommand ()
        {
            // Instance is overwritten on every construction, so it always points at the most
            // recently created object of this class.
            Instance = this;
        }

        ///<summary>The only instance of the PJ_GemMakerCommand command.</summary>
        public static PJ_GemMakerCommand Instance { get; private set; }

        /// <summary>
        /// EnglishName is the name typed at the Rhino command line to start this command.
        /// </summary>
        public override string EnglishName => "PJ_GemMaker";

        /// <summary>
        /// Gives the object with id matObj the render material for stone position index in
        /// stoneOptions, e.g. 1 for Diamond. It also tags the object with "material" and "type"
        /// user strings. Callers pass the id just returned by AddMesh, AddBrep or AddSphere, so the
        /// object is expected to exist; the found object is used directly.
        /// </summary>
        public void ApplyMaterial(RhinoDoc doc, Guid matObj, int index)
        {
            // A new Mat helper is made on each call; this class keeps none between calls.
            PJ_Materials.Mat getMat = new PJ_Materials.Mat();
            RenderMaterial myMat = getMat.FindMaterial(doc, 2, index, false);  //searches the materialtable for existing ones

            if (myMat == null) myMat = getMat.CreateMineral(doc, index);   //if it doesn't exist create a new one
            

            // The material is added to the document's table whether it was found or newly created.
            RenderMaterialTable matTable = doc.RenderMaterials;
            matTable.Add(myMat);

            // The id from the Add call is turned back into the document object so its material and
            // attributes can be changed.
            RhinoObject rhinoObj = doc.Objects.FindId(matObj);


            // The assignment and the user strings below only reach the document when CommitChanges
            // runs.
            rhinoObj.RenderMaterial = myMat;
            // The material name and a "stone" tag are stored in the object's attribute user
            // strings under the keys "material" and "type".
            rhinoObj.Attributes.SetUserString("material", myMat.Name);
            rhinoObj.Attributes.SetUserString("type", "stone");
            // Writes the changed material and attributes back to the document object; without it
            // the edits made through rhinoObj are not stored.
            rhinoObj.CommitChanges();

        }

        /// <summary>
        /// Returns Cancel if the settings check fails or the first prompt is cancelled, with
        /// nothing added. Otherwise it returns Success, also when a later size prompt is cancelled.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The check runs before any prompt or geometry, so a failed check leaves the document
            // untouched.
            if (!PJ_Settings.Check.Run())
                return Result.Cancel;

            // Both are positions in the lists below. Starting at 0 means pressing Enter at once
            // gives a Brilliant with stone "None", that is, no material.
            int selectedCuts = 0;
            // selectedStone is passed on as the material index; 0 ("None") skips every material
            // step.
            int selectedStone = 0;
            // Cut Brilliant
            double brilliantCutD = 1;

            //Cut Oval
            double ovalCutL = 1.5;
            // Default sizes for each cut; every editing loop overwrites its own values after each
            // prompt, so later passes start from the last entered sizes.
            double ovalCutW = 1.0;

            // Cut Baguette
            double baguetteCutL = 1.0;
            double baguetteCutW = 0.62;

            //Cut Princess
            double princesCutL = 1.0;

            //Cut Emerald
            double emeraldCutL = 2.0;
            // The nine emerald values are passed to EmeraldGem in a different order from their
            // declaration, see the call below.
            double emeraldCutW = 1.4;
            double emeraldCutCL = 1.4;
            double emeraldCutCW = 0.75;
            double emeraldCutCW2 = 0.90;
            double emeraldCutGirdle = 0.03;
            double emeraldCutTop = 0.21;
            double emeraldCutLine = 0.65;
            double emeraldCutFat = 1;

            //Cut Pear
            double pearCutL = 1.6;
            double pearCutW = 1;

            //Cut Nav
            double navCutL = 2.2;
            double navCutW = 1;

            //Cut Trap
            double trapCutL = 1;
            double trapCutW1 = 0.62;
            double trapCutW2 = 0.4;

            //Cut Tril
            double trilCutL = 1;

            //Cut Tri
            double triCutL = 1.5;

            //Cut Cush
            double cushCutL = 1.5;
            double cushCutW = 1;

            //Cut Ant
            double antCutL = 1.5;
            double antCutW = 1;

            //Cabochon
            double cabochonL = 20;
            // Cabochon sizes: L and W are the full length and width of the base ellipse, H the
            // total height and B the depth below the XY plane. With the defaults 20, 15, 6 and 2,
            // the dome above the plane is 6 - 2 = 4 high and the lower part 2 deep.
            double cabochonW = 15;
            double cabochonH = 6;
            double cabochonB = 2;
            // cabochonS switches to a straight-sided bottom; cabochonBS is the offset distance
            // used for it, default 0.7.
            bool cabochonS = false;
            double cabochonBS = 0.7;

            //Heart
            double heartL = 1;
            double heartW = 1;

            //Pearl
            double pearlD = 10;

            // The position of each name is the switch case that builds it: 0 Brilliant through 14
            // Pearl. Reordering or inserting names means renumbering the cases to match.
            List<string> cutOptions = new List<string>()
            {
                "Brilliant",
                "Oval",
                "Baguette",
                "Princess",
                "Emerald",
                "Pear",
                "Marquise",
                "Tapered",
                "Trillion",
                "Triangle",
                "Cushion",
                "Antique",
                "Heart",
                "Cabochon",
                "Pearl"
            };
            // The position of each name is the stone index handed to ApplyMaterial, FindMaterial
            // and CreateMineral; position 0, "None", means no material is made or applied.
            string[] stoneOptions = new string[] { "None", "Diamond", "Ruby", "Sapphire", "Alexandrite", "Spinel",
                            "Topaz", "Aquamarine", "Goldenberyl", "Emerald", "Morganite", "Tourmaline", "Paraiba",
                            "Amethyst", "Crystal", "Zircon", "Garnet", "Kunzite", "Peridot", "Jade", "Tanzanite",
                            "Moonstone", "Opal"};



            // One prompt carries both list options. AcceptNothing lets Enter end the selection and
            // move on to the sizes.
            GetOption go = new GetOption();
            go.SetCommandPrompt("Please choose stone cut and material. Press ENTER when done");
            go.AcceptNothing(true);
            // AddOptionList returns the option's index, kept in oList and mList to tell which list
            // was clicked.
            int oList = go.AddOptionList("Cut", cutOptions, selectedCuts);
            int mList = go.AddOptionList("Material", stoneOptions, selectedStone);

            // The prompt repeats after each option click so both lists can be changed. Only Enter
            // (Nothing) moves on, and Cancel ends the command before anything is drawn; other
            // results just prompt again.
            while (true)
            {
                var res = go.Get();
                if (res == GetResult.Nothing)
                {
                    break;
                }
                else if (res == GetResult.Cancel)
                    return Result.Cancel;

                if (res == GetResult.Option)
                {
                    var op = go.Option();
                    if (op != null)
                    {
                        if (op.Index == oList)
                        {
                            // CurrentListOptionIndex is the newly chosen position in the clicked
                            // list, e.g. 4 after picking Emerald.
                            selectedCuts = op.CurrentListOptionIndex;
                        }
                        else if (op.Index == mList)
                        {
                            selectedStone = op.CurrentListOptionIndex;
                        }
                    }
                }
            }
            //this last part gets the mesh from the class
            Guid objId = new Guid();
            // One Gems instance builds the geometry for the cuts in cases 0 to 12.
            Gems theGem = new Gems();
            // Prints the chosen cut position to the command history.
            RhinoApp.WriteLine("CutsIndex: " + selectedCuts.ToString());
            switch (selectedCuts)
            {

                // Every case follows one loop. It builds from the current values, adds the result,
                // applies the material, redraws and then prompts. Enter keeps the preview and
                // leaves the loop. Cancel deletes it and leaves. An edited option deletes it and
                // loops again with the new values.
                case 0:
                    while (true)
                    {
                        // The mesh is rebuilt from scratch on each pass from the current diameter.
                        Mesh brillant = theGem.BrillantGem(brilliantCutD);
                        objId = doc.Objects.AddMesh(brillant);

                        if (selectedStone != 0)
                            ApplyMaterial(doc, objId, selectedStone);

                        doc.Views.Redraw();

                        GetOption brillantValues = new GetOption();
                        brillantValues.SetCommandPrompt("Please choose brilliant diameter. Press ENTER when done");
                        brillantValues.AcceptNothing(true);
                        // The OptionDouble starts from the current value, so the prompt shows the
                        // last size used and the new value is read from it after Get.
                        OptionDouble bDouble = new OptionDouble(brilliantCutD);
                        brillantValues.AddOptionDouble("Diameter", ref bDouble);

                        GetResult res2 = brillantValues.Get();
                        // The value is read back whatever Get returned; after Cancel the loop ends
                        // right away, so the read has no effect then.
                        brilliantCutD = bDouble.CurrentValue;

                        // Unlike most cuts, the outline circle is built after the prompt from the
                        // diameter just entered: a diameter of 1 gives radius 0.5. On any answer
                        // but Enter it is deleted again in the same pass.
                        Circle brilliantCircle = new Circle(Plane.WorldXY, brilliantCutD / 2);
                        Guid circleId = doc.Objects.AddCircle(brilliantCircle);
                        // Enter keeps both the mesh and the circle in the document and ends the
                        // editing.
                        if (res2 == GetResult.Nothing)
                        {

                            break;
                        }
                        else
                        {
                            // Both objects are removed before looping, so each pass leaves only
                            // one preview in the document.
                            doc.Objects.Delete(objId, false);
                            doc.Objects.Delete(circleId, false);
                            // After the deletion, Cancel ends the loop with nothing left from this
                            // pass. Any other result goes round and rebuilds with the values just
                            // read.
                            if (res2 == GetResult.Cancel) { break; } 

                        }
                    }
                    

                    break;
                case 1:

                    while (true)
                    {

                        // Built from the current length and width; as with the brilliant, the
                        // outline is only added after the prompt.
                        Mesh oval = theGem.OvalGem(ovalCutL, ovalCutW);
                        objId = doc.Objects.AddMesh(oval);

                        if (selectedStone != 0)
                            ApplyMaterial(doc, objId, selectedStone);

                        doc.Views.Redraw();

                        GetOption ovalValues = new GetOption();
                        ovalValues.SetCommandPrompt("Please choose oval cut length and width. Press ENTER when done");
                        ovalValues.AcceptNothing(true);
                        OptionDouble ovalLenght = new OptionDouble(ovalCutL);
                        ovalValues.AddOptionDouble("Length", ref ovalLenght);
                        OptionDouble ovalWidth = new OptionDouble(ovalCutW);
                        ovalValues.AddOptionDouble("Width", ref ovalWidth);

                        GetResult rslt1 = ovalValues.Get();
                        ovalCutL = ovalLenght.CurrentValue;
                        ovalCutW = ovalWidth.CurrentValue;

                        // The ellipse radii are half the sizes: length 1.5 and width 1.0 give
                        // radii 0.75 and 0.5.
                        Ellipse oval2dline = new Ellipse(Plane.WorldXY, ovalCutL / 2, ovalCutW / 2);
                        Guid ovalObjId = doc.Objects.AddEllipse(oval2dline);
                        if (rslt1 == GetResult.Nothing)
                        {
                            break;
                        }
                        else
                        {
                            doc.Objects.Delete(objId, false);
                            doc.Objects.Delete(ovalObjId, false);

                            if (rslt1 == GetResult.Cancel) { break; }
                       
                        }
                    }
                    
                    break;
                case 2:


                    while (true)
                    {
                        // BaguetteGem returns the mesh and its outline together, so both are added
                        // before the prompt, unlike the brilliant and oval cases.
                        Tuple<Mesh, PolylineCurve> baguette = theGem.BaguetteGem(baguetteCutL, baguetteCutW);
                        objId = doc.Objects.AddMesh(baguette.Item1);
                        Guid curveBaguetteId = doc.Objects.AddCurve(baguette.Item2);

                        if (selectedStone != 0)
                            ApplyMaterial(doc, objId, selectedStone);

                        doc.Views.Redraw();

                        GetOption baguetteValues = new GetOption();
                        baguetteValues.SetCommandPrompt("Please choose baguette cut length and width. Press ENTER when done");
                        baguetteValues.AcceptNothing(true);
                        OptionDouble baguetteLength = new OptionDouble(baguetteCutL);
                        baguetteValues.AddOptionDouble("Length", ref baguetteLength);
                        OptionDouble baguetteWidth = new OptionDouble(baguetteCutW);
                        baguetteValues.AddOptionDouble("Width", ref baguetteWidth);


                        // Both values are read back after Get; the next pass rebuilds the baguette
                        // with them.
                        GetResult rslt1 = baguetteValues.Get();
                        baguetteCutL = baguetteLength.CurrentValue;
                        baguetteCutW = baguetteWidth.CurrentValue;


                        if (rslt1 == GetResult.Nothing)
                        {
                            break;
                        }
                        else
                        {
                            doc.Objects.Delete(objId, false);
                            doc.Objects.Delete(curveBaguetteId, false);

                            if (rslt1 == GetResult.Cancel) { break; }
                           
                        }
                    }
                    break;

                case 3:
                    while (true)
                    {


                        // A single length drives the princess cut, passed to PrincessGem, which
                        // returns the mesh and its outline curve.
                        Tuple<Mesh, PolylineCurve> princessCut = theGem.PrincessGem(princesCutL);
                        objId = doc.Objects.AddMesh(princessCut.Item1);
                        Guid curvePrincessId = doc.Objects.AddCurve(princessCut.Item2);

                        if (selectedStone != 0)
                            ApplyMaterial(doc, objId, selectedStone);

                        doc.Views.Redraw();

                        GetOption princessValues = new GetOption();
                        princessValues.SetCommandPrompt("Please choose princess cut length. Press ENTER when done");
                        princessValues.AcceptNothing(true);
                        OptionDouble princessLength = new OptionDouble(princesCutL);
                        princessValues.AddOptionDouble("Length", ref princessLength);
                        GetResult rslt2 = princessValues.Get();
                        // Only the length is kept; there is no width for this cut.
                        princesCutL = princessLength.CurrentValue;





                        if (rslt2 == GetResult.Nothing)
                        {
                            break;
                        }
                        else
                        {
                            doc.Objects.Delete(objId, false);
                            doc.Objects.Delete(curvePrincessId, false);
                            if (rslt2 == GetResult.Cancel) { break; }
                           
                        }


                    }
                    break;

                case 4:
                    while (true)
                    {
                        // EmeraldGem takes width before length and Fat before Line, unlike the
                        // declaration order; keep this argument order when changing the call.
                        Tuple<Mesh, PolylineCurve> emeraldCut = theGem.EmeraldGem(emeraldCutW, emeraldCutL, emeraldCutCW, emeraldCutCL, emeraldCutCW2,
                            emeraldCutGirdle, emeraldCutTop, emeraldCutFat, emeraldCutLine);
                        objId = doc.Objects.AddMesh(emeraldCut.Item1);
                        Guid curveEmeraldId = doc.Objects.AddCurve(emeraldCut.Item2);

                        if (selectedStone != 0)
                            ApplyMaterial(doc, objId, selectedStone);

                        doc.Views.Redraw();
                        GetOption emeraldValues = new GetOption();
                        emeraldValues.SetCommandPrompt("Please choose emerald cut length and width. Press ENTER when done");
                        emeraldValues.AcceptNothing(true);
                        OptionDouble emeraldLength = new OptionDouble(emeraldCutL);
                        emeraldValues.AddOptionDouble("Length", ref emeraldLength);
                        OptionDouble emeraldWidth = new OptionDouble(emeraldCutW);
                        emeraldValues.AddOptionDouble("Width", ref emeraldWidth);
                        OptionDouble emeraldCLength = new OptionDouble(emeraldCutCL);
                        // The prompt names do not match the variable names. "Length2" edits
                        // emeraldCutCL, "Width2" edits emeraldCutCW and "Height" edits
                        // emeraldCutCW2.
                        emeraldValues.AddOptionDouble("Length2", ref emeraldCLength);
                        OptionDouble emeraldCWidth = new OptionDouble(emeraldCutCW);
                        emeraldValues.AddOptionDouble("Width2", ref emeraldCWidth);
                        OptionDouble emeraldHeight = new OptionDouble(emeraldCutCW2);
                        emeraldValues.AddOptionDouble("Height", ref emeraldHeight);
                        OptionDouble emeraldGirdle = new OptionDouble(emeraldCutGirdle);
                        emeraldValues.AddOptionDouble("Girdle", ref emeraldGirdle);
                        OptionDouble emeraldTop = new OptionDouble(emeraldCutTop);
                        emeraldValues.AddOptionDouble("Top", ref emeraldTop);
                        OptionDouble emeraldLine = new OptionDouble(emeraldCutLine);
                        emeraldValues.AddOptionDouble("Line", ref emeraldLine);
                        OptionDouble emeraldFat = new OptionDouble(emeraldCutFat);
                        emeraldValues.AddOptionDouble("Fat", ref emeraldFat);



                        // All nine values are read back after the single Get, so changing one
                        // option keeps the others at their current values.
                        GetResult rslt3 = emeraldValues.Get();
                        emeraldCutL = emeraldLength.CurrentValue;
                        emeraldCutW = emeraldWidth.CurrentValue;
                        emeraldCutCW = emeraldCWidth.CurrentValue;
                        emeraldCutCL = emeraldCLength.CurrentValue;
                        emeraldCutCW2 = emeraldHeight.CurrentValue;
                        emeraldCutGirdle = emeraldGirdle.CurrentValue;
                        emeraldCutTop = emeraldTop.CurrentValue;
                        emeraldCutFat = emeraldFat.CurrentValue;
                        emeraldCutLine = emeraldLine.CurrentValue;


                        if (rslt3 == GetResult.Nothing)
                        {
                            break;
                        }
                        else
                        {
                            doc.Objects.Delete(objId, false);
                            doc.Objects.Delete(curveEmeraldId, false);
                            if (rslt3 == GetResult.Cancel) { break; }
                            
                        }
                    }

                    break;

                case 5:

                    while (true)
                    {
                        // PearGem returns a general Curve for the outline rather than a
                        // PolylineCurve; AddCurve accepts either.
                        Tuple<Mesh, Curve> pearCut = theGem.PearGem(pearCutL, pearCutW);
                        objId = doc.Objects.AddMesh(pearCut.Item1);
                        Guid curvePearId = doc.Objects.AddCurve(pearCut.Item2);

                        if (selectedStone != 0)
                            ApplyMaterial(doc, objId, selectedStone);

                        doc.Views.Redraw();

                        GetOption pearValues = new GetOption();
                        pearValues.SetCommandPrompt("Please choose pear cut length and width. Press ENTER when done");
                        pearValues.AcceptNothing(true);
                        OptionDouble pearLength = new OptionDouble(pearCutL);
                        pearValues.AddOptionDouble("Length", ref pearLength);
                        OptionDouble pearWidth = new OptionDouble(pearCutW);
                        pearValues.AddOptionDouble("Width", ref pearWidth);



                        GetResult rslt4 = pearValues.Get();
                        pearCutL = pearLength.CurrentValue;
                        pearCutW = pearWidth.CurrentValue;


                        if (rslt4 == GetResult.Nothing)
                        {
                            break;
                        }
                        else
                        {
                            doc.Objects.Delete(objId, false);
                            doc.Objects.Delete(curvePearId, false);
                            if (rslt4 == GetResult.Cancel) { break; }
                           
                        }
                    }

                    break;

                case 6:
                    while (true)
                    {
                        // NavGem, like the trillion, triangle, cushion and antique builders, also
                        // receives the document.
                        Tuple<Mesh, Curve> navCut = theGem.NavGem(doc, navCutL, navCutW);
                        objId = doc.Objects.AddMesh(navCut.Item1);
                        Guid curveNavId = doc.Objects.AddCurve(navCut.Item2);

                        if (selectedStone != 0)
                            ApplyMaterial(doc, objId, selectedStone);

                        doc.Views.Redraw();

                        GetOption navValues = new GetOption();
                        navValues.SetCommandPrompt("Please choose marquise cut length and width. Press ENTER when done");
                        navValues.AcceptNothing(true);
                        OptionDouble navLength = new OptionDouble(navCutL);
                        navValues.AddOptionDouble("Length", ref navLength);
                        OptionDouble navWidth = new OptionDouble(navCutW);
                        navValues.AddOptionDouble("Width", ref navWidth);

                        GetResult rslt5 = navValues.Get();
                        navCutL = navLength.CurrentValue;
                        navCutW = navWidth.CurrentValue;


                        if (rslt5 == GetResult.Nothing)
                        {
                            break;
                        }
                        else
                        {
                            doc.Objects.Delete(objId, false);
                            doc.Objects.Delete(curveNavId, false);
                            if (rslt5 == GetResult.Cancel) { break; }
                            
                        }
                    }

                    break;

                case 7:
                    while (true)
                    {
                        // The tapered cut takes one length and two widths in the order Length,
                        // Width1, Width2.
                        Tuple<Mesh, PolylineCurve> trapCut = theGem.TrapGem(trapCutL, trapCutW1, trapCutW2);
                        objId = doc.Objects.AddMesh(trapCut.Item1);
                        Guid curveTrapId = doc.Objects.AddCurve(trapCut.Item2);

                        if (selectedStone != 0)
                            ApplyMaterial(doc, objId, selectedStone);

                        doc.Views.Redraw();

                        GetOption trapValues = new GetOption();
                        trapValues.SetCommandPrompt("Please choose tapered cut length, width 1 and width 2. Press ENTER when done");
                        trapValues.AcceptNothing(true);
                        OptionDouble trapLength = new OptionDouble(trapCutL);
                        trapValues.AddOptionDouble("Length", ref trapLength);
                        OptionDouble trapWidth = new OptionDouble(trapCutW1);
                        trapValues.AddOptionDouble("Width1", ref trapWidth);
                        OptionDouble trapWidth2 = new OptionDouble(trapCutW2);
                        trapValues.AddOptionDouble("Width2", ref trapWidth2);

                        // The three values are read back after Get and used on the next pass.
                        GetResult rslt6 = trapValues.Get();
                        trapCutL = trapLength.CurrentValue;
                        trapCutW1 = trapWidth.CurrentValue;
                        trapCutW2 = trapWidth2.CurrentValue;


                        if (rslt6 == GetResult.Nothing)
                        {
                            break;
                        }
                        else
                        {
                            doc.Objects.Delete(objId, false);
                            doc.Objects.Delete(curveTrapId, false);
                            if (rslt6 == GetResult.Cancel) { break; }

                        }
                    }

                    break;

                case 8:
                    while (true)
                    {
                        // The trillion is sized by a single length.
                        Tuple<Mesh, Curve> trilCut = theGem.TrilGem(doc, trilCutL);
                        objId = doc.Objects.AddMesh(trilCut.Item1);
                        Guid curveTrilId = doc.Objects.AddCurve(trilCut.Item2);

                        if (selectedStone != 0)
                            ApplyMaterial(doc, objId, selectedStone);

                        doc.Views.Redraw();

                        GetOption trilValues = new GetOption();
                        trilValues.SetCommandPrompt("Please choose trillion length. Press ENTER when done");
                        trilValues.AcceptNothing(true);
                        OptionDouble trilLength = new OptionDouble(trilCutL);
                        trilValues.AddOptionDouble("Length", ref trilLength);


                        GetResult rslt7 = trilValues.Get();
                        trilCutL = trilLength.CurrentValue;



                        if (rslt7 == GetResult.Nothing)
                        {
                            break;
                        }
                        else
                        {
                            doc.Objects.Delete(objId, false);
                            doc.Objects.Delete(curveTrilId, false);
                            if (rslt7 == GetResult.Cancel) { break; }
                           
                        }
                    }

                    break;

                case 9:
                    while (true)
                    {
                        // The triangle is also sized by a single length, default 1.5.
                        Tuple<Mesh, Curve> triCut = theGem.TriGem(doc, triCutL);
                        objId = doc.Objects.AddMesh(triCut.Item1);
                        Guid curveTriId = doc.Objects.AddCurve(triCut.Item2);

                        if (selectedStone != 0)
                            ApplyMaterial(doc, objId, selectedStone);

                        doc.Views.Redraw();

                        GetOption triValues = new GetOption();
                        triValues.SetCommandPrompt("Please choose triangle length. Press ENTER when done");
                        triValues.AcceptNothing(true);
                        OptionDouble triLength = new OptionDouble(triCutL);
                        triValues.AddOptionDouble("Length", ref triLength);


                        GetResult rslt8 = triValues.Get();
                        triCutL = triLength.CurrentValue;


                        if (rslt8 == GetResult.Nothing)
                        {
                            break;
                        }
                        else
                        {
                            doc.Objects.Delete(objId, false);
                            doc.Objects.Delete(curveTriId, false);

                            if (rslt8 == GetResult.Cancel) { break; }
                           
                        }
                    }

                    break;

                case 10:

                    while (true)
                    {

                        // Cushion length and width go to CushGem together with the document.
                        Tuple<Mesh, Curve> cushCut = theGem.CushGem(doc, cushCutL, cushCutW);
                        objId = doc.Objects.AddMesh(cushCut.Item1);
                        Guid curveCushId = doc.Objects.AddCurve(cushCut.Item2);

                        if (selectedStone != 0)
                            ApplyMaterial(doc, objId, selectedStone);

                        doc.Views.Redraw();

                        GetOption cushValues = new GetOption();
                        cushValues.SetCommandPrompt("Please choose cushion cut length and width. Press ENTER when done");
                        cushValues.AcceptNothing(true);
                        OptionDouble cushLength = new OptionDouble(cushCutL);
                        cushValues.AddOptionDouble("Length", ref cushLength);
                        OptionDouble cushWidth = new OptionDouble(cushCutW);
                        cushValues.AddOptionDouble("Width", ref cushWidth);



                        GetResult rslt9 = cushValues.Get();
                        cushCutL = cushLength.CurrentValue;
                        cushCutW = cushWidth.CurrentValue;


                        if (rslt9 == GetResult.Nothing)
                        {
                            break;
                        }
                        else
                        {
                            doc.Objects.Delete(objId, false);
                            doc.Objects.Delete(curveCushId, false);
                            if (rslt9 == GetResult.Cancel) { break; }
                           
                        }
                    }

                    break;

                case 11:

                    while (true)
                    {
                        // Antique length and width go to AntGem together with the document.
                        Tuple<Mesh, Curve> antCut = theGem.AntGem(doc, antCutL, antCutW);
                        objId = doc.Objects.AddMesh(antCut.Item1);
                        Guid curveAntId = doc.Objects.AddCurve(antCut.Item2);

                        if (selectedStone != 0)
                            ApplyMaterial(doc, objId, selectedStone);

                        doc.Views.Redraw();

                        GetOption antValues = new GetOption();
                        antValues.SetCommandPrompt("Please choose antique cut length and width. Press ENTER when done");
                        antValues.AcceptNothing(true);
                        OptionDouble antLength = new OptionDouble(antCutL);
                        antValues.AddOptionDouble("Length", ref antLength);
                        OptionDouble antWidth = new OptionDouble(antCutW);
                        antValues.AddOptionDouble("Width", ref antWidth);


                        GetResult rslt0 = antValues.Get();
                        antCutL = antLength.CurrentValue;
                        antCutW = antWidth.CurrentValue;

                        if (rslt0 == GetResult.Nothing)
                        {
                            break;
                        }
                        else
                        {
                            doc.Objects.Delete(objId, false);
                            doc.Objects.Delete(curveAntId, false);

                            if (rslt0 == GetResult.Cancel) { break; }
                            
                        }
                    }

                    break;

                case 12:

                    while (true)
                    {
                        // HeartGem takes only length and width and no document.
                        Tuple<Mesh, Curve> heartCut = theGem.HeartGem(heartL, heartW);
                        objId = doc.Objects.AddMesh(heartCut.Item1);
                        Guid curveHeartId = doc.Objects.AddCurve(heartCut.Item2);

                        if (selectedStone != 0)
                            ApplyMaterial(doc, objId, selectedStone);

                        doc.Views.Redraw();

                        GetOption heartValues = new GetOption();
                        heartValues.SetCommandPrompt("Please choose heart cut length and width. Press ENTER when done");
                        heartValues.AcceptNothing(true);
                        OptionDouble heartLength = new OptionDouble(heartL);
                        heartValues.AddOptionDouble("Length", ref heartLength);
                        OptionDouble heartWidth = new OptionDouble(heartW);
                        heartValues.AddOptionDouble("Width", ref heartWidth);


                        GetResult rslt11 = heartValues.Get();
                        heartL = heartLength.CurrentValue;
                        heartW = heartWidth.CurrentValue;


                        if (rslt11 == GetResult.Nothing)
                        {
                            break;
                        }
                        else
                        {
                            doc.Objects.Delete(objId, false);
                            doc.Objects.Delete(curveHeartId, false);

                            if (rslt11 == GetResult.Cancel) { break; }
                            
                        }
                    }

                    break;
                case 13:
                    while (true)
                    {
                        // A sphere of diameter 1 at the origin, so scaling it by L and W below
                        // gives exactly the full length and width.
                        NurbsSurface mySphere = new Sphere(Point3d.Origin, 0.5).ToNurbsSurface();
                        // The base outline: with the defaults 20 by 15 the ellipse radii are 10
                        // and 7.5.
                        Ellipse plannarEllipse = new Ellipse(Plane.WorldXY, cabochonL / 2, cabochonW / 2);

                        // The sphere is split at parameter 0 in direction 1. The code below treats
                        // halves[0] as the lower half and halves[1] as the upper one.
                        Surface[] halves = mySphere.Split(1, 0.0);
                        // The unit sphere's halves are 0.5 high, so the z factors are doubled. H 6
                        // and B 2 give factor 8 for the dome (height 4) and 4 for the bottom
                        // (depth 2). Scaling about the XY plane keeps the seam on it.
                        Transform topScale = Transform.Scale(Plane.WorldXY, cabochonL, cabochonW, (cabochonH - cabochonB) * 2);
                        Transform bottomScale = Transform.Scale(Plane.WorldXY, cabochonL, cabochonW, cabochonB * 2);
                        halves[0].Transform(bottomScale);
                        halves[1].Transform(topScale);

                        Brep bottomHalf = halves[0].ToBrep();
                        Brep topHalf = halves[1].ToBrep();
                        // The two scaled halves are joined along the seam within the model
                        // tolerance, and the first result is taken as the stone.
                        Brep[] cabs = Brep.JoinBreps(new[] { bottomHalf, topHalf }, doc.ModelAbsoluteTolerance);

                        Brep cabochon = cabs[0];

                        // When straight bottom is on, the rounded lower half is replaced by a
                        // lofted side wall joined to the same dome.
                        if (cabochonS)
                        {
                            NurbsCurve curveEllipse = plannarEllipse.ToNurbsCurve();
                            // A slope of 0 is raised to 0.01, so the offset distance passed below
                            // is never zero; the changed value also carries into the next prompt.
                            if (cabochonBS == 0) cabochonBS = 0.01;
                            // The ellipse is offset in the XY plane by the negated slope distance,
                            // e.g. -0.7 with the defaults.
                            Curve[] offsetCurve = curveEllipse.Offset(Plane.WorldXY, -cabochonBS, doc.ModelAbsoluteTolerance, CurveOffsetCornerStyle.None);
                            // The offset curve is moved down by the bottom depth, e.g. to z = -2,
                            // so the wall spans from the seam to the base.
                            offsetCurve[0].Translate(Plane.WorldXY.Normal * (-cabochonB));
                            // A straight loft between the seam ellipse and the lowered offset
                            // curve forms the bottom side wall.
                            Brep[] loft1 = Brep.CreateFromLoft(new Curve[] { curveEllipse, offsetCurve[0] }, Point3d.Unset, Point3d.Unset, LoftType.Straight, false); //loft sets the bottom
                            cabs = Brep.JoinBreps(new[] { loft1[0], topHalf }, doc.ModelAbsoluteTolerance);
                            // Joining the wall to the dome and capping the remaining planar
                            // opening closes the base.
                            cabochon = cabs[0].CapPlanarHoles(doc.ModelAbsoluteTolerance);


                        }

                        // The cabochon is added as a Brep rather than a mesh; its id is what
                        // ApplyMaterial and the final material step use.
                        objId = doc.Objects.AddBrep(cabochon);
                        if (selectedStone!= 0) ApplyMaterial(doc, objId, selectedStone);
                        // The base ellipse is added after the material, still before the prompt,
                        // and deleted with the stone on any answer but Enter.
                        Guid ovalObjId = doc.Objects.AddEllipse(plannarEllipse);
                        doc.Views.Redraw();


                        GetOption cabochonValues = new GetOption();
                        cabochonValues.SetCommandPrompt("Please choose cabochon lenght and width. Press ENTER when done");
                        cabochonValues.AcceptNothing(true);
                        OptionDouble length = new OptionDouble(cabochonL);
                        cabochonValues.AddOptionDouble("Length", ref length);
                        OptionDouble width = new OptionDouble(cabochonW);
                        cabochonValues.AddOptionDouble("Width", ref width);
                        OptionDouble high = new OptionDouble(cabochonH);
                        cabochonValues.AddOptionDouble("Height", ref high);
                        OptionDouble bot = new OptionDouble(cabochonB);
                        cabochonValues.AddOptionDouble("Bottom", ref bot);
                        // The toggle shows "Off" and "On" and starts from the current
                        // straight-bottom setting.
                        OptionToggle strightBottom = new OptionToggle(cabochonS, "Off", "On");
                        cabochonValues.AddOptionToggle("StraightBottom", ref strightBottom);
                        OptionDouble slope = new OptionDouble(cabochonBS);
                        // BottomSlope is only offered while straight bottom is already on, so
                        // switching it on shows the slope option on the next pass. When it is
                        // hidden, the read-back below returns the unchanged value.
                        if (cabochonS)
                        {
                            cabochonValues.AddOptionDouble("BottomSlope", ref slope);
                        }


                        // All six values, including the toggle, are read back after the single
                        // Get.
                        GetResult rslt12 = cabochonValues.Get();
                        cabochonL = length.CurrentValue;
                        cabochonW = width.CurrentValue;
                        cabochonH = high.CurrentValue;
                        cabochonB = bot.CurrentValue;
                        cabochonS = strightBottom.CurrentValue;
                        cabochonBS = slope.CurrentValue;


                        if (rslt12 == GetResult.Nothing)
                        {
                            break;
                        }
                        else
                        {
                            doc.Objects.Delete(objId, false);
                            doc.Objects.Delete(ovalObjId, false);
                            if (rslt12 == GetResult.Cancel) { break; }
                            
                        }

                    }
                    break;

                case 14:

                    while (true)
                    {
                        // Sphere and circle both use half the diameter: the default 10 gives
                        // radius 5.
                        var mySphere = new Sphere(Point3d.Origin, pearlD / 2);
                        var myCircle = new Circle(Point3d.Origin, pearlD / 2);
                        // The pearl is added as a sphere object, and its id goes to the material
                        // step like the other cuts.
                        objId = doc.Objects.AddSphere(mySphere);
                        Guid circleId = doc.Objects.AddCircle(myCircle);

                        if (selectedStone != 0)
                            ApplyMaterial(doc, objId, selectedStone);

                        // As for the other cuts, the preview is drawn before the user is asked.
                        doc.Views.Redraw();
                        GetOption pearlValues = new GetOption();
                        pearlValues.SetCommandPrompt("Please choose pearl diameter. Press ENTER when done");
                        pearlValues.AcceptNothing(true);
                        OptionDouble diameter = new OptionDouble(pearlD);
                        pearlValues.AddOptionDouble("Diameter", ref diameter);

                        GetResult rslt13 = pearlValues.Get();
                        // The new diameter takes effect on the next pass.
                        pearlD = diameter.CurrentValue;


                        if (rslt13 == GetResult.Nothing)
                        {
                            break;
                        }
                        else
                        {
                            doc.Objects.Delete(objId, false);
                            doc.Objects.Delete(circleId, false);
                            if (rslt13 == GetResult.Cancel) { break; }
                            
                        }
                    }


                    break;

            }
            // For selectedStone 0 ("None") no material is made or applied, as in the editing loops.
            Mat getMat = new Mat();
            // The material for the chosen stone is looked up again, now for the object left by the
            // editing loop.
            RenderMaterial myMat = getMat.FindMaterial(doc, 2, selectedStone, false);  //searches the materialtable for existing ones

            // A new mineral is only created and added when none was found and a stone other than
            // "None" is chosen.
            if (myMat == null && selectedStone != 0)
            {
                myMat = getMat.CreateMineral(doc, selectedStone);   //if it doesn't exist create a new one
                doc.RenderMaterials.Add(myMat);
            }


            // objId holds the id from the last pass of the editing loop; the null check skips the
            // material step when no object is found.
            RhinoObject rhinoObj = doc.Objects.FindId(objId);
            if (rhinoObj != null && selectedStone != 0)
            {
                // The found or created material replaces whatever render material the object had.
                rhinoObj.RenderMaterial = myMat;
                rhinoObj.CommitChanges();
                // The user strings are set after that CommitChanges, so they are committed again.
                rhinoObj.Attributes.SetUserString("material", myMat.Name);
                rhinoObj.Attributes.SetUserString("type", "stone");
                rhinoObj.CommitChanges();
            }

            // A final redraw shows the committed material.
            doc.Views.Redraw();


            // Success is returned for every finished switch, also when the size prompt was
            // cancelled.
            return Result.Success;
        }
    }
}
