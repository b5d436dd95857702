/*
 * Flips the scan view's InvertBackground flag. Undo flips it again, so an execute followed by an
 * undo restores whatever value the flag had before.
 */
using Milabex.WPF.Core.UndoRedo;


namespace ZENRITIX.CoreModules.ViewModels.Documents.ScanHome.Actions
{
    public class InvertBackgroundAction : ScanAction
    {
        public InvertBackgroundAction(ScanHomeViewModel viewModel)
            : base(viewModel)
        {
        }

        protected override void ExecuteCore()
        {
            ViewModel.InvertBackground = !ViewModel.InvertBackground;
        }

        protected override void UnExecuteCore()
        {
            ViewModel.InvertBackground = !ViewModel.InvertBackground;
        }
    }
}
