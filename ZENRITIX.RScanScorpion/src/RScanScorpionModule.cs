/*
 * Plugs the BScan crawler module into the host. Load registers one combined importer for .xps and
 * .bsn files and one A-scan reader with the service manager, each keyed by its own type.
 * Initialize and Unload do nothing.
 */
using Milabex.Core;
using Milabex.DSP.UT;
using Milabex.IO.AScan;
using Milabex.WPF.Bootstrap;
using Milabex.WPF.Services;

using ZENRITIX.CoreModules.Maths;
using ZENRITIX.CoreModules.Services.Importers;
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using ZENRITIX.RScanScorpion.ServicesManager.Importers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Controllers;
using System.Windows;
using ZENRITIX.CoreModules.Services;

using SD = System.Drawing;
using SIO = Milabex.IO;
using Milabex.DSP.Color;

namespace ZENRITIX.RScanScorpion
{
    public class RScanScorpionModule : IModule
    {
        public string Name
        {
            get { return "BScan"; }
        }

        public void Initialize()
        {

        }

        public void Load()
        {
            ServiceManager.AddService(typeof(CombinedRScanImportService), new CombinedRScanImportService());
            ServiceManager.AddService(typeof(RScanScorpionAscanReader), new RScanScorpionAscanReader());
        }

        public void Unload()
        {

        }

        /// <summary>
        /// Constant true: the module reports that it requires C-scan data.
        /// </summary>
        public bool RequiresCScanData => true;
    }
}
