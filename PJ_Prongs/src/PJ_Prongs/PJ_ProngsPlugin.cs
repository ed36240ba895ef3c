/*
 * Plug-in class for the command assembly; its constructor stores the instance Rhino creates in a
 * static property.
 */
using Rhino;
using Rhino.Geometry;
using Rhino.PlugIns;

////////////////////////////////////////////////////////////////////////////
// HELP: https://developer.rhino3d.com/guides/rhinocommon/overview/
////////////////////////////////////////////////////////////////////////////

namespace PJ_Prongs
{
    public class PJ_ProngsPlugin : Rhino.PlugIns.PlugIn
    {
        public PJ_ProngsPlugin()
        {
            // Stores the instance Rhino creates so other code can reach it through the static
            // property.
            Instance = this;
        }

        ///<summary>Gets the only instance of the PJ_ProngsPlugin plug-in.</summary>
        public static PJ_ProngsPlugin Instance { get; private set; }

    }
}
