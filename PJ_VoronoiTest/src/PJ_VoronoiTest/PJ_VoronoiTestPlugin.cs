using Rhino;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using Rhino.Input;
using PJ_Settings;

namespace PJ_VoronoiTest
{
   public class PJ_VoronoiTestPlugin : PlugIn
    {
        public PJ_VoronoiTestPlugin()
        {
            // Instance stays null until Rhino constructs the plugin.
            Instance = this;
        }
        public static PJ_VoronoiTestPlugin Instance { get; private set; }
    }
}
