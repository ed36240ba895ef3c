using System;
using System.Linq;
using Xunit;

namespace PJ.Tests
{
    public class ProngSettingTests
    {
        // A typed diameter of 6 gives an outline of radius 3 on world XY. The Round example has its
        // two pipe rails; the other types have their cut band, the same two rings in z.
        [Theory]
        [InlineData("ProngNumber=6", 6, 3.45, 2.49)]
        [InlineData("Type=Round_Angular", 4, 3.0, 2.48)]
        [InlineData("Type=Angular", 4, 3.0, 2.48)]
        public void EnterKeepsRailsAndEvenlySpacedProngs(string option, int prongs, double middleReach, double bottomReach)
        {
            var run = HostRun.Start(new[] { "PJ_ProngSetting" }, "PJ_ProngSetting", "No", "6", option, "");

            Assert.Equal(new[] { "Success" }, run.Results("PJ_ProngSetting"));
            Assert.Equal(2 + prongs, run.Objects.Count);
            Assert.All(run.Objects, o => Assert.StartsWith("brep, closed", o.Description));

            // Middle rail ring at z -2 (upper part of the band from z -1.25), bottom one at z -5.
            var middle = run.Objects[0];
            var bottom = run.Objects[1];
            Assert.Equal(middleReach, middle.Max[0], 0.05);
            Assert.Equal(-middleReach, middle.Min[1], 0.05);
            Assert.Equal(-1.25, middle.Max[2], 0.05);
            Assert.InRange(middle.Min[2], -2.85, -2.7);
            Assert.Equal(bottomReach, bottom.Max[0], 0.05);
            Assert.Equal(-5.6, bottom.Min[2], 0.05);
            Assert.InRange(bottom.Max[2], -4.45, -4.35);

            // Prongs from the outline at z 0 down to z -5 (and their caps), evenly round the axis.
            var prongBreps = run.Objects.Skip(2).ToList();
            Assert.All(prongBreps, p =>
            {
                Assert.Equal(-5.4, p.Min[2], 0.05);
                Assert.InRange(p.Max[2], -0.05, 0.65);
            });
            var angles = prongBreps.Select(p => Math.Atan2(p.Min[1] + p.Max[1], p.Min[0] + p.Max[0]) * 180 / Math.PI)
                .Select(a => (a + 360) % 360).OrderBy(a => a).ToList();
            for (int i = 0; i < prongs; i++)
                Assert.Equal(180.0 / prongs + 360.0 * i / prongs, angles[i], 1.0);

            if (prongs == 6)
            {
                // The prong on +Y: from radius 3.4 at z 0 to 2.1 at z -5, tube radius 0.6 then 0.4.
                var onY = prongBreps.Single(p => p.Min[0] < 0 && p.Max[0] > 0 && p.Min[1] > 0);
                Assert.Equal(4.0, onY.Max[1], 0.05);
                Assert.Equal(1.7, onY.Min[1], 0.05);
                Assert.Equal(0.6, onY.Max[2], 0.05);
            }
        }

        [Fact]
        public void OutlineTooSmallForTheBandEndsWithFailure()
        {
            // Radius 1: the band's inward offset by the middle rail diameter 1.5 has no curve.
            var run = HostRun.Start(new[] { "PJ_ProngSetting" }, "PJ_ProngSetting", "No", "2", "Type=Round_Angular", "");

            Assert.Equal(new[] { "Failure" }, run.Results("PJ_ProngSetting"));
            Assert.Empty(run.Objects);
        }

        [Fact]
        public void AngularWithNoProngsKeepsTheBand()
        {
            // No prongs to intersect with the shell: the intersection gives null and only the band is left.
            var run = HostRun.Start(new[] { "PJ_ProngSetting" }, "PJ_ProngSetting", "No", "6", "Type=Angular", "ProngNumber=0", "");

            Assert.Equal(new[] { "Success" }, run.Results("PJ_ProngSetting"));
            Assert.Equal(2, run.Objects.Count);
        }
    }
}
