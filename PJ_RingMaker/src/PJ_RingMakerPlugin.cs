using Rhino;
using Rhino.PlugIns;

namespace PJ_RingMaker
{
    /// <summary>
    /// Plug-in entry class that exposes its single instance.
    /// </summary>
    public class PJ_RingMakerPlugin : Rhino.PlugIns.PlugIn
    {
        public PJ_RingMakerPlugin()
        {
            Instance = this;
        }

        /// <summary>Gets the only instance of the PJ_RingMakerPlugin plug-in.</summary>
        public static PJ_RingMakerPlugin Instance { get; private set; }
    }
}
