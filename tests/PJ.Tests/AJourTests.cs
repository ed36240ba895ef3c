/*
 * Runs PJ_AJour in the host on a drawing of a plane surface, two stones and a closed rectangle. It
 * answers the first prompt with No and then picks objects by number. The tests check the pyramid
 * cutters put on the AJour Cutters layer, a refused pick that includes the outline, and a failing
 * zero border size.
 */
using System.Linq;
using Xunit;

namespace PJ.Tests
{
    public class AJourTests
    {
        /// <summary>
        /// Objects are numbered in drawing order: #1 is the 20 by 20 surface, and #2 and #3 are
        /// circles of radius 0.5 at x=0 and x=1.2, lifted to z=0.2, so 0.2 lies between them. #4 is
        /// the rectangle from (-3,-3) to (4.2,3).
        /// </summary>
        static readonly string[] Drawing =
        {
            "PlaneSrf -10,-10,0 10,10,0", "Circle 0,0,0.2 0.5", "Circle 1.2,0,0.2 0.5",
            "Polyline -3,-3,0 4.2,-3,0 4.2,3,0 -3,3,0 -3,-3,0"
        };

        [Fact]
        public void OnePyramidCutterUnderEachStoneInOneGroup()
        {
            // The last, empty line is an Enter that accepts the options as they stand.
            var run = HostRun.Start(new[] { "PJ_VoronoiTest" }, Drawing.Concat(new[] { "PJ_AJour", "No", "#2 #3", "#1", "#4", "" }).ToArray());

            Assert.Equal(new[] { "Success" }, run.Results("PJ_AJour"));
            // Ordering by least x puts the cutter under the circle at x=0 first and the one under
            // x=1.2 second.
            var cutters = run.Objects.Where(o => o.Layer == "AJour Cutters").OrderBy(o => o.Min[0]).ToList();
            Assert.Equal(2, cutters.Count);
            Assert.All(cutters, c => Assert.StartsWith("brep, closed", c.Description));
            Assert.All(cutters, c => Assert.EndsWith("| group 0", c.Line));
            Assert.All(cutters, c => Assert.Equal(0, c.Min[2], 3));
            Assert.All(cutters, c => Assert.Equal(1.2, c.Max[2], 3));
            Assert.InRange(cutters[0].Min[0], -0.9, -0.6);
            Assert.InRange(cutters[0].Max[0], 0.5, 0.7);
            // The two cutters meet near x=0.6, midway between the stone centres 0 and 1.2, so one
            // ends and the other starts inside 0.5 to 0.7.
            Assert.InRange(cutters[1].Min[0], 0.5, 0.7);
            Assert.InRange(cutters[1].Max[0], 1.8, 2.1);
        }

        [Fact]
        public void OutlinePickedAmongTheStonesIsRefused()
        {
            var run = HostRun.Start(new[] { "PJ_VoronoiTest" }, Drawing.Concat(new[] { "PJ_AJour", "No", "#2 #4" }).ToArray());

            Assert.Contains("Only select circles!", run.Output);
            Assert.Equal(new[] { "Failure" }, run.Results("PJ_AJour"));
            // Only the four drawn objects are left: the refused pick adds nothing.
            Assert.Equal(4, run.Objects.Count);
        }

        // Cones of border size 0 give no union: Failure, and the previous pass's cutters are gone.
        [Fact]
        public void ZeroBorderSizeFailsWithoutCutters()
        {
            var run = HostRun.Start(new[] { "PJ_VoronoiTest" }, Drawing.Concat(new[] { "PJ_AJour", "No", "#2 #3", "#1", "#4", "BorderCuttersSize=0" }).ToArray());

            Assert.Equal(new[] { "Failure" }, run.Results("PJ_AJour"));
            // All that is left is the drawing's four objects.
            Assert.Equal(4, run.Objects.Count);
        }
    }
}
