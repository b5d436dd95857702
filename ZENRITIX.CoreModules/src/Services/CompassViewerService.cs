/*
 * Holds one compass viewer tool and forwards rotation values to it. CreateWindow builds the view
 * model and registers it with the window manager; SetCompass then writes to that same instance.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.ViewModels.Tools;

namespace ZENRITIX.CoreModules.Services
{
    /// <summary>
    /// Provides functionality for creating a compass viewer tool and setting its rotation.
    /// </summary>
    public class CompassViewerService : Milabex.WPF.Services.Service, ICompassViewerService
    {
        private CompassViewerViewModel compassViewerViewModel;

        public CompassViewerService()
        {

        }

        internal void CreateWindow()
        {
            compassViewerViewModel = new CompassViewerViewModel();

            Milabex.WPF.Services.ServiceManager.GetService<IWindowManagerService>().RegisterTool(compassViewerViewModel, false);
        }

        /// <summary>
        /// CreateWindow must run first, because the view model field stays null until then.
        /// </summary>
        public void SetCompass(double value)
        {
            compassViewerViewModel.CompassRotation = value;
        }

    }
}
