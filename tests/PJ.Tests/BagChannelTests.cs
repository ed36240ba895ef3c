/*
 * Runs PJ_BagChannel on a 20 by 10 surface (#1) and two rails along y=4 and y=6, from x=2 to x=18
 * (#2, #3). It picks #1 and then the rails, and asks for eight baguettes. It then checks the
 * frame, a channel cut between the rails and the eight stones laid along it.
 */
using System.Linq;
using Xunit;

namespace PJ.Tests
{
    public class BagChannelTests
    {
        [Theory]
        [InlineData("Polyline 2,6,0 18,6,0")]
        [InlineData("Polyline 18,6,0 2,6,0")]   // drawn backwards: the command turns it round
        public void ChannelBetweenTheRailsFilledWithEightBaguettes(string secondRail)
        {
            var run = HostRun.Start(new[] { "PJ_BagChannel" },
                "PlaneSrf 0,0,0 20,10,0", "Polyline 2,4,0 18,4,0", secondRail,
                "PJ_BagChannel", "No", "#1", "#2 #3", "NumberOfBaguettes=8", "");

            Assert.Equal(new[] { "Success" }, run.Results("PJ_BagChannel"));
            // Surface #1 is gone: the frame with its extent, on Default, is a new object.
            Assert.DoesNotContain(run.Objects, o => o.Number == 1);
            // Leaving out curves drops the rails, so only the frame and then the channel remain.
            var onDefault = run.Objects.Where(o => o.Layer == "Default" && !o.Description.StartsWith("curve")).ToList();
            Assert.Equal(2, onDefault.Count);
            var frame = onDefault[0];
            Assert.Equal(new double[] { 0, 0, 0, 20, 10, 0 }, frame.Min.Concat(frame.Max));
            var channel = onDefault[1];
            // The channel spans the rails, 2 to 18 in x and 4 to 6 in y, and goes 0.8 below the
            // surface.
            Assert.Equal(new double[] { 2, 4, -0.8, 18, 6, 0 }, channel.Min.Concat(channel.Max));
            var stones = run.Objects.Where(o => o.Layer == "Baguette").ToList();
            Assert.Equal(8, stones.Count);
            for (int i = 0; i < 8; i++)
            {
                Assert.StartsWith("brep, closed", stones[i].Description);
                // The channel is 16 long, so 8 stones give 2 each: stone i runs from 2+2i to 4+2i,
                // and the last, i=7, runs from 16 to 18.
                Assert.Equal(2 + 2 * i, stones[i].Min[0], 2);
                Assert.Equal(4 + 2 * i, stones[i].Max[0], 2);
                Assert.Equal(4, stones[i].Min[1], 2);
                Assert.Equal(6, stones[i].Max[1], 2);
            }
        }
    }
}
