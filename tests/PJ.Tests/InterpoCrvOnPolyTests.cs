using System.Linq;
using Xunit;

namespace PJ.Tests
{
    public class InterpoCrvOnPolyTests
    {
        static void AssertOnTop(Listed curve, double[] min, double[] max)
        {
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(min[i], curve.Min[i], 2);
                Assert.Equal(max[i], curve.Max[i], 2);
            }
        }

        [Theory]
        [InlineData("6,2,2")]                     // the four points as they should be
        [InlineData("6,2,2", "8,8,2", "Undo")]    // a wrong point, then Undo drops it
        public void CurveThroughPointsOnTheBoxTop(params string[] middle)
        {
            var lines = new[] { "Box 0,0,0 10,10,2", "PJ_InterpoCrvOnPoly", "No", "#1", "Points=20", "1,1,2", "3,4,2" }
                .Concat(middle).Concat(new[] { "9,5,2", "" }).ToArray();
            var run = HostRun.Start(new[] { "005_PJInterpoCrvOnPoly" }, lines);

            Assert.Equal(new[] { "Success" }, run.Results("PJ_InterpoCrvOnPoly"));
            Assert.Equal(2, run.Objects.Count);
            var curve = run.Objects[1];
            Assert.StartsWith("curve, open, degree 3, 20 control points", curve.Description);
            AssertOnTop(curve, new[] { 1.0, 1, 2 }, new[] { 9.0, 5, 2 });
        }
    }
}
