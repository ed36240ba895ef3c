/*
 * Runs PJ_Bezel with a typed diameter and with a picked polyline. Each checks the wall and rim
 * bodies' bounding boxes, within 0.02, against worked extents. A third run shows that a diameter
 * too small for the wall fails.
 */
using Xunit;

namespace PJ.Tests
{
    public class BezelTests
    {
        static void Near(double[] expected, double[] actual)
        {
            for (int i = 0; i < 3; i++) Assert.InRange(actual[i], expected[i] - 0.02, expected[i] + 0.02);
        }

        [Fact]
        public void RoundBezelOfDiameter6GivesRimAndHollowWall()
        {
            // With no drawing, "6" is typed at the prompt, and the option BezelSlope is named
            // before Enter.
            var run = HostRun.Start(new[] { "PJ_Bezel" }, "PJ_Bezel", "No", "6", "BezelSlope", "");

            Assert.Equal(new[] { "Success" }, run.Results("PJ_Bezel"));
            Assert.Equal(2, run.Objects.Count);
            var wall = run.Objects[0];
            var rim = run.Objects[1];
            // Diameter 6 is radius 3. The wall reaches 0.8 further, to 3.8, and goes from z=-5 up
            // to 0. The rim sits on top, from 0 to 0.7.
            Near(new[] { -3.8, -3.8, -5 }, wall.Min);
            Near(new[] { 3.8, 3.8, 0 }, wall.Max);
            // Outer and inner wall faces with both rings: the outer body minus the inner cutter.
            Assert.Contains("brep, closed, 4 faces", wall.Line);
            Near(new[] { -3.8, -3.8, 0 }, rim.Min);
            Near(new[] { 3.8, 3.8, 0.7 }, rim.Max);
        }

        [Fact]
        public void OpenCurveIsRefusedThenClosedPolylineBuilds()
        {
            // #1 is a closed 6 by 4 rectangle and #2 an open polyline. Picking #2 first gives the
            // warning, and #1 is then taken.
            var run = HostRun.Start(new[] { "PJ_Bezel" },
                "Polyline 0,0,0 6,0,0 6,4,0 0,4,0 0,0,0", "Polyline 10,0,0 15,0,0 15,5,0",
                "PJ_Bezel", "No", "#2", "#1", "BezelSlope", "");

            Assert.Contains("Pick a closed and planar curve.", run.Output);
            Assert.Equal(new[] { "Success" }, run.Results("PJ_Bezel"));
            // Four objects: the two polylines, then the wall (index 2) and the rim (index 3).
            Assert.Equal(4, run.Objects.Count);
            // The rectangle's 0..6 by 0..4 grows by the same 0.8 on every side as in the round
            // case.
            Near(new[] { -0.8, -0.8, -5 }, run.Objects[2].Min);
            Near(new[] { 6.8, 4.8, 0 }, run.Objects[2].Max);
            Near(new[] { -0.8, -0.8, 0 }, run.Objects[3].Min);
            Near(new[] { 6.8, 4.8, 0.7 }, run.Objects[3].Max);
        }

        [Fact]
        public void DiameterTooSmallForTheWallEndsWithFailure()
        {
            // Radius 0.3: the wall's inward offset by 0.4 has no curve.
            var run = HostRun.Start(new[] { "PJ_Bezel" }, "PJ_Bezel", "No", "0.6", "");

            Assert.Equal(new[] { "Failure" }, run.Results("PJ_Bezel"));
            // Nothing was drawn, and the failing command leaves nothing behind.
            Assert.Empty(run.Objects);
        }
    }
}
