/*
 * Checks PJ_VProng, which draws two section curves and a rail and sweeps a closed prong between
 * the sections along the rail. It also checks that moving a section rebuilds the prong through
 * history, and that a rail with no length gives Failure.
 */
using System.Linq;
using Xunit;

namespace PJ.Tests
{
    public class VProngTests
    {
        static readonly string[] VProng = { "PJ_VProng" };

        /// <summary>
        /// The first section is drawn from two points at z 5 and the second at z 0; Bend=0.5 is set
        /// before the second section.
        /// </summary>
        static readonly string[] Example = { "PJ_VProng", "No", "0,0,5", "1.45,0,5", "Bend=0.5", "2,0,0", "2.725,0,0" };

        static void AssertBox(Listed o, double x0, double y0, double z0, double x1, double y1, double z1, double tol = 0.01)
        {
            Assert.Equal(x0, o.Min[0], tol); Assert.Equal(y0, o.Min[1], tol); Assert.Equal(z0, o.Min[2], tol);
            Assert.Equal(x1, o.Max[0], tol); Assert.Equal(y1, o.Max[1], tol); Assert.Equal(z1, o.Max[2], tol);
        }

        [Fact]
        public void ProngIsSweptBetweenTheTwoSectionsAlongTheRail()
        {
            var run = HostRun.Start(VProng, Example);

            Assert.Equal(new[] { "Success" }, run.Results("PJ_VProng"));
            Assert.Equal(4, run.Objects.Count);
            var (first, rail, second, prong) = (run.Objects[0], run.Objects[1], run.Objects[2], run.Objects[3]);
            Assert.StartsWith("curve, closed", first.Description);
            // The section from (0,0,5) to (1.45,0,5) is 2 wide in Y.
            AssertBox(first, 0, -1, 5, 1.45, 1, 5);
            Assert.StartsWith("curve, open", rail.Description);
            // The rail runs from the first section's start (0,0,5) to the second's (2,0,0).
            AssertBox(rail, 0, 0, 0, 2, 0, 5);
            Assert.StartsWith("curve, closed", second.Description);
            // The second section, 0.725 long, is 1 wide in Y.
            AssertBox(second, 2, -0.5, 0, 2.725, 0.5, 0);
            Assert.StartsWith("brep, closed", prong.Description);
            AssertBox(prong, 0, -1, 0, 2.725, 1, 5, 0.05);
        }

        [Fact]
        public void MovingTheFirstSectionRebuildsTheProngThroughItsHistory()
        {
            var run = HostRun.Start(VProng, Example.Append("Move #1 0,0,1").ToArray());

            var (first, prong) = (run.Objects[0], run.Objects[3]);
            // Object numbers stay 1 to 4, so the prong is rebuilt in place and not added as a new
            // object.
            Assert.Equal(new[] { 1, 2, 3, 4 }, run.Objects.Select(o => o.Number));
            AssertBox(first, 0, -1, 6, 1.45, 1, 6);
            Assert.StartsWith("brep, closed", prong.Description);
            // The prong's top now follows the moved section up to z 6.
            AssertBox(prong, 0, -1, 0, 2.725, 1, 6, 0.05);
        }

        [Fact]
        public void EndPointOnTheStartPointEndsWithFailure()
        {
            // The rail has no length, so the sweep gives no prong.
            var run = HostRun.Start(VProng, "PJ_VProng", "No", "0,0,5", "1.45,0,5", "0,0,5", "0.725,0,5");

            Assert.Equal(new[] { "Failure" }, run.Results("PJ_VProng"));
            Assert.DoesNotContain(run.Objects, o => o.Description.StartsWith("brep"));
        }
    }
}
