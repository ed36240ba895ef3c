/*
 * Registers a tool palette collection with Rhino for Mac when the plug-in loads. The plist is read
 * from a Resources folder beside the plug-in assembly, and a failed load is only reported to debug
 * output.
 */
using System.Reflection;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;

using RhinoMac.Runtime;

namespace PJ_Toolbar8001
{
    public class PJ_ToolbarPlugin8001 : PlugIn
    {
        public PJ_ToolbarPlugin8001()
        {
            Instance = this;
        }

        /// <summary>
        /// Gets the only instance of the PJ_ToolbarPlugin8001 plug-in.
        /// </summary>
        public static PJ_ToolbarPlugin8001 Instance { get; private set; }

        /// <summary>
        /// Loading at startup runs OnLoad as Rhino starts, so the palette is registered without any
        /// command being run first.
        /// </summary>
        public override PlugInLoadTime LoadTime => PlugInLoadTime.AtStartup;

        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            // Locate path of this plugin
            string assemblyPath = System.IO.Path.GetDirectoryName(base.Assembly.Location);

            // Build path to plist file
            string resourcesDir = System.IO.Path.Combine(assemblyPath, "Resources");
            string plistPath = System.IO.Path.Combine(resourcesDir, "AllaRia01.plist");

            bool success = MacPlatformService.LoadToolPaletteCollection(plistPath);

            // Failure does not stop loading; the base result is still returned.
            if (!success)
                System.Diagnostics.Debug.WriteLine("WARNING: Failed to load tool palette.");

            return base.OnLoad(ref errorMessage);
        }
    }
}
