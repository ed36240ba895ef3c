using System.Linq;
using Xunit;

namespace PJ.Tests
{
    public class HingeTests
    {
        static readonly string[] Hinge = { "PJ_Hinge" };

        static HostRun Run(params string[] rest) =>
            HostRun.Start(Hinge, new[] { "Box -5,-0.5,-3 5,0.5,3", "PJ_Hinge", "No", "-1,0,0", "1,0,0", "4", "1" }.Concat(rest).ToArray());

        [Fact]
        public void HingeReplacesTheBoxWithTwoLeaves()
        {
            var run = Run("0.3", "#1");

            Assert.Equal(new[] { "Success" }, run.Results("PJ_Hinge"));
            // the box (#1) and the three cylinders (#2-#4) are gone; the leaves fill the box's place
            Assert.Equal(new[] { 5, 6 }, run.Objects.Select(o => o.Number));
            var (green, gray) = (run.Objects[0], run.Objects[1]);
            Assert.Contains("colour DarkSeaGreen", green.Line);
            Assert.Contains("colour Gray", gray.Line);
            Assert.All(run.Objects, o => Assert.StartsWith("brep, closed", o.Description));
            // one leaf runs from the box's left end to the far side of the barrel (radius 1 about the z axis),
            // the other from the barrel's near side to the right end; both the box's full height
            Assert.Equal(-5, green.Min[0], 2);
            Assert.InRange(green.Max[0], 0.9, 1.3);
            Assert.InRange(gray.Min[0], -1.3, -0.9);
            Assert.Equal(5, gray.Max[0], 2);
            Assert.All(run.Objects, o => { Assert.Equal(6, o.SizeZ, 2); Assert.InRange(o.SizeY, 0.95, 1.1); });
        }

        [Fact]
        public void EscAtThePinRadiusRemovesTheCylindersAndKeepsTheBox()
        {
            var run = Run("Esc");

            Assert.Equal(new[] { "Failure" }, run.Results("PJ_Hinge"));
            var box = Assert.Single(run.Objects);
            Assert.Equal(1, box.Number);
            Assert.Equal(new[] { -5.0, -0.5, -3.0 }, box.Min);
            Assert.Equal(new[] { 5.0, 0.5, 3.0 }, box.Max);
        }

        [Fact]
        public void ShortHingeTakesTheBondCutterAlone()
        {
            // A hinge of length 2 leaves the box in one piece around the barrel, so the classic cutter
            // fails after its first part and the bond cutter builds the hinge instead.
            var run = HostRun.Start(Hinge, "Box -5,-0.5,-3 5,0.5,3", "PJ_Hinge", "No", "-1,0,0", "1,0,0", "2", "1", "0.3", "#1");

            Assert.Equal(new[] { "Success" }, run.Results("PJ_Hinge"));
            Assert.Equal(4, run.Objects.Count);
            Assert.DoesNotContain(run.Objects, o => o.SizeX > 9 && o.Line.Contains("colour DarkSeaGreen"));
        }
    }
}
