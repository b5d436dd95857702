/*
 * Registers the ThetaScan import services with the service manager on Load; Initialize and Unload
 * do nothing, and the module reports that it needs C-scan data.
 */
namespace ZENRITIX.ThetaScan
{
    using ZENRITIX.ThetaScan.Services.Importers;
    using Milabex.WPF.Bootstrap;
	using Milabex.WPF.Services;

    public class ThetaScanModule : IModule
    {
        public string Name
        {
            get { return "ThetaScan"; }
        }

        public void Initialize()
        {
        }

        public void Load()
        {
			// Both services are registered under their concrete types.
			ServiceManager.AddService(typeof(CombinedThetaScanImportService), new CombinedThetaScanImportService());
			ServiceManager.AddService(typeof(ThetaScanV2AScanReader), new ThetaScanV2AScanReader());
        }

        public void Unload()
        {
        }

        public bool RequiresCScanData
        {
            get { return true; }
        }
    }
}
