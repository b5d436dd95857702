/*
 * Module entry point named Floormap, the same name that SimsTankImportService returns as
 * RequireModule. Load registers the 3D, VS2i and SIMS tank import services as singletons with
 * ServiceManager, then creates a CalibrationViewerService and registers its viewer window type.
 * Initialize and Unload are empty, so nothing registered by Load is removed on unload.
 */
using ZENRITIX.Data.Controllers;
using ZENRITIX.Floormap.Services;
using ZENRITIX.Floormap.Services.Importers;
using Milabex.WPF.Bootstrap;
using Milabex.WPF.Services;

namespace ZENRITIX.Floormap3D
{
    public class FloormapModule : IModule
    {
        #region Services
        private CalibrationViewerService calibrationViewerService;
        #endregion Services

        #region Properties
        public string Name
        {
            get { return "Floormap"; }
        }
        #endregion Properties

        #region Public Methods
        public void Initialize() { }

        public void Load()
        {
            ServiceManager.AddService(typeof(Floormap3DImportService), new Floormap3DImportService(), ServiceLifetime.Singleton);
            ServiceManager.AddService(typeof(FloormapVS2iImportService), new FloormapVS2iImportService(), ServiceLifetime.Singleton);
            ServiceManager.AddService(typeof(SimsTankImportService), new SimsTankImportService(), ServiceLifetime.Singleton);
            
            // Initialize Services
            calibrationViewerService = new CalibrationViewerService();
            calibrationViewerService.CreateWindow();
 		}

        public void Unload()
        {
        }
        #endregion Public Methods
    }  
}
