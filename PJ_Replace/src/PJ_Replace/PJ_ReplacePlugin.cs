namespace PJ_Replace
{
  /// <summary>
  /// Each construction overwrites Instance, so it refers to the latest plug-in object created.
  /// </summary>
  public class PJ_ReplacePlugin : Rhino.PlugIns.PlugIn
  {
    public PJ_ReplacePlugin()
    {
      Instance = this;
    }

    ///<summary>Gets the only instance of the PJ_ReplacePlugin plug-in.</summary>
    public static PJ_ReplacePlugin Instance { get; private set; }
  }
}
