/*
 * Checks PJ_InterpoCrvOnPoly by running it in a host on scripted input and reading back the listed
 * objects. Each run draws a curve through picked points on a box top or a PJ_GemMaker mesh, then
 * checks its degree, control point count and bounding box. One test checks that a chosen degree
 * carries into a later run.
 */
using System.Linq;
using Xunit;

namespace PJ.Tests
{
    public class InterpoCrvOnPolyTests
    {
        [Theory]
        [InlineData("6,2,2")]                     // the four points as they should be
        [InlineData("6,2,2", "8,8,2", "Undo")]    // a wrong point, then Undo drops it
        public void CurveThroughPointsOnTheBoxTop(params string[] middle)
        {
            // For the first case the points are 1,1,2, 3,4,2, 6,2,2 and 9,5,2, and the empty line
            // ends the picking.
            var lines = new[] { "Box 0,0,0 10,10,2", "PJ_InterpoCrvOnPoly", "No", "#1", "Points=20", "1,1,2", "3,4,2" }
                .Concat(middle).Concat(new[] { "9,5,2", "" }).ToArray();
            var run = HostRun.Start(new[] { "PJ_InterpoCrvOnPoly" }, lines);

            // Objects[0] is the box and Objects[1] the new curve.
            Assert.Equal(new[] { "Success" }, run.Results("PJ_InterpoCrvOnPoly"));
            Assert.Equal(2, run.Objects.Count);
            var curve = run.Objects[1];
            Assert.StartsWith("curve, open, degree 3, 20 control points", curve.Description);
            // The corners match the first and last picked points, and z stays at 2 on both
            // corners, the box's top face.
            Assert.Equal(new[] { 1.0, 1, 2 }, curve.Min);
            Assert.Equal(new[] { 9.0, 5, 2 }, curve.Max);
        }

        [Fact]
        public void CurveOnAGemMakerStoneMesh()
        {
            var run = HostRun.Start(new[] { "PJ_GemMaker", "PJ_InterpoCrvOnPoly" },
                "PJ_GemMaker", "No", "", "Diameter=10", "",
                "PJ_InterpoCrvOnPoly", "No", "#3", "-4,0,1", "0,-4,1", "4,0,1", "0,4,1", "");

            Assert.Equal(new[] { "Success" }, run.Results("PJ_InterpoCrvOnPoly"));
            Assert.StartsWith("mesh, closed", run.Objects[0].Description);
            var curve = run.Objects.Last();
            Assert.Equal(3, run.Objects.Count);
            // With no Points option given, the curve has 50 control points instead of 20.
            Assert.StartsWith("curve, open, degree 3, 50 control points", curve.Description);
            // pulled onto the crown, between the girdle (z=0) and the table (z=1.6), from about (-4,0,1)
            Assert.InRange(curve.Min[0], -4.0, -3.9);
            Assert.InRange(curve.Min[2], 0.9, 1.6);
            Assert.InRange(curve.Max[2], 1.0, 1.65);
        }

        [Fact]
        public void ChosenDegreeHoldsForThreePointsAndLaterRuns()
        {
            // The second run has no "No" line, so the script assumes that prompt comes only once,
            // and it sets no Degree.
            var run = HostRun.Start(new[] { "PJ_InterpoCrvOnPoly" }, "Box 0,0,0 10,10,2",
                "PJ_InterpoCrvOnPoly", "No", "#1", "Degree=1", "1,1,2", "3,4,2", "6,2,2", "",
                "PJ_InterpoCrvOnPoly", "#1", "1,1,2", "3,4,2", "6,2,2", "9,5,2", "");

            Assert.Equal(new[] { "Success", "Success" }, run.Results("PJ_InterpoCrvOnPoly"));
            Assert.StartsWith("curve, open, degree 1", run.Objects[1].Description);
            // The curve from the second run is also degree 1, so Degree=1 from the first run is
            // kept.
            Assert.StartsWith("curve, open, degree 1", run.Objects[2].Description);
        }
    }
}
