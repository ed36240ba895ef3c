/*
 * Starts the built RhinoHost under dotnet with the plug-in assemblies of the given folders and
 * feeds it the typed lines on standard input. It then closes that input and waits for the host to
 * end. From the captured output it keeps the last object listing as Listed entries. Results pulls
 * each printed command result out of the same text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace PJ.Tests
{
    /// <summary>One object of the host's last listing.</summary>
    public sealed class Listed
    {
        /// <summary>
        /// The number, the description and the layer come from the listing line, and the whole line
        /// is kept in Line. Tests search it for the optional name, colour, material, strings and
        /// group parts.
        /// </summary>
        public int Number;
        public string Description;
        public string Layer;
        public double[] Min;
        public double[] Max;
        public string Line;

        /// <summary>
        /// Extents along each axis, from the listed bounding box corners.
        /// </summary>
        public double SizeX => Max[0] - Min[0];
        public double SizeY => Max[1] - Min[1];
        public double SizeZ => Max[2] - Min[2];
    }

    /// <summary>
    /// One run of the host as the README starts it, on the built plug-ins of the named folders, with
    /// the typed lines as standard input, in a fresh ApplicationData folder so that the licence
    /// check's trial starts as on a new machine.
    /// </summary>
    public sealed class HostRun
    {
        public string Output { get; private set; }

        public List<Listed> Objects { get; } = new List<Listed>();

        /// <summary>
        /// Found once, for every run of the test assembly.
        /// </summary>
        public static string Root { get; } = FindRoot();

        /// <summary>
        /// Walks up from the test binaries' folder until one holds PJ.sln, so the solution must lie
        /// in an ancestor folder.
        /// </summary>
        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "PJ.sln"))) dir = dir.Parent;
            return dir.FullName;
        }

        /// <summary>Debug or Release, as this test assembly was built.</summary>
        static string Configuration => new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;

        /// <summary>
        /// Exactly one project file must be in the folder, or Single throws. A folder holding
        /// Name.csproj gives folder/bin/&lt;Configuration&gt;/net10.0/Name.dll, built with this
        /// test assembly's configuration.
        /// </summary>
        static string Built(string folder)
        {
            var project = Directory.GetFiles(Path.Combine(Root, folder), "*.csproj").Single();
            var name = Path.GetFileNameWithoutExtension(project);
            return Path.Combine(Root, folder, "bin", Configuration, "net10.0", name + ".dll");
        }

        public static HostRun Start(string[] plugInFolders, params string[] lines) => Start(plugInFolders, null, lines);

        public static HostRun Start(string[] plugInFolders, Action<ProcessStartInfo> setUp, params string[] lines)
        {
            // A new temporary folder for each run, so no run sees files a previous one left.
            var appData = Directory.CreateTempSubdirectory("pj-appdata-").FullName;
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = Root
            };
            start.ArgumentList.Add(Path.Combine(Root, "stubs", "RhinoHost", "bin", Configuration, "net10.0", "RhinoHost.dll"));
            foreach (var folder in plugInFolders) start.ArgumentList.Add(Built(folder));
            // On Unix, .NET takes ApplicationData from XDG_CONFIG_HOME, so the host's packages
            // folder is made inside the fresh folder.
            start.Environment["XDG_CONFIG_HOME"] = appData;
            start.Environment["HOME"] = appData; // the host makes the Desktop folder there
            // Lets a caller change the start info, such as the environment, before the process
            // starts.
            setUp?.Invoke(start);

            using var process = Process.Start(start);
            // Both output streams are read asynchronously before any input is written, so that a
            // full pipe cannot block the host while the test is still writing.
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEndAsync();
            foreach (var line in lines) process.StandardInput.WriteLine(line);
            // Closing standard input ends the host's typed input, and with it the command loop.
            process.StandardInput.Close();
            // Three minutes, then the host and any child processes are killed, and whatever output
            // has come so far is reported.
            if (!process.WaitForExit(180_000))
            {
                process.Kill(true);
                throw new TimeoutException("The host did not end:\n" + output.Result);
            }
            // Standard error is appended after standard output, so assertions on Output see both.
            var run = new HostRun { Output = output.Result + error.Result };
            run.ReadListing();
            return run;
        }

        /// <summary>
        /// Matches the host's listing lines, two spaces, then #number, description, layer and the
        /// two bbox corners. The lazy groups stop at the first " | layer" and " | bbox".
        /// </summary>
        static readonly Regex Entry = new Regex(@"^  #(\d+) (.*?) \| layer (.*?) \| bbox \(([^)]*)\) to \(([^)]*)\)");

        /// <summary>
        /// Parsed with the invariant culture, as the host prints it.
        /// </summary>
        static double[] Xyz(string text) => text.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();

        void ReadListing()
        {
            var lines = Output.Split('\n').Select(l => l.TrimEnd('\r')).ToList();
            // Only the last listing counts, which is the state after the final command. With no
            // listing at all, Objects stays empty.
            int last = lines.FindLastIndex(l => l.StartsWith("Objects: "));
            if (last < 0) return;
            foreach (var line in lines.Skip(last + 1))
            {
                var match = Entry.Match(line);
                // The listing ends at the first line that is not an object entry, such as the
                // Materials line or the next prompt.
                if (!match.Success) break;
                Objects.Add(new Listed
                {
                    Number = int.Parse(match.Groups[1].Value),
                    Description = match.Groups[2].Value,
                    Layer = match.Groups[3].Value,
                    Min = Xyz(match.Groups[4].Value),
                    Max = Xyz(match.Groups[5].Value),
                    Line = line
                });
            }
        }

        /// <summary>The results the host printed for the commands, in order.</summary>
        public List<string> Results(string command) =>
            Regex.Matches(Output, "Command " + command + " result: (\\w+)").Select(m => m.Groups[1].Value).ToList();
    }
}
