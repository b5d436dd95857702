/*
 * Creates and registers the layout comparer tool window. The window manager is resolved once, at
 * construction, and reused when CreateWindow builds the view model.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.ViewModels.Tools;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.Services
{
    /// <summary>
    /// Provides functionality for comparing Baseline and Monitor reference layouts.
    /// </summary>
    public class LayoutComparerService : Service, ILayoutComparerService
    {
        private LayoutComparerViewModel layoutComparerViewModel;
        /// <summary>
        /// This is cached in the constructor, so the window manager service must already be
        /// registered when this service is constructed.
        /// </summary>
        private IWindowManagerService windowManager;


        public LayoutComparerService()
        {
            windowManager = ServiceManager.GetService<IWindowManagerService>();
        }

        internal void CreateWindow()
        {
            // Each call replaces the stored view model with a new one and registers that new
            // instance.
            layoutComparerViewModel = new LayoutComparerViewModel();

            windowManager.RegisterTool(layoutComparerViewModel, false);
        }

    }
}
