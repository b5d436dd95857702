/*
 * Plugs the MFLi3000 C-scan importer into the host: loading registers one new import service
 * instance with the service manager, while initialization and unloading do nothing.
 */
using Milabex.WPF.Bootstrap;
using ZENRITIX.MFLi3000.Services.Importers;
using Milabex.WPF.Services;
using static Milabex.WPF.Services.ServiceManager;
namespace ZENRITIX.MFLi3000
{
    public class MFLi3000Module : IModule
    {
        public string Name => "MFLi3000";

        public void Initialize()
        {
            // Nothing to initialize
        }

        public void Load()
        {
            // The service is registered under the importer's own concrete type as its key.
            AddService(typeof(MFLi3000CScanImportService), new MFLi3000CScanImportService());
        }

        public void Unload()
        {
            // Nothing to unload
        }

        public bool RequiresCScanData => false;

    }
}
