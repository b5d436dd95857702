/*
 * Registers one shared RMS import service and one shared A-scan reader with the service manager
 * when the host loads the module; Initialize and Unload do nothing.
 */
using ZENRITIX.RMS.Services.Importers;
using Milabex.WPF.Bootstrap;
using Milabex.WPF.Services;

namespace ZENRITIX.RMS
{
    public class RMSModule : IModule
    {
        public string Name => "RMS";

        public void Initialize()
        {
        }

        public void Load()
        {
            ServiceManager.AddService(typeof(RMSImportService), new RMSImportService(), ServiceLifetime.Singleton);
            ServiceManager.AddService(typeof(RMSAScanReader), new RMSAScanReader(), ServiceLifetime.Singleton);
        }

        public void Unload()
        {
            
        }
    }
}
