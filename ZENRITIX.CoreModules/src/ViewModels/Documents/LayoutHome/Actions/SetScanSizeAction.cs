/*
 * Changes a scan's ScaleX and ScaleY and can undo the change. After each change the scan
 * recalculates its bounds and raises its bounds-changed notification, and the layout is redrawn.
 */
using System.Windows;
using Milabex.WPF.Core.UndoRedo;
using ZENRITIX.CoreModules.Views.Documents.LayoutHome;
using Milabex.WPF.Services;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Graphics.Renderers.Tools;
using Milabex.Core;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.Data.Model;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.Data.EF;
using Milabex.WPF.Localization;
using ZENRITIX.Data.Controllers;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class SetScanSizeAction : LayoutAction
    {
        double sizeX;
        double sizeY;

        double previousSizeX;
        double previousSizeY;

        ScanLayoutInfo scanLayoutInfo;

        public SetScanSizeAction(LayoutManager layoutManager, ScanLayoutInfo scanLayoutInfo, double sizeX, double sizeY)
            : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Resize_scan");
            this.sizeX = sizeX;
            this.sizeY = sizeY;

            // The previous scale is captured when the action is built, so undo returns to those
            // values even if the scale changed before ExecuteCore ran. For example, 1.0 set to 2.0
            // and then undone goes back to 1.0.
            this.previousSizeX = scanLayoutInfo.ScaleX;
            this.previousSizeY = scanLayoutInfo.ScaleY;

            this.scanLayoutInfo = scanLayoutInfo;
        }

        protected override void ExecuteCore()
        {
            scanLayoutInfo.ScaleX = sizeX;
            scanLayoutInfo.ScaleY = sizeY;

            // Bounds are recalculated before the notification, so listeners see the new size.
            scanLayoutInfo.RecalculateBounds();
            scanLayoutInfo.RaiseBoundsChanged();

            LayoutManager.ForceDraw();
        }

        protected override void UnExecuteCore()
        {
            scanLayoutInfo.ScaleX = previousSizeX;
            scanLayoutInfo.ScaleY = previousSizeY;

            scanLayoutInfo.RecalculateBounds();
            scanLayoutInfo.RaiseBoundsChanged();

            LayoutManager.ForceDraw();
        }
    }
}
