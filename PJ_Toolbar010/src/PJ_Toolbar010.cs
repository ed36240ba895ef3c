/*
 * Defines a Rhino plug-in that loads at startup and registers a Mac tool palette collection from a
 * plist in a Resources folder beside its assembly, plus a command that only prints a message and
 * reports success.
 */
using System.Reflection;

using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;

using RhinoMac.Runtime;

namespace PJ_Toolbar010
{
	public class PJ_Toolbar010 : Rhino.Commands.Command
	{
		public PJ_Toolbar010()
		{
			// Each construction overwrites Instance, so it holds the most recently created
			// command.
			Instance = this;
		}

		///<summary>The only instance of this command.</summary>
		public static PJ_Toolbar010 Instance { get; private set; }

		///<returns>The command name as it appears on the Rhino command line.</returns>
		public override string EnglishName => "PJ_Toolbar010";

		protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, Rhino.Commands.RunMode mode)
		{
			RhinoApp.WriteLine("The {0} command does nothing but being a friend to the toolbar :).", EnglishName);
			return Rhino.Commands.Result.Success;
		}
	}

	public class PJ_ToolbarPlugin010 : Rhino.PlugIns.PlugIn
	{
		public PJ_ToolbarPlugin010()
		{
			Instance = this;
		}
		
		public static PJ_ToolbarPlugin010 Instance { get; private set; }

		/// <summary>
		/// Loading at startup makes OnLoad run when Rhino starts, not when a command is first used.
		/// </summary>
		public override Rhino.PlugIns.PlugInLoadTime LoadTime => Rhino.PlugIns.PlugInLoadTime.AtStartup;

		protected override Rhino.PlugIns.LoadReturnCode OnLoad(ref string errorMessage)
		{
			string assemblyDir = System.IO.Path.GetDirectoryName(this.Assembly.Location);
			string resourceDir = System.IO.Path.Combine(assemblyDir, "Resources");
			string paletteFilename = System.IO.Path.Combine(resourceDir, "AllaRia010.plist");
			bool paletteResult = MacPlatformService.LoadToolPaletteCollection(paletteFilename);
			// A failed palette load is only written to debug output; loading still continues
			// through the base OnLoad.
			if (!paletteResult)
				System.Diagnostics.Debug.WriteLine("WARNING: Failed to load tool palette.");

			return base.OnLoad(ref errorMessage);
		}
	}
}
