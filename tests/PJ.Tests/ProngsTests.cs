/*
 * Checks that PJ_Prongs places equal prongs in one group, evenly round a picked circle or at
 * points picked on a surface. It also checks that a run with nothing picked ends in Failure and
 * adds no object.
 */
using System;
using System.Linq;
using Xunit;

namespace PJ.Tests
{
    public class ProngsTests
    {
        static readonly string[] Prongs = { "PJ_Prongs" };

        // A prong of diameter 0.9 from z -0.2 to 0.5, plus round caps of radius 0.45.
        static void AssertProng(Listed prong, double x, double y)
        {
            // The centre is read as the midpoint of the bounding box on each axis.
            Assert.Equal(x, (prong.Min[0] + prong.Max[0]) / 2, 2);
            Assert.Equal(y, (prong.Min[1] + prong.Max[1]) / 2, 2);
            Assert.Equal(0.9, prong.SizeX, 2);
            // -0.65 is -0.2 less the cap radius 0.45, and 0.95 is 0.5 plus 0.45.
            Assert.Equal(-0.65, prong.Min[2], 2);
            Assert.Equal(0.95, prong.Max[2], 2);
            Assert.Contains("| group 0", prong.Line);
        }

        [Theory]
        [InlineData(4, new string[0])]
        [InlineData(6, new[] { "NumberOfProngs=6" })]
        public void ProngsStandEvenlyOnACircle(int count, string[] options)
        {
            // The circle of radius 3 is object #1, and any option lines go before the closing
            // empty line.
            var lines = new[] { "Circle 0,0,0 3", "PJ_Prongs", "No", "", "#1" }.Concat(options).Append("").ToArray();
            var run = HostRun.Start(Prongs, lines);

            Assert.Equal(new[] { "Success" }, run.Results("PJ_Prongs"));
            var prongs = run.Objects.Where(o => o.Description.StartsWith("brep")).ToList();
            Assert.Equal(count, prongs.Count);
            for (int i = 0; i < count; i++)
            {
                // Prongs start at angle 0 and step by 360/count; with 4 they stand at (3,0),
                // (0,3), (-3,0) and (0,-3).
                double a = 2 * Math.PI * i / count;
                AssertProng(prongs[i], 3 * Math.Cos(a), 3 * Math.Sin(a));
            }
        }

        [Fact]
        public void ProngsStandOnASurfaceAtThePickedPoints()
        {
            var run = HostRun.Start(Prongs, "PlaneSrf -5,-5,0 5,5,0", "PJ_Prongs", "No", "#1", "", "1,1,0", "-2,3,0", "");

            Assert.Equal(new[] { "Success" }, run.Results("PJ_Prongs"));
            var prongs = run.Objects.Where(o => o.Description.StartsWith("brep")).ToList();
            Assert.Equal(2, prongs.Count);
            AssertProng(prongs[0], 1, 1);
            AssertProng(prongs[1], -2, 3);

            // A new run with no objects, where Enter is pressed at once.
            var none = HostRun.Start(Prongs, "PJ_Prongs", "No", "", "");
            Assert.Equal(new[] { "Failure" }, none.Results("PJ_Prongs"));
            Assert.Empty(none.Objects);
        }
    }
}
