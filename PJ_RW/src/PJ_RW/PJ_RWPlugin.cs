using Rhino;

using Eto.Forms;
using Rhino.Commands;

using Rhino.UI;
using Rhino.Geometry;

namespace PJ_RW
{
    public class PJ_RWPlugin : Rhino.PlugIns.PlugIn
    {
        public PJ_RWPlugin()
        {
            // Set on construction so other code can reach this plug-in through Instance.
            Instance = this;
        }

        ///<summary>Gets the only instance of the PJ_RW plug-in.</summary>
        public static PJ_RWPlugin Instance { get; private set; }
    }
}
