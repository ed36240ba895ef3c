using Rhino;
using Rhino.Geometry;
using Rhino.PlugIns;

namespace PJ_ProngSetting
{
  ///<summary>
  /// <para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
  /// class. DO NOT create instances of this class yourself. It is the
  /// responsibility of Rhino to create an instance of this class.</para>
  ///</summary>
  public class PJ_ProngSettingPlugin : Rhino.PlugIns.PlugIn
  {
    public PJ_ProngSettingPlugin()
    {
      // Rhino constructs this class once, so storing it here lets other code reach the plug-in
      // through Instance; until that construction, Instance stays null.
      Instance = this;
    }

    ///<summary>Gets the only instance of the PJ_ProngSettingPlugin plug-in.</summary>
    public static PJ_ProngSettingPlugin Instance { get; private set; }
  }
}
