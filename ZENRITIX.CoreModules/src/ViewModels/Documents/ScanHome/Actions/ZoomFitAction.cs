/*
 * Fits the whole scan into the renderer by centring the view on the origin and choosing a zoom
 * from the scan and control sizes. The previous centre and zoom are recorded, but CanUnExecute
 * returns false.
 */
using Milabex.WPF.Core.UndoRedo;
using System;
using System.Windows;


namespace ZENRITIX.CoreModules.ViewModels.Documents.ScanHome.Actions
{
    public class ZoomFitAction : ScanAction
    {
        private Point originalDisplayCenter;
        private double originalDisplayZoom;

        public ZoomFitAction(ScanHomeViewModel viewModel)
            : base(viewModel)
        {
        }

        protected override void ExecuteCore()
        {
            var scanBounds = ViewModel.ScanRenderer.GetScanBounds();
            if (scanBounds.IsEmpty)
                return;
            // The bounds are recentred on the origin, so the centre set below is always (0, 0),
            // whatever the position of scanBounds.
            Rect bounds = new Rect(-scanBounds.Width / 2, -scanBounds.Height / 2, scanBounds.Width, scanBounds.Height);

            var controlWidth = ViewModel.ScanRenderer.Width;
            var controlHeight = ViewModel.ScanRenderer.Height;

            // Zoom is scan units per control pixel. A 400 by 200 scan in an 800 by 800 control
            // gives 0.5 and 0.25, and the larger value, 0.5, keeps both sides in view.
            var zoomX = scanBounds.Width / controlWidth;
            var zoomY = scanBounds.Height / controlHeight;

            originalDisplayCenter = ViewModel.DisplayCenter;
            originalDisplayZoom = ViewModel.DisplayZoom;

            ViewModel.DisplayCenter = new Point(bounds.Left + (bounds.Width / 2), bounds.Top + (bounds.Height / 2));

            ViewModel.DisplayZoom = Math.Max(zoomX, zoomY) ;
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
