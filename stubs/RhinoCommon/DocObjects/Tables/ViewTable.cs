// Stand-in for Rhino's SDK: the document's views. Nothing is drawn; the one view looks down on
// the world XY plane.
using Rhino.Display;

namespace Rhino.DocObjects.Tables
{
    public class ViewTable
    {
        internal ViewTable() { }

        public RhinoView ActiveView { get; } = new RhinoView();

        public void Redraw() { }
    }
}
