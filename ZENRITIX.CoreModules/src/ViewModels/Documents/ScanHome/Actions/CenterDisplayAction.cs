/*
 * Resets the scan view to zoom 1 centred on the origin. CanUnExecute returns false, so the action
 * is not undone and UnExecuteCore does nothing.
 */
using Milabex.WPF.Core.UndoRedo;
using System.Windows;


namespace ZENRITIX.CoreModules.ViewModels.Documents.ScanHome.Actions
{
    public class CenterDisplayAction : ScanAction
    {
        public CenterDisplayAction(ScanHomeViewModel viewModel)
            : base(viewModel)
        {
        }

        protected override void ExecuteCore()
        {
            ViewModel.DisplayZoom = 1;
            ViewModel.DisplayCenter = new Point(0, 0);
        }

        protected override void UnExecuteCore()
        {
        }

        public override bool CanUnExecute()
        {
            return false;
        }
    }
}
