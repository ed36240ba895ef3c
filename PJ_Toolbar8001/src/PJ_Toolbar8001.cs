using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;



namespace PJ_Toolbar8001
{
    /// <summary>
    /// Placeholder command that gives the toolbar palette a command to belong to; it changes
    /// nothing in the document.
    /// </summary>
    public class PJ_Toolbar8001 : Command
    {
        public PJ_Toolbar8001()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            Instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static PJ_Toolbar8001 Instance { get; private set; }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "PJ_Toolbar8001"; }
        }

        /// <summary>
        /// Always reports success, so the command never fails or is cancelled.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            RhinoApp.WriteLine("The {0} command does nothing but being a friend to the toolbar :).", EnglishName);
            return Result.Success;
        }
    }
}
