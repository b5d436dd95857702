/*
 * Leaf tree node for one layer of a scan, exposing the layer's number and id. It is created
 * without lazy loading, so it has no placeholder child and never loads children.
 */
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;

namespace ZENRITIX.CoreModules.ViewModels {
    public class ScanLayerViewModel : TreeViewItemViewModel {
        private ScanLayer scanLayer;

        public ScanLayerViewModel(ScanLayer scanLayer, ScanViewModel parentScan) : base(parentScan, false) {
            this.scanLayer = scanLayer;
        }

        public int LayerNumber {
            get { return scanLayer.LayerNumber; }
        }

        public override int Id {
            get { return scanLayer.Id; }
        }

        public override ObjectType ObjectType {
            get { return ObjectType.ScanLayout; }
        }
    }
}
