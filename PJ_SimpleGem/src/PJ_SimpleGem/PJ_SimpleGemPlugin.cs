/*
 * Registers the plug-in and keeps the constructed instance in a static property.
 */
using Rhino;
using Rhino.Geometry;
using Rhino.PlugIns;

namespace PJ_SimpleGem
{
  public class PJ_SimpleGemPlugin : Rhino.PlugIns.PlugIn
  {
    public PJ_SimpleGemPlugin()
    {
      Instance = this;
    }
    public static PJ_SimpleGemPlugin Instance { get; private set; }
  }
}
