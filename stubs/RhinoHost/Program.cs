// Stands in for Rhino itself, the host program of the plug-ins: it loads the plug-in assemblies
// named on its command line, runs their commands by name from typed lines, and after each command
// prints the result and the document's objects. See the README for the typed input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.PlugIns;

namespace RhinoHost
{
    /// <summary>
    /// Main fixes the invariant culture, makes the folders the licence check looks for, loads the
    /// plug-ins and then loops. Each line is tried first against the plug-in commands by English
    /// name, case ignored, and only then against the built-in ones. A line that names neither
    /// prints no listing.
    /// </summary>
    static class Program
    {
        static readonly Dictionary<string, Command> commands = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);

        static int Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // Rhino's packages folder, made with the very expression the licence check uses; ApplicationData
            // is made first, as .NET gives an empty path for one that does not exist.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create) + @"\McNeel\Rhinoceros\packages");
            // And its Desktop folder, where the licence check writes a licence request.
            Environment.GetFolderPath(Environment.SpecialFolder.Desktop, Environment.SpecialFolderOption.Create);

            var doc = new RhinoDoc();
            RhinoDoc.ActiveDoc = doc;
            foreach (var path in args.SelectMany(PlugInFiles))
                Load(path);

            string line;
            while ((line = TypedInput.ReadLine("Command")) != null)
            {
                if (line.Length == 0) continue;
                var name = line.Split(' ')[0];
                try
                {
                    if (commands.TryGetValue(name, out var command))
                    {
                        var result = command.Run(doc);
                        Console.WriteLine("Command " + command.EnglishName + " result: " + result);
                    }
                    else if (!BuiltIn.Run(doc, line))
                    {
                        Console.WriteLine("Unknown command: " + name);
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("Command " + name + " threw: " + e);
                }
                List(doc);
            }
            return 0;
        }

        /// <summary>A plug-in assembly, or the one a plug-in folder builds (NNN_Folder/bin/.../PJ_Name.dll).</summary>
        static IEnumerable<string> PlugInFiles(string path)
        {
            if (File.Exists(path)) return new[] { Path.GetFullPath(path) };
            var found = new List<string>();
            if (Directory.Exists(path))
            {
                foreach (var project in Directory.GetFiles(path, "*.csproj"))
                {
                    var bin = Path.Combine(path, "bin");
                    var name = Path.GetFileNameWithoutExtension(project) + ".dll";
                    var built = Directory.Exists(bin)
                        ? Directory.GetFiles(bin, name, SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTimeUtc).FirstOrDefault()
                        : null;
                    if (built != null) found.Add(Path.GetFullPath(built));
                }
            }
            if (found.Count == 0) Console.WriteLine("No plug-in assembly at " + path);
            return found;
        }

        static void Load(string path)
        {
            var assembly = Assembly.LoadFrom(path);
            Console.WriteLine("Loading plug-in " + assembly.GetName().Name);
            foreach (var type in assembly.GetTypes().Where(t => t.IsPublic && !t.IsAbstract && typeof(PlugIn).IsAssignableFrom(t)))
            {
                var plugIn = (PlugIn)Activator.CreateInstance(type);
                // A plug-in that does not load at startup is never loaded here, though its
                // commands below are still registered and run. Rhino loads such a plug-in when one
                // of its commands is first needed.
                if (plugIn.LoadTime != PlugInLoadTime.AtStartup) continue;
                string message = null;
                var code = plugIn.Load(ref message);
                if (code != LoadReturnCode.Success) Console.WriteLine("Plug-in " + type.Name + " failed to load: " + message);
            }
            foreach (var type in assembly.GetTypes().Where(t => t.IsPublic && !t.IsAbstract && typeof(Command).IsAssignableFrom(t)))
            {
                var command = (Command)Activator.CreateInstance(type);
                commands[command.EnglishName] = command;
            }
        }

        static string Format(double value) => Math.Round(value, 3).ToString("0.###", CultureInfo.InvariantCulture);

        static string Format(Point3d point) => "(" + Format(point.X) + "," + Format(point.Y) + "," + Format(point.Z) + ")";

        /// <summary>Prints the document's objects: number, kind, layer, bounding box and what is set.</summary>
        static void List(RhinoDoc doc)
        {
            var objects = doc.Objects.Live.ToList();
            Console.WriteLine("Objects: " + objects.Count);
            foreach (var rhinoObject in objects)
            {
                var geometry = rhinoObject.geometry;
                var attributes = rhinoObject.Attributes;
                var box = geometry.GetBoundingBox(true);
                var parts = new List<string>
                {
                    "#" + rhinoObject.Number + " " + geometry.Describe(),
                    "layer " + doc.Layers[attributes.LayerIndex].Name,
                    "bbox " + Format(box.Min) + " to " + Format(box.Max)
                };
                if (!string.IsNullOrEmpty(attributes.Name)) parts.Add("name " + attributes.Name);
                if (attributes.ColorSource == ObjectColorSource.ColorFromObject) parts.Add("colour " + attributes.ObjectColor.Name);
                if (rhinoObject.RenderMaterial != null) parts.Add("material " + rhinoObject.RenderMaterial.Name);
                if (attributes.UserStrings.Count > 0) parts.Add("strings " + string.Join(";", attributes.UserStrings.Select(p => p.Key + "=" + p.Value)));
                if (attributes.Groups.Count > 0) parts.Add("group " + string.Join(",", attributes.Groups));
                Console.WriteLine("  " + string.Join(" | ", parts));
            }
            if (doc.RenderMaterials.Any()) Console.WriteLine("Materials: " + string.Join(", ", doc.RenderMaterials.Select(m => m.Name)));
        }
    }
}
