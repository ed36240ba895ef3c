using Rhino;
using Rhino.PlugIns;
using Rhino.UI;

namespace PJ_GemMaker
{
    public class PJ_GemMakerPlugin : Rhino.PlugIns.PlugIn
    {
        public PJ_GemMakerPlugin()
        {
            // Rhino constructs the plug-in once at load; commands read this static to reach it.
            Instance = this;
        }

        ///<summary>Gets the only instance of the PJ_GemMakerPlugin plug-in.</summary>
        public static PJ_GemMakerPlugin Instance { get; private set; }
    }
}
