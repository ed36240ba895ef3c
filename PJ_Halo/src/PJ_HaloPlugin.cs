using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.PlugIns;

///<summary>
/// <para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
/// class. DO NOT create instances of this class yourself. It is the
/// responsibility of Rhino to create an instance of this class.</para>
/// <para>To complete plug-in information, please also see all PlugInDescription
/// attributes in AssemblyInfo.cs (you might need to click "Project" ->
/// "Show All Files" to see it in the "Solution Explorer" window).</para>
///</summary>
/// 

namespace PJ_Halo
{
    /// <summary>
    /// Plug-in class that hosts the halo command. Rhino creates it itself, and the constructor
    /// stores that instance in the static Instance property for later access.
    /// </summary>
    public class PJ_HaloPlugin : Rhino.PlugIns.PlugIn
    {
        public PJ_HaloPlugin()
        {
            Instance = this;
        }

        ///<summary>Gets the only instance of the PJ_HaloPlugin plug-in.</summary>
        public static PJ_HaloPlugin Instance { get; private set; }
    }
}
