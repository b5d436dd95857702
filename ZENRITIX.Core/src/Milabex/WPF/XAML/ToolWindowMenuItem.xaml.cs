/*
 * A menu item that, when clicked, activates a given tool view model's window through the window
 * manager service. With openAsFloating set, each click first sets the view model's default dock to
 * Floating and clears its dock group before activation.
 */
using Milabex.WPF.Core;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Core.Services;
using Milabex.WPF.Services;

namespace Milabex.WPF.XAML
{
    public class ToolWindowMenuItem : MenuItemEx
    {
        private ToolItemViewModel toolItemViewModel;
        private bool openAsFloating;

        public ToolWindowMenuItem(string id, string header, ToolItemViewModel toolItemViewModel, bool openAsFloating) : base(id, header)
        {
            this.toolItemViewModel = toolItemViewModel;
            this.openAsFloating = openAsFloating;

            this.Command = new DelegateCommand(ShowWindow);
        }

        private void ShowWindow(object param)
        {
            if (openAsFloating)
            {
                toolItemViewModel.DefaultDock = Milabex.WPF.Core.DockLocation.Floating;
                toolItemViewModel.DockGroup = "";
            }
            ServiceManager.GetService<IWindowManagerService>().ActivateTool(toolItemViewModel, false);
        }
    }
}
