/*
 * Moves an existing A-scan lock to the context-menu point, but only within the scan currently
 * under reanalysis. With a lock active and the select tool active, it looks up the primary scan at
 * that world point. It then compares that scan's ScanId with the Id of the reanalysis scan from
 * IAScanViewerService. A match reloads the A-scan at the new point and moves the location marker;
 * a different or missing scan shows a warning instead.
 */
namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    using ZENRITIX.Core.Services;
    using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions;
    using ZENRITIX.CoreModules.Graphics.Shapes;
    using ZENRITIX.Data.Model;
    using ZENRITIX.CoreModules.Graphics;
    using Milabex.Core;
    using ZENRITIX.Data.Controllers;
    using Milabex.WPF.Services;
    using Milabex.WPF.Core;
    using Milabex.WPF.Core.UndoRedo;
    using ZENRITIX.Data.EF;
    using Milabex.WPF.Localization;
    using ZENRITIX.CoreModules.Services;
    using ZENRITIX.Core.WPF;

    public class MoveAScanLockAction : LayoutAction
    {
        /// <summary>
        /// The Layout Home ViewModel
        /// </summary>
        private LayoutHomeViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="MoveAScanLockAction"/> class.
        /// </summary>
        /// <param name="viewModel">The Layout Home ViewModel</param>
        public MoveAScanLockAction(LayoutManager layoutManager, LayoutHomeViewModel viewModel)
            : base(layoutManager)
        {
            this.viewModel = viewModel;
        }

        /// <summary>
        /// Executes the action.
        /// </summary>
        protected override void ExecuteCore()
        {
            // Without an active lock, which LockAScanAction sets, nothing happens.
            if (this.LayoutManager.AScanLockActive)
            {
                var selectUserAction = this.viewModel.ActiveUserAction as SelectUserAction;

                if (selectUserAction != null)
                {
                    float position; // dummy float not used here but has to be passed to the ScanManager
                    System.Windows.Point positionInfo;

                    var worldPos = selectUserAction.ContextMenuWorldSelectPoint;

                    // Same lookup as LockAScanAction: positionInfo feeds LoadAScan, and the
                    // composition mode is passed as the blend mode.
                    var highestScanInSelection = this.LayoutManager.Renderer.ScanManager.GetPrimaryScanAtPoint(worldPos.X, worldPos.Y, (BlendMode)this.LayoutManager.Renderer.ActiveView.CompositionMode, out position, out positionInfo);

                    var analysisScan = ServiceManager.GetService<IAScanViewerService>().GetReanalysisScan();

                    // If the service has no reanalysis scan, the action ends quietly, with no
                    // warning.
                    if (analysisScan != null)
                    {
                        if (highestScanInSelection != null && highestScanInSelection.ScanId == analysisScan.Id)
                        {
                            // Reload AScan!
                            ServiceManager.GetService<IAScanViewerService>().LoadAScan(this.viewModel, analysisScan, highestScanInSelection, this.LayoutManager.Renderer.ActiveView, positionInfo, worldPos);

                            // The marker was added to the renderer when the lock was made, so only
                            // its Position changes here.
                            this.LayoutManager.Renderer.AscanLocationShape.Position = worldPos.ToVector2();

                            this.LayoutManager.ForceDraw();
                        }
                        else
                        {
                            // Reached when no scan lies under the point or when a different scan
                            // does. The marker and the A-scan stay where they were.
                            ServiceManager.GetService<IWindowManagerService>().ShowWarning("Lock location can only be moved within the active scan");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Un Executes the action.
        /// </summary>
        protected override void UnExecuteCore()
        {
        }
    }
}
