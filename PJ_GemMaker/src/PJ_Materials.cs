using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.Render;

namespace PJ_Materials
{
    /// <summary>
    /// Render materials for the stones of PJ_GemMaker. A stone's index is its position in the
    /// command's stoneOptions list, "None" (0) included; each material is named after its stone
    /// and carries a plain colour for it.
    /// </summary>
    public class Mat
    {
        static readonly string[] stones = { "None", "Diamond", "Ruby", "Sapphire", "Alexandrite", "Spinel",
                            "Topaz", "Aquamarine", "Goldenberyl", "Emerald", "Morganite", "Tourmaline", "Paraiba",
                            "Amethyst", "Crystal", "Zircon", "Garnet", "Kunzite", "Peridot", "Jade", "Tanzanite",
                            "Moonstone", "Opal" };

        static readonly Color[] colours = { Color.LightGray, Color.White, Color.Red, Color.Blue, Color.Teal, Color.DeepPink,
                            Color.Orange, Color.Aquamarine, Color.Gold, Color.Green, Color.Pink, Color.MediumVioletRed, Color.Turquoise,
                            Color.Purple, Color.WhiteSmoke, Color.LightSkyBlue, Color.DarkRed, Color.Plum, Color.YellowGreen, Color.SeaGreen, Color.SlateBlue,
                            Color.AliceBlue, Color.Ivory };

        public Mat() { }

        /// <summary>The document's material for stone index, or null when it has none yet.</summary>
        public RenderMaterial FindMaterial(RhinoDoc doc, int kind, int index, bool flag)
        {
            return doc.RenderMaterials.FirstOrDefault(m => m.Name == stones[index]);
        }

        /// <summary>A new material for stone index, not yet in the document's table.</summary>
        public RenderMaterial CreateMineral(RhinoDoc doc, int index)
        {
            return new RenderMaterial { Name = stones[index], Color = colours[index] };
        }
    }
}
