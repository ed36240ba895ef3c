// Stand-in for Rhino's SDK: the document's layers, with "Default" as the first and current one.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
    public class LayerTable
    {
        readonly List<Layer> layers = new List<Layer>();

        internal LayerTable()
        {
            Add("Default", Color.Black);
        }

        internal Layer this[int index] => layers[index];

        public int CurrentLayerIndex { get; private set; }

        public Layer FindName(string layerName) => layers.FirstOrDefault(l => l.Name == layerName);

        public int Add(Layer layer)
        {
            if (string.IsNullOrEmpty(layer.Name) || FindName(layer.Name) != null) return -1;
            var added = new Layer { Name = layer.Name, Color = layer.Color, Index = layers.Count };
            layers.Add(added);
            return added.Index;
        }

        public int Add(string layerName, Color layerColor) => Add(new Layer { Name = layerName, Color = layerColor });

        /// <summary>
        /// The quiet argument is ignored. This stub shows no message, unlike Rhino.
        /// </summary>
        public bool SetCurrentLayerIndex(int layerIndex, bool quiet)
        {
            if (layerIndex < 0 || layerIndex >= layers.Count) return false;
            CurrentLayerIndex = layerIndex;
            return true;
        }
    }
}
