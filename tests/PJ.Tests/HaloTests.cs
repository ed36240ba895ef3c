using System;
using System.Linq;
using Xunit;

namespace PJ.Tests
{
    public class HaloTests
    {
        // An outline of radius 3 with its centre at z = top. The halo body (from radius 3.2 to 5,
        // under top - 0.2), 4 prongs and the brilliant circles of radius 0.6, grouped, stay.
        [Theory]
        [InlineData(0, 8, "Polyline 0,0,0 5,0,0", "PJ_Halo", "No", "#2", "#1", "BrilliantCount=8")]
        [InlineData(0, 4, "PJ_Halo", "No", "#1", "Type=Angular")]
        [InlineData(12, 4, "PJ_Halo", "No", "#1", "Type=Full")]
        public void EnterKeepsHaloProngsAndGroupedCircles(double top, int circles, params string[] typed)
        {
            var lines = new[] { $"Circle 0,0,{top} 3" }.Concat(typed).Append("").ToArray();
            var run = HostRun.Start(new[] { "PJ_Halo" }, lines);

            Assert.Equal(new[] { "Success" }, run.Results("PJ_Halo"));
            if (typed[0].StartsWith("Polyline"))
            {
                Assert.Contains("[Warning!] Pick a single, closed and planar curve.", run.Output);
                Assert.Equal(2, run.Output.Split("Pick closed, single and planar curve for halo").Length - 1);
            }

            var breps = run.Objects.Where(o => o.Description.StartsWith("brep")).ToList();
            Assert.Equal(5, breps.Count);
            var body = breps[0];
            Assert.Equal(-5, body.Min[0], 0.05);
            Assert.Equal(5, body.Max[1], 0.05);
            Assert.Equal(top - 0.2, body.Max[2], 0.05);
            Assert.InRange(body.Min[2], top - 5, top - 1.5);

            // Prongs from the outline down the prong depth of 5 (round caps 0.6 and 0.4).
            Assert.All(breps.Skip(1), p =>
            {
                Assert.Equal(top + 0.6, p.Max[2], 0.05);
                Assert.Equal(top - 5.4, p.Min[2], 0.05);
            });

            var rings = run.Objects.Where(o => o.Description.StartsWith("curve, closed") && o.Line.Contains("group 1")).ToList();
            Assert.Equal(circles, rings.Count);
            Assert.All(rings, r =>
            {
                Assert.EndsWith("length 3.77", r.Description);
                double cx = (r.Min[0] + r.Max[0]) / 2, cy = (r.Min[1] + r.Max[1]) / 2;
                Assert.InRange(Math.Sqrt(cx * cx + cy * cy), 3.2, 5);
                Assert.InRange(r.Max[2], top - 0.4, top - 0.2);
            });
        }

        // An inward horizontal offset past the outline's centre gives no curve: Failure, nothing added.
        [Fact]
        public void HorizontalOffsetPastTheCentreFails()
        {
            var run = HostRun.Start(new[] { "PJ_Halo" }, "Circle 0,0,0 3", "PJ_Halo", "No", "#1", "HorizontalOffset=-4");

            Assert.Equal(new[] { "Failure" }, run.Results("PJ_Halo"));
            Assert.Single(run.Objects);
        }
    }
}
