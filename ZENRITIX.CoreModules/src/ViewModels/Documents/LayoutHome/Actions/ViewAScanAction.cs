using System.Windows;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.ViewModels.Tools;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using ZENRITIX.Core.Services;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    /// <summary>
    /// Action for viewing a displayed A-scan in the LayoutHome ribbon bar.
    /// </summary>
    public class ViewAScanAction : LayoutAction
    {
        private PinShape pinShape;

        /// <summary>
        /// Initializes an action for viewing a displayed A-scan in the LayoutHome ribbon bar.
        /// </summary>
        /// <param name="layoutManager">A layout manager.</param>
        /// <param name="pinShape">Shape of an A-scan pin which to view.</param>
        public ViewAScanAction(LayoutManager layoutManager, PinShape pinShape) : base(layoutManager)
        {
            this.pinShape = pinShape;
            this.Name = TranslationManager.Instance.Translate("View_ascan");
        }

        /// <summary>
        /// Carries out the viewing.
        /// </summary>
        protected override void ExecuteCore()
        {
            if (this.pinShape.ContentViewModel == null)
            {
                var aScanViewerViewModel = new NewAScanViewerViewModel();
                aScanViewerViewModel.LayoutManager = this.LayoutManager;
                pinShape.ContentViewModel = aScanViewerViewModel;
                ((NewAScanViewerViewModel)pinShape.ContentViewModel).Title = string.Format("AScan Pin View [{0}]", this.pinShape.Marker.Index);

                ServiceManager.GetService<IWindowManagerService>().AddFloatingTool(pinShape.ContentViewModel);
                pinShape.RefreshContentWindow();
                aScanViewerViewModel.IsEditEnabled = false;
            }
        }

        /// <summary>
        /// Undoes the action of viewing.
        /// </summary>
        protected override void UnExecuteCore()
        {
            throw new System.NotSupportedException();
        }
    }
}
