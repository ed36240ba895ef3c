// Stand-in for Rhino's SDK: the one document the host opens, with its tables.
using Rhino.DocObjects.Tables;
using Rhino.Render;

namespace Rhino
{
    public class RhinoDoc
    {
        internal RhinoDoc()
        {
            Objects = new ObjectTable(this);
            Groups = new GroupTable(this);
        }

        public static RhinoDoc ActiveDoc { get; internal set; }

        /// <summary>
        /// Both tolerances are fixed here (0.001 and one degree), while Rhino takes them from the
        /// document's settings.
        /// </summary>
        public double ModelAbsoluteTolerance => 0.001;

        public double ModelAngleToleranceRadians => System.Math.PI / 180.0;

        public ObjectTable Objects { get; }

        public LayerTable Layers { get; } = new LayerTable();

        public GroupTable Groups { get; }

        public ViewTable Views { get; } = new ViewTable();

        public RenderMaterialTable RenderMaterials { get; } = new RenderMaterialTable();
    }
}
