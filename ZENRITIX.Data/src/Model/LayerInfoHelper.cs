/*
 * Holds layer states keyed by string; the public layers field and the Layers property read and
 * replace the same dictionary, which starts empty.
 */
using System.Collections.Generic;

namespace ZENRITIX.Data.Model
{
    public class LayerInfoHelper
    {
        public Dictionary<string, LayerState> layers = new Dictionary<string, LayerState>();
        public LayerInfoHelper()
        {
        }

        public Dictionary<string, LayerState> Layers
        {
            get { return layers; }
            set { this.layers = value; }
        }
    }
}
