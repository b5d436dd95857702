/*
 * Exposes one layer of a scan group to scripts; renaming sets LayerName on the held entity and
 * saves it through a LayoutController. The internal ScanGroupLayer property lets other code in
 * this assembly reach the entity behind a script-facing facade.
 */
using ZENRITIX.Core.Scripting;
using ZENRITIX.Data.EF;

namespace ZENRITIX.CoreModules.Scripting.Facades
{
    public class ScanGroupLayerScriptFacade : IScanGroupLayerScriptFacade
    {
        private ScanGroupLayer scanGroupLayer;
        internal ScanGroupLayer ScanGroupLayer
        {
            get
            {
                return scanGroupLayer;
            }
        }

        public ScanGroupLayerScriptFacade(ScanGroupLayer scanGroupLayer)
        {
            this.scanGroupLayer = scanGroupLayer;
        }

        public string Name
        {
            get
            {
                return this.scanGroupLayer.LayerName;
            }
            set
            {
                using (var controller = new Data.Controllers.LayoutController())
                {
                    this.scanGroupLayer.LayerName = value;
                    controller.UpdateScanGroupLayer(this.scanGroupLayer);
                }
            }
        }
    }
}
