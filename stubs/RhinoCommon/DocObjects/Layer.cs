// Stand-in for Rhino's SDK: a layer of the document.
using System.Drawing;

namespace Rhino.DocObjects
{
    public class Layer
    {
        public string Name { get; set; }

        public Color Color { get; set; } = Color.Black;

        public int Index { get; internal set; } = -1;
    }
}
