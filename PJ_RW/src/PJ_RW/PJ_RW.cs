/*
 * Rhino command that asks again and again for a ring size, turns it into a radius in millimetres
 * using the chosen unit option, and adds a circle on the world ZX plane centred at the origin,
 * optionally with two offset curves. It first calls the license check in PJ_Settings and cancels
 * if that returns false. Each accepted number selects or creates a layer named after the size and
 * makes it current, so circles of one size share a layer. Option picks only update local state
 * used by the next number, and pressing Enter ends the loop and redraws the views.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System.Drawing;
using static PJ_Settings.Check;

namespace PJ_RW
{
    public class PJ_RW : Command
    {
        public PJ_RW()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            Instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static PJ_RW Instance { get; private set; }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName => "PJ_RW";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // A false result from the license check ends the command as cancelled before any
            // prompt is shown.
            if (!PJ_Settings.Check.Run()) return Result.Cancel;

            //Data for construct
            var unitType = new[] { "Circumference_mm", "Diameter_mm", "North_America", "No." };
            // Index into unitType, starting at Circumference_mm; it changes only when the UnitType
            // list option is picked.
            var unitTypeIndex = 0;
            var updaterRadius = 1.0;

            // These option objects are bound by ref below, so Rhino writes user edits into them;
            // their values are copied into the plain locals only on an option result.
            var  ro_offset1 = new OptionDouble(1.2);
            var  ro_offset2 = new OptionDouble(2.0);
            var ro_toggle = new OptionToggle(false, "No", "Yes");

            bool addOffset = false;
            double offset1 = 1.2;
            double offset2 = 2.0;

            GetNumber get_number = new GetNumber();
            get_number.SetCommandPrompt("Please specify ring-size");
            get_number.AcceptNumber(true, false); // no zero

            var list_option_index = get_number.AddOptionList("UnitType", unitType, unitTypeIndex);
            get_number.AddOptionToggle("AddOffsetCurves", ref ro_toggle);
            get_number.AddOptionDouble("Offset1", ref ro_offset1);
            get_number.AddOptionDouble("Offset2", ref ro_offset2);

            get_number.AcceptEnterWhenDone(true);

            while (true)
            {
                var get_rc = get_number.Get();
                // Escape or cancel returns that result at once and skips the final redraw.
                if (get_number.CommandResult() != Result.Success)
                    return get_number.CommandResult();

                if (get_rc == GetResult.Number)
                {
                    var inputNumber = get_number.Number();

                    // Worked values: circumference 54 gives 54/(2π) ≈ 8.59; diameter 17.2 gives
                    // 8.6; North America 7 gives (5.6896 + 11.63)/2 ≈ 8.66; No. 14 gives (14 +
                    // 40)/(2π) ≈ 8.59.
                    if (unitTypeIndex == 0)
                        updaterRadius = inputNumber / (2*Math.PI); //mm
                    else if (unitTypeIndex == 1)
                        updaterRadius = inputNumber / 2; // mm
                    else if (unitTypeIndex == 2)
                        updaterRadius = (0.8128 * inputNumber + 11.63)/2; // North American size, in mm
                    else if (unitTypeIndex == 3)
                        updaterRadius = (inputNumber + 40) / (2 * Math.PI); // EU size

                    // create circle
                    Circle circle = new Circle(Plane.WorldZX, Point3d.Origin, updaterRadius);
                    NurbsCurve nurbsCircle = circle.ToNurbsCurve();
                    int layerIndex = 0;
                    // The name uses the double's default ToString, so 17 and 17.0 both give RW17,
                    // while 17.5 gives RW17.5 with the current culture's decimal separator.
                    var layer = doc.Layers.FindName("RW" + inputNumber.ToString());
                    if (layer is not null)
                        layerIndex = layer.Index;

                    if (layer == null)
                        layerIndex = doc.Layers.Add("RW" + inputNumber.ToString(), Color.DarkBlue);
                    // The layer is made current before any curve is added, so the offsets and the
                    // circle all land on it.
                    doc.Layers.SetCurrentLayerIndex(layerIndex, true);

                    if (addOffset)
                    {
                        // Only the first curve that Offset returns is added, and nothing is added
                        // when it returns null.
                        Curve[] offsetCurve1 = nurbsCircle.Offset(Plane.WorldZX, offset1, doc.ModelAbsoluteTolerance, CurveOffsetCornerStyle.None);
                        if (offsetCurve1 != null) doc.Objects.AddCurve(offsetCurve1[0]);

                        Curve[] offsetCurve2 = nurbsCircle.Offset(Plane.WorldZX, offset2, doc.ModelAbsoluteTolerance, CurveOffsetCornerStyle.None);
                        if (offsetCurve2 != null) doc.Objects.AddCurve(offsetCurve2[0]);
                    }
                    doc.Objects.AddCurve(nurbsCircle);
                    continue;
                }
                else if (get_rc == GetResult.Option)
                {
                    if (get_number.OptionIndex() == list_option_index)
                    {
                        // Only the list option needs its index read here; the toggle and the
                        // doubles are read from their bound objects just below.
                        unitTypeIndex = get_number.Option().CurrentListOptionIndex;
                    }

                    addOffset = ro_toggle.CurrentValue;
                    offset1 = ro_offset1.CurrentValue;
                    offset2 = ro_offset2.CurrentValue;

                    continue;
                }

                // Enter, which ends the prompt with no number, and any other result leave the
                // loop.
                break;
            }


            doc.Views.Redraw();

            return Result.Success;

        }
    }
}
