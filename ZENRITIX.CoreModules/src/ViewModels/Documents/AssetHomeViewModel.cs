/*
 * A document view model that keeps the Location it was built with and fetches the window manager
 * service once, when it is constructed.
 */
using ZENRITIX.Core;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Data.EF;
using ZENRITIX.LicenseServer.Data;
using Milabex.Core;
using Milabex.WPF.Commands;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System.Windows;

namespace ZENRITIX.CoreModules.ViewModels.Documents
{
    public class AssetHomeViewModel : DocumentItemViewModel
    {
        private Location location;
        private IWindowManagerService windowManager;
        /// <summary>
        /// The window manager is fetched from ServiceManager here, so the service must already be
        /// registered before this view model is created.
        /// </summary>
        public AssetHomeViewModel(Location location)
        {
            this.location = location;
            this.windowManager = ServiceManager.GetService<IWindowManagerService>();

        }
    }
}
