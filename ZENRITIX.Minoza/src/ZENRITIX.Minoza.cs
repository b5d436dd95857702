/*
 * Module named Minoza. On Load it registers the OmniScan A-scan reader as a singleton service, and
 * adds the OmniScan import service only when RegistryHelper finds the Rdtiff.Data class.
 * Initialize and Unload do nothing.
 */
using ZENRITIX.Minoza.Services.Importers;
using Milabex.Core;
using Milabex.WPF.Bootstrap;
using Milabex.WPF.Services;

namespace ZENRITIX.Minoza
{
    public class MinozaModule : IModule
    {
        public string Name
        {
            get { return "Minoza"; }
        }

        public void Initialize()
        {
        }

        public void Load()
        {
            ServiceManager.AddService(typeof(OmniScanAScanReader), new OmniScanAScanReader(), ServiceLifetime.Singleton);

            if (RegistryHelper.FindClass("Rdtiff.Data"))
                ServiceManager.AddService(typeof(OmniScanImportService), new OmniScanImportService(), ServiceLifetime.Singleton);
        }

        public void Unload()
        {
        }
    }
}
