/*
 * Checks that both toolbar plug-ins load their palettes at start and that their commands succeed
 * without adding objects. It also checks that a copy of one plug-in, beside an empty Resources
 * folder, still loads and runs without a palette.
 */
using System.IO;
using Xunit;

namespace PJ.Tests
{
    public class ToolbarTests
    {
        static readonly string[] Toolbars = { "PJ_Toolbar010", "PJ_Toolbar8001" };

        [Fact]
        public void BothPalettesLoadAtStartAndBothCommandsSucceed()
        {
            var run = HostRun.Start(Toolbars, "PJ_Toolbar010", "PJ_Toolbar8001");

            Assert.Contains("Tool palette \"PJ Toolbar 010\" loaded from", run.Output);
            Assert.Contains("Tool palette \"PJ Toolbar 8001\" loaded from", run.Output);
            // A palette button is listed as running the PJ_RW command.
            Assert.Contains("button \"PJ_RW\" runs PJ_RW", run.Output);
            Assert.Contains("The PJ_Toolbar010 command does nothing but being a friend to the toolbar :).", run.Output);
            Assert.Contains("The PJ_Toolbar8001 command does nothing but being a friend to the toolbar :).", run.Output);
            Assert.Equal(new[] { "Success" }, run.Results("PJ_Toolbar010"));
            Assert.Equal(new[] { "Success" }, run.Results("PJ_Toolbar8001"));
            Assert.Empty(run.Objects);
        }

        [Fact]
        public void PlugInStillLoadsAndRunsWithoutItsPaletteFile()
        {
            // A copy of the built plug-in beside a Resources folder that lacks the palette.
            var copy = Directory.CreateTempSubdirectory("pj-toolbar-").FullName;
            var built = Path.Combine(HostRun.Root, "PJ_Toolbar010", "bin");
            // Takes the first PJ_Toolbar010.dll found anywhere under the project's bin folder.
            var dll = Directory.GetFiles(built, "PJ_Toolbar010.dll", SearchOption.AllDirectories)[0];
            File.Copy(dll, Path.Combine(copy, "PJ_Toolbar010.dll"));
            Directory.CreateDirectory(Path.Combine(copy, "Resources"));

            // No plug-in list is given; the copied DLL path is added to the host's arguments
            // instead.
            var run = HostRun.Start(new string[0], start => start.ArgumentList.Add(Path.Combine(copy, "PJ_Toolbar010.dll")), "PJ_Toolbar010");

            // With no palette file, no palette is reported.
            Assert.DoesNotContain("Tool palette", run.Output);
            Assert.Contains("Loading plug-in PJ_Toolbar010", run.Output);
            Assert.Equal(new[] { "Success" }, run.Results("PJ_Toolbar010"));
        }
    }
}
