/*
 * Checks that PJ_Replace leaves the document as it was after Esc, and that a later run puts a copy
 * of the picked line at the centre of each picked circle.
 */
using Xunit;

namespace PJ.Tests
{
    public class ReplaceTests
    {
        [Fact]
        public void EscKeepsTheDocumentThenBothCirclesAreReplacedByTheLine()
        {
            var run = HostRun.Start(new[] { "PJ_Replace" },
                "Circle 10,0,0 1", "Circle 0,10,0 1", "Polyline 0,0,0 2,0,0",
                "PJ_Replace", "No", "#1 #2", "Esc",
                "PJ_Replace", "#1 #2", "#3");

            // The second run could pick #1 and #2 only because Esc left both circles in place.
            Assert.Equal(new[] { "Cancel", "Success" }, run.Results("PJ_Replace"));
            // The original line stays, so there are three open curves.
            Assert.Equal(3, run.Objects.Count);
            Assert.All(run.Objects, o => Assert.Contains("curve, open", o.Line));
            Assert.Equal(new[] { 0.0, 0, 0 }, run.Objects[0].Min);
            Assert.Equal(new[] { 2.0, 0, 0 }, run.Objects[0].Max);
            // The line is 2 long, so a copy centred on (10,0,0) spans x 9 to 11.
            Assert.Equal(new[] { 9.0, 0, 0 }, run.Objects[1].Min);
            Assert.Equal(new[] { 11.0, 0, 0 }, run.Objects[1].Max);
            Assert.Equal(new[] { -1.0, 10, 0 }, run.Objects[2].Min);
            Assert.Equal(new[] { 1.0, 10, 0 }, run.Objects[2].Max);
        }
    }
}
