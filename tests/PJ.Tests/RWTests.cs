/*
 * Checks PJ_RW, which draws a ring-size circle about the origin in the world ZX plane on a layer
 * named "RW" plus the typed size. With AddOffsetCurves it also draws two offset circles. The tests
 * cover each unit type's radius, the rejection of zero and the refusal of three wrong licence
 * keys.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace PJ.Tests
{
    public class RWTests
    {
        static readonly string[] RW = { "PJ_RW" };

        static void AssertCircle(Listed circle, string layer, double radius)
        {
            Assert.Equal(layer, circle.Layer);
            Assert.Equal(2 * radius, circle.SizeX, 0.002);
            Assert.Equal(2 * radius, circle.SizeZ, 0.002);
            Assert.Equal(0, circle.SizeY, 1e-9); // in the world ZX plane
            // The centre is at the origin when min and max cancel on every axis.
            for (int i = 0; i < 3; i++) Assert.Equal(0, circle.Min[i] + circle.Max[i], 0.002); // about the origin
        }

        [Fact]
        public void ExampleDrawsTwoSizesWithOffsetsOnTheirLayers()
        {
            // The "0" typed between the two sizes is refused and asked again, so only two sizes
            // give circles.
            var run = HostRun.Start(RW, "PJ_RW", "No", "UnitType=Diameter_mm", "AddOffsetCurves=Yes", "17", "0",
                "UnitType=Circumference_mm", "54", "");

            Assert.Equal(new[] { "Success" }, run.Results("PJ_RW"));
            Assert.Contains("Zero is not allowed.", run.Output);
            Assert.Equal(6, run.Objects.Count);
            var r54 = 54 / (2 * Math.PI);
            // For each size the offsets at +1.2 and +2 come before the base circle; for 17 these
            // are 9.7, 10.5 and 8.5.
            var expected = new[] { ("RW17", 9.7), ("RW17", 10.5), ("RW17", 8.5), ("RW54", r54 + 1.2), ("RW54", r54 + 2), ("RW54", r54) };
            for (int i = 0; i < 6; i++) AssertCircle(run.Objects[i], expected[i].Item1, expected[i].Item2);
        }

        [Theory]
        [InlineData("Circumference_mm", 54, 8.5944)]  // 54 / 2π
        [InlineData("Diameter_mm", 17, 8.5)]          // 17 / 2
        [InlineData("North_America", 7, 8.6598)]      // (0.8128·7 + 11.63) / 2
        [InlineData("No.", 14, 8.5944)]               // (14 + 40) / 2π
        public void EachUnitTypeGivesItsRadius(string unitType, double size, double radius)
        {
            // The size goes straight into the layer name, so 54 must print as "54".
            var run = HostRun.Start(RW, "PJ_RW", "No", "UnitType=" + unitType, size.ToString(), "");

            Assert.Equal(new[] { "Success" }, run.Results("PJ_RW"));
            AssertCircle(Assert.Single(run.Objects), "RW" + size, radius);
        }

        [Fact]
        public void DecliningToSpecifyAKeyCancels()
        {
            // The second answer declines to give a key, and the command stops before asking for a
            // ring size.
            var run = HostRun.Start(RW, "PJ_RW", "Yes", "No");

            Assert.Contains("Would you like to specify/purchase a license key?", run.Output);
            Assert.DoesNotContain("Please specify ring-size", run.Output);
            Assert.Equal(new[] { "Cancel" }, run.Results("PJ_RW"));
            Assert.Empty(run.Objects);
        }

        [Fact]
        public void WrongKeyThreeTimesIsRefusedAndWritesNoLicence()
        {
            var appData = Directory.CreateTempSubdirectory("pj-appdata-").FullName;
            // XDG_CONFIG_HOME points to a fresh temp folder, so files under it come from this run
            // only.
            var run = HostRun.Start(RW, start => start.Environment["XDG_CONFIG_HOME"] = appData,
                "PJ_RW", "Yes", "Yes", "Yes", "not-a-key-1", "not-a-key-2", "not-a-key-3");

            // Splitting on the message gives one more part than it has matches, so this asserts
            // exactly three.
            Assert.Equal(3, run.Output.Split("The license key you specified is invalid.").Length - 1);
            Assert.Contains(" will not run without a valid license.", run.Output);
            Assert.Equal(new[] { "Cancel" }, run.Results("PJ_RW"));
            Assert.Empty(run.Objects);
            var packages = appData + @"\McNeel\Rhinoceros\packages"; // the check's own expression
            Assert.Single(Directory.GetFiles(packages, "settingsd_*")); // the trial's date file
            // The refused keys leave no settingsl_ file.
            Assert.Empty(Directory.GetFiles(packages, "settingsl_*"));
        }
    }
}
