/*
 * Checks PJ_RingMaker, which sweeps placed profiles along a ring-size rail in world ZX into a
 * closed band. The tests cover a refused open second rail, Esc at a height prompt, Enter before
 * any profile, Undo of the last profile and the Auto_Adjust option with two rails. AssertBand
 * holds the shared checks for the one-rail band.
 */
using System.Linq;
using Xunit;

namespace PJ.Tests
{
    public class RingMakerTests
    {
        static readonly string[] RingMaker = { "PJ_RingMaker" };

        // Ring size 54 (radius 8.594 in world ZX), a Rectangle profile 2 high and 3 wide: the code's
        // width rule scales the 4-wide profile along Y by 3/2, so the band is 6 wide.
        static void AssertBand(HostRun run)
        {
            Assert.Equal(new[] { "Success" }, run.Results("PJ_RingMaker"));
            // The rail is the one curve wider than 17, the 2 × 8.594 diameter; profiles are less
            // than 1 wide in X.
            var rail = run.Objects.Single(o => o.Description.StartsWith("curve") && o.SizeX > 17);
            Assert.Equal(17.19, rail.SizeX, 2);
            Assert.Equal(0, rail.SizeY, 3);
            var band = run.Objects.Single(o => o.Description.StartsWith("brep"));
            Assert.Contains("closed", band.Description);
            // The band reaches out to 8.594 plus the profile height 2.
            Assert.Equal(-10.594, band.Min[0], 2);
            Assert.Equal(10.594, band.Max[2], 2);
            Assert.Equal(6, band.SizeY, 2);
        }

        [Fact]
        public void OneRailRectangleProfileSweepsIntoABand()
        {
            // Input reads: ring size 54, Enter for no second rail, the profile type, its place on
            // top of the rail, height 2, width 3, then Enter twice.
            var run = HostRun.Start(RingMaker, "PJ_RingMaker", "No", "54", "", "Profile=Rectangle", "0,0,8.594", "2", "3", "", "");

            AssertBand(run);
            Assert.Equal(3, run.Objects.Count);
            var profile = run.Objects.Single(o => o.Description.StartsWith("curve") && o.SizeX < 1);
            Assert.Equal(8.594, profile.Min[2], 2);
            Assert.Equal(10.594, profile.Max[2], 2);
            Assert.Equal(6, profile.SizeY, 2);
        }

        [Fact]
        public void OpenOuterRailIsRefusedAndEscAtHeightSkipsOnlyThatPlacement()
        {
            var run = HostRun.Start(RingMaker, "Polyline 0,0,0 10,0,0", "PJ_RingMaker", "No", "54", "#1", "",
                "Profile=Rectangle", "0,0,8.594", "Esc", "0,0,-8.594", "2", "3", "8.594,0,0", "2", "3", "", "");

            // The open polyline is refused with this message.
            Assert.Contains("Second rail is not closed. Pick a closed curve.", run.Output);
            AssertBand(run);
            // Exactly two rectangle profiles exist, so the placement cut short by Esc left none.
            Assert.Equal(2, run.Objects.Count(o => o.Description.StartsWith("curve, closed, degree 1")));
            // The five objects are the polyline, the rail, two profiles and the band.
            Assert.Equal(5, run.Objects.Count);
        }

        [Fact]
        public void EnterBeforeAnyProfileEndsWithNothing()
        {
            var run = HostRun.Start(RingMaker, "PJ_RingMaker", "No", "54", "", "");

            Assert.Equal(new[] { "Nothing" }, run.Results("PJ_RingMaker"));
            // The one object left is the rail.
            Assert.Single(run.Objects);
        }

        // Undo removes the second profile only: the option change after it removes nothing more.
        [Fact]
        public void UndoRemovesOnlyTheLastProfile()
        {
            var run = HostRun.Start(RingMaker, "PJ_RingMaker", "No", "54", "", "Profile=Rectangle", "0,0,8.594", "2", "3",
                "0,0,-8.594", "2", "3", "Undo", "Profile=Round", "", "");

            AssertBand(run);
            // Rail, one profile and band; Undo removed the profile at z -8.594.
            Assert.Equal(3, run.Objects.Count);
        }

        // Two rails: turning Auto_Adjust off keeps the height (Maintain_Hight stays on), as the defaults do.
        [Fact]
        public void AutoAdjustOffLeavesTheHeightMaintained()
        {
            var run = HostRun.Start(RingMaker, "Polyline 11,0,0 0,0,11 -11,0,0 0,0,-11 11,0,0", "PJ_RingMaker", "No", "54", "#1",
                "Profile=Rectangle", "0,0,8.594", "2", "3", "", "Auto_Adjust", "");

            Assert.Equal(new[] { "Success" }, run.Results("PJ_RingMaker"));
            // The closed diamond polyline is the second rail, and the swept surface is 12 wide in
            // Y.
            Assert.Equal(12, run.Objects.Single(o => o.Description.StartsWith("surface")).SizeY, 2);
        }
    }
}
