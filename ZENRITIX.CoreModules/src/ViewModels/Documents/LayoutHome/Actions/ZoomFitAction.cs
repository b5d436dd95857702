using System;
using System.Linq;
using System.Windows;
using ZENRITIX.CoreModules.Graphics.Layouts;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using ZENRITIX.Core.Services;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    /// <summary>
    /// Action for fitting the zoom of the current Layout document in the LayoutHome ribbon bar.
    /// </summary>
    public class ZoomFitAction : LayoutAction
    {
        Point oldDisplayCenter;
        double oldDisplayZoom;

        /// <summary>
        /// Initializes an action for fitting the zoom of the current Layout document in the LayoutHome ribbon bar.
        /// </summary>
        /// <param name="layoutManager">A layout manager.</param>
        public ZoomFitAction(LayoutManager layoutManager) : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Zoom_fit");

            this.oldDisplayCenter = this.LayoutManager.Renderer.DisplayCenter;
            this.oldDisplayZoom = this.LayoutManager.Renderer.DisplayZoom;
        }

        protected override void ExecuteCore()
        {
            // Start fitting zoom only if there is something to display
            var layoutBounds = this.LayoutManager.Renderer.GetLayoutBounds();
            if (layoutBounds != Rect.Empty)
            {
                var screenBounds = this.LayoutManager.Renderer.GetVisibleBounds();

                var worldWidth = screenBounds.Width / LayoutManager.Renderer.DisplayZoom;
                var worldHeight = screenBounds.Height / LayoutManager.Renderer.DisplayZoom;
                var ratioX = layoutBounds.Width / worldWidth;
                var ratioY = layoutBounds.Height / worldHeight;

                this.LayoutManager.Renderer.DisplayZoom = Math.Max(ratioX, ratioY);
                this.LayoutManager.Renderer.DisplayCenter = layoutBounds.GetCenter();

                LayoutManager.ForceDraw();
            }
            else
            {
                ServiceManager.GetService<IWindowManagerService>().ShowWarning(TranslationManager.Instance.Translate("No_content_in_layout"));
            }
        }

        protected override void UnExecuteCore()
        {
            LayoutManager.Renderer.DisplayCenter = oldDisplayCenter;
            LayoutManager.Renderer.DisplayZoom = oldDisplayZoom;

            LayoutManager.ForceDraw();
        }
    }
}
