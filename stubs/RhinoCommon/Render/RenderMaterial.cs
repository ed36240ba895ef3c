// Stand-in for Rhino's SDK: render materials and the document's material table.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Rhino.Render
{
    public class RenderMaterial
    {
        public string Name { get; set; }

        public Color Color { get; set; }
    }

    public class RenderMaterialTable : IEnumerable<RenderMaterial>
    {
        readonly List<RenderMaterial> materials = new List<RenderMaterial>();

        internal RenderMaterialTable() { }

        public bool Add(RenderMaterial material)
        {
            if (material == null || materials.Contains(material)) return false;
            materials.Add(material);
            return true;
        }

        public IEnumerator<RenderMaterial> GetEnumerator() => materials.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
