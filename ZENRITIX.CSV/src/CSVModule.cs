/*
 * Registers one CSVImportService instance with the ServiceManager as a singleton when the module
 * is loaded; Initialize and Unload do nothing.
 */
using ZENRITIX.CSV.Services.Importers;
using Milabex.WPF.Bootstrap;
using Milabex.WPF.Services;

namespace ZENRITIX.CSV {
    public class CSVModule : IModule {
        public string Name {
            get {
                return "CSV Importer";
            }
        }


        public void Initialize() {
        }

        public void Load() {
            ServiceManager.AddService(typeof(CSVImportService), new CSVImportService(), ServiceLifetime.Singleton);
        }

        public void Unload() {
        }
    }
}
