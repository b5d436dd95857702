/*
 * Resets the view to zoom 1 centred on a given point, or on the origin when built without one. It
 * only moves the view, reports that it cannot be undone, and UnExecuteCore throws.
 */
using ZENRITIX.Data.Model;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using System;
using System.Windows;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class CenterDisplayAction : LayoutAction
    {
        private Point center;
        public CenterDisplayAction(LayoutManager layouManager) : base(layouManager)
        {
            this.center = new Point(0, 0);
        }
        public CenterDisplayAction(LayoutManager layouManager, Point center) : base(layouManager)
        {
            this.Name = TranslationManager.Instance.Translate("Center_view");

            this.center = center;
        }

        protected override void ExecuteCore()
        {
            // Zoom is always reset to 1, so the previous zoom level is not kept.
            LayoutManager.Renderer.DisplayZoom = 1;
            LayoutManager.Renderer.DisplayCenter = center;

            this.LayoutManager.ForceDraw();
        }

        protected override void UnExecuteCore()
        {
            throw new NotSupportedException();
        }

        public override bool CanUnExecute()
        {
            return false;
        }
    }
}
