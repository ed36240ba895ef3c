using Xunit;

namespace PJ.Tests
{
    public class SimpleGemTests
    {
        [Fact]
        public void CircleGivesOneStoneAndTheOpenLineIsLeftOut()
        {
            var run = HostRun.Start(new[] { "PJ_SimpleGem" },
                "Circle 0,0,0 3", "Polyline 10,0,0 15,0,0", "PJ_SimpleGem", "No", "#1 #2", "Table=57", "");

            Assert.Contains("Some curve(s) excluded because not closed and/or planar.", run.Output);
            Assert.Equal(new[] { "Success" }, run.Results("PJ_SimpleGem"));
            Assert.Equal(3, run.Objects.Count);
            var gem = run.Objects[2];
            Assert.Contains("brep, closed", gem.Line);
            Assert.Contains("type=stonesimple", gem.Line);
            // Printed to 3 decimals. Girdle radius 3 at z 0, table at z 0.96 (crown 16 %), culet at z -2.58 (pavilion 43 %).
            Assert.Equal(new[] { -3.0, -3, -2.58 }, gem.Min);
            Assert.Equal(new[] { 3.0, 3, 0.96 }, gem.Max);
        }

        [Fact]
        public void OutlineTooThinForTheTableGetsNoStone()
        {
            // The 10 x 1 rectangle's table offset passes its middle; the circle still gets its stone.
            var run = HostRun.Start(new[] { "PJ_SimpleGem" },
                "Polyline 0,0,0 10,0,0 10,1,0 0,1,0 0,0,0", "Circle 20,0,0 3", "PJ_SimpleGem", "No", "#1 #2", "");

            Assert.Equal(new[] { "Success" }, run.Results("PJ_SimpleGem"));
            Assert.Equal(3, run.Objects.Count);
            Assert.Equal(new[] { 17.0, -3, -2.58 }, run.Objects[2].Min);
        }
    }
}
