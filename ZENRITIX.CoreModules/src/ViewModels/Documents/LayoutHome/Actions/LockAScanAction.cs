/*
 * Locks the A-scan view to the scan under the context-menu point. This runs only when no lock is
 * active and the active tool is the select action. It finds the primary scan at that world point,
 * places the A-scan location marker there, and sets the layout manager's AScanLockActive flag. It
 * then loads the A-scan and starts reanalysis through IAScanViewerService, and marks the scan as
 * the renderer's ReprocessingScan. MoveAScanLockAction and UnlockAScanAction depend on the flag
 * and the marker set here.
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

    public class LockAScanAction : LayoutAction
    {
        /// <summary>
        /// The Layout Home ViewModel
        /// </summary>
        private LayoutHomeViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="LockAScanAction"/> class.
        /// </summary>
        /// <param name="viewModel">The Layout Home ViewModel</param>
        public LockAScanAction(LayoutManager layoutManager, LayoutHomeViewModel viewModel)
            : base(layoutManager)
        {
            this.viewModel = viewModel;
        }

        /// <summary>
        /// Determines whether this instance can un execute.
        /// </summary>
        /// <returns>True if can un execute, otherwise false.</returns>
        public override bool CanUnExecute()
        {
            return false;
        }

        /// <summary>
        /// Executes the action.
        /// </summary>
        protected override void ExecuteCore()
        {
            // A second lock while one is already active does nothing, not even a redraw.
            if (this.LayoutManager.AScanLockActive == false)
            {
                var selectUserAction = this.viewModel.ActiveUserAction as SelectUserAction;

                if (selectUserAction != null)
                {
                    float position; // dummy float not used here but has to be passed to the ScanManager
                    System.Windows.Point positionInfo;

                    var worldPos = selectUserAction.ContextMenuWorldSelectPoint;

                    // The active view's composition mode is passed as the blend mode. The
                    // positionInfo from this query goes on to LoadAScan.
                    var highestScanInSelection = this.LayoutManager.Renderer.ScanManager.GetPrimaryScanAtPoint(worldPos.X, worldPos.Y, (BlendMode)this.LayoutManager.Renderer.ActiveView.CompositionMode, out position, out positionInfo);

                    if (highestScanInSelection == null)
                    {
                        // If no scan lies under the point, return before any state changes and
                        // without redrawing.
                        return;
                    }

                    this.LayoutManager.Renderer.AscanLocationShape.Position = selectUserAction.ContextMenuWorldSelectPoint.ToVector2();
                    this.LayoutManager.Renderer.AddShape(this.LayoutManager.Renderer.AscanLocationShape, false);

                    var ascanViewerService = ServiceManager.GetService<IAScanViewerService>();

                    // Set before the service calls below; UnlockAScanAction clears it again.
                    this.LayoutManager.AScanLockActive = true;

                    using (var scanController = new ScanController())
                    {
                        // The scan record is read by Id inside this controller's scope and handed
                        // to both LoadAScan and StartReanalysis.
                        var scan = scanController.GetScan(highestScanInSelection.ScanId);

                        ascanViewerService.LoadAScan(this.viewModel, scan, highestScanInSelection, this.LayoutManager.Renderer.ActiveView, positionInfo, worldPos);

                        ascanViewerService.StartReanalysis(this.LayoutManager, scan, this.LayoutManager.Renderer.ActiveView);

                        // The tool window is opened only if the viewer is not already showing it.
                        if (ascanViewerService.IsToolActive == false)
                        {
                            ascanViewerService.ShowToolWindow(this.viewModel);
                        }
                    }

                    this.LayoutManager.Renderer.ReprocessingScan = highestScanInSelection;
                }

                // Runs whenever no lock was active, even if the active tool was not the select
                // action.
                this.LayoutManager.ForceDraw();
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
