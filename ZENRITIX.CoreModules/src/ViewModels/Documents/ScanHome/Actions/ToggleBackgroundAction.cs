/*
 * Flips the scan view's BackgroundVisible flag. Undo flips it again, so an execute followed by an
 * undo restores whatever visibility the background had before.
 */
using Milabex.WPF.Core.UndoRedo;


namespace ZENRITIX.CoreModules.ViewModels.Documents.ScanHome.Actions
{
    public class ToggleBackgroundAction : ScanAction
    {
        public ToggleBackgroundAction(ScanHomeViewModel viewModel)
            : base(viewModel)
        {
        }

        protected override void ExecuteCore()
        {
            ViewModel.BackgroundVisible = !ViewModel.BackgroundVisible;
        }

        protected override void UnExecuteCore()
        {
            ViewModel.BackgroundVisible = !ViewModel.BackgroundVisible;
        }
    }
}
