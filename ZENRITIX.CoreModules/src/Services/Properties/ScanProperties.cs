/*
 * Read-only property grid view of a scan that shows only its name. Refresh has nothing to do
 * because Name reads from the scan on each call.
 */
using Milabex.WPF.Core;
using ZENRITIX.Data.EF;
using Milabex.WPF.Core.UndoRedo;
using System.ComponentModel;

namespace ZENRITIX.CoreModules.Services.Properties {
    public class ScanProperties : ViewModelBase, IProperties {
        private Scan scan;

        public ScanProperties(Scan scan) {
            this.scan = scan;
        }

        [Category("General")]
        [DisplayName("Name")]
        public string Name {
            get {
                return scan.Name;
            }
        }

        public void Refresh() {
        }
    }
}
