/*
 * Registers the plugin with Rhino and keeps the instance Rhino creates in the static Instance
 * property, so other code can reach it.
 */
using Rhino;
using Rhino.PlugIns;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.DocObjects.Tables;
using Rhino.Display;
using Rhino.UI;
using PJ_Settings;

namespace PJ_Hinge
{
    public class PJ_HingePlugin : Rhino.PlugIns.PlugIn
    {
        public PJ_HingePlugin()
        {
            Instance = this;
        }
        ///<summary>Gets the only instance of the PJ_HingePlugin plugin.</summary>
        public static PJ_HingePlugin Instance { get; private set; }
    }
}
