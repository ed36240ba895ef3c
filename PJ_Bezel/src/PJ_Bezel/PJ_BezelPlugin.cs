/*
 * Registers the plug-in with Rhino and stores the single instance that Rhino creates in the static
 * Instance property.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

using PJ_Settings;

namespace PJ_Bezel
{
    public class PJ_BezelPlugin : Rhino.PlugIns.PlugIn
    {
        public PJ_BezelPlugin()
        {
            Instance = this;
        }

        ///<summary>Gets the only instance of the PJ_BezelPlugin plug-in.</summary>
        public static PJ_BezelPlugin Instance { get; private set; }
    }
}
