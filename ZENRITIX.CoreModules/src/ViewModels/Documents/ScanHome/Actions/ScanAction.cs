/*
 * Base for scan view actions; stores the ScanHomeViewModel they act on, readable only by
 * subclasses.
 */
using Milabex.WPF.Core.UndoRedo;


namespace ZENRITIX.CoreModules.ViewModels.Documents.ScanHome.Actions
{
    public abstract class ScanAction : BaseAction
    {
        protected ScanHomeViewModel ViewModel { get; private set; }

        public ScanAction(ScanHomeViewModel viewModel)
        {
            ViewModel = viewModel;
        }
    }
}
