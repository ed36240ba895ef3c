/*
 * Checks PJ_GemMaker in two ways. One is a diamond brilliant of diameter 6.5. The other is all
 * fifteen cuts, made on their defaults in one shared host run. Each cut gives a stone, a mesh or,
 * for the last two cuts, a brep, and then its closed outline at z=0. The objects are matched by
 * their place in the listing and their size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace PJ.Tests
{
    public class GemMakerTests
    {
        static readonly string[] GemMaker = { "PJ_GemMaker" };

        /// <summary>
        /// The index in this array is the theory's cut number: 13 is Cabochon and 14 is Pearl, the
        /// two that build breps.
        /// </summary>
        static readonly string[] Cuts = { "Brilliant", "Oval", "Baguette", "Princess", "Emerald", "Pear", "Marquise",
            "Tapered", "Trillion", "Triangle", "Cushion", "Antique", "Heart", "Cabochon", "Pearl" };

        // One host run makes the fifteen cuts in turn, each on its defaults: Cut=Name, Enter, Enter.
        static readonly Lazy<HostRun> AllCuts = new Lazy<HostRun>(() =>
        {
            // Built only once, on first use, so all fifteen theory rows read one process's output
            // rather than starting fifteen.
            var lines = new List<string>();
            foreach (var cut in Cuts)
            {
                lines.Add("PJ_GemMaker");
                // The No is typed after the first command only, as each test answers it once,
                // after the run's first PJ command.
                if (lines.Count == 1) lines.Add("No");
                // Setting the cut as an option, then two Enters that take the defaults for the
                // rest.
                lines.AddRange(new[] { "Cut=" + cut, "", "" });
            }
            return HostRun.Start(GemMaker, lines.ToArray());
        });

        [Fact]
        public void BrilliantOfDiameter6_5CarriesDiamond()
        {
            // Material=Diamond is followed by an Enter, and then Diameter=6.5 by the last Enter.
            var run = HostRun.Start(GemMaker, "PJ_GemMaker", "No", "Cut=Brilliant", "Material=Diamond", "", "Diameter=6.5", "");

            Assert.Equal(new[] { "Success" }, run.Results("PJ_GemMaker"));
            // The stone mesh is #1's place in the listing, and its girdle curve comes second.
            Assert.Equal(2, run.Objects.Count);
            var stone = run.Objects[0];
            Assert.StartsWith("mesh", stone.Description);
            Assert.Equal(6.5, stone.SizeX, 0.01);
            Assert.Equal(6.5, stone.SizeY, 0.01);
            // The stone's height is 0.6 of its diameter here: 6.5 × 0.6 = 3.9.
            Assert.Equal(3.9, stone.SizeZ, 0.01);
            // The chosen material shows twice: as the render material and as the material and type
            // user strings.
            Assert.Contains("material Diamond | strings material=Diamond;type=stone", stone.Line);
            Assert.Contains("Materials: Diamond", run.Output);
            var girdle = run.Objects[1];
            Assert.StartsWith("curve, closed", girdle.Description);
            // Half of 6.5 each way from the origin, -3.25 to 3.25.
            Assert.Equal(-3.25, girdle.Min[0], 0.01);
            Assert.Equal(3.25, girdle.Max[1], 0.01);
            Assert.Equal(6.5, girdle.SizeX, 0.01);
            Assert.Equal(6.5, girdle.SizeY, 0.01);
            Assert.Equal(0, girdle.Max[2], 0.001);
            Assert.Equal(0, girdle.SizeZ, 0.001);
        }

        [Theory]
        [InlineData(0, "mesh", 1, 1)]
        [InlineData(1, "mesh", 1.5, 1)]
        [InlineData(2, "mesh", 1, 0.62)]
        [InlineData(3, "mesh", 1, 1)]
        [InlineData(4, "mesh", 2, 1.4)]
        [InlineData(5, "mesh", 1, 1.6)]
        [InlineData(6, "mesh", 1, 2.2)]
        [InlineData(7, "mesh", 0.62, 1)]
        [InlineData(8, "mesh", 1, 1)]
        [InlineData(9, "mesh", 1.5, 1.299)]
        [InlineData(10, "mesh", 1.5, 1)]
        [InlineData(11, "mesh", 1.5, 1)]
        [InlineData(12, "mesh", 1, 1)]
        [InlineData(13, "brep", 20, 15)]
        [InlineData(14, "brep", 10, 10)]
        public void EachCutBuildsItsStoneAndOutlineOnItsDefaults(int cut, string kind, double sizeX, double sizeY)
        {
            // Every row shares the one lazily made run.
            var run = AllCuts.Value;

            Assert.Equal(Enumerable.Repeat("Success", 15), run.Results("PJ_GemMaker"));
            // 15 cuts of two objects each give 30. Cut 13 finds its stone at index 26 and its
            // outline at 27.
            Assert.Equal(30, run.Objects.Count);
            var stone = run.Objects[2 * cut];
            var outline = run.Objects[2 * cut + 1];
            Assert.StartsWith(kind, stone.Description);
            // No material was chosen on the defaults, so none is listed.
            Assert.DoesNotContain("material", stone.Line);
            Assert.Equal(sizeX, stone.SizeX, 0.01);
            Assert.Equal(sizeY, stone.SizeY, 0.01);
            // The stone straddles z=0, where its outline lies.
            Assert.True(stone.Min[2] < 0 && stone.Max[2] > 0, "the girdle lies at z=0");
            Assert.StartsWith("curve, closed", outline.Description);
            Assert.Equal(0, outline.Max[2], 0.001);
            Assert.Equal(0, outline.SizeZ, 0.001);
            // The outline matches the stone's footprint to within 0.02.
            Assert.Equal(stone.SizeX, outline.SizeX, 0.02);
            Assert.Equal(stone.SizeY, outline.SizeY, 0.02);
        }
    }
}
