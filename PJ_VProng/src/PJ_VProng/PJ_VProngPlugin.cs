using Rhino;
using Rhino.Commands;
using Rhino.Geometry;

namespace PJ_VProng
{
    public class PJ_VProngPlugin : Rhino.PlugIns.PlugIn
    {
        /// <summary>
        /// Rhino creates this plug-in once, and the constructor publishes it through Instance.
        /// </summary>
        public PJ_VProngPlugin()
        {
            Instance = this;
        }

        ///<summary>Gets the only instance of the PJ_VProngPlugin plug-in.</summary>
        public static PJ_VProngPlugin Instance { get; private set; }
    }
}
