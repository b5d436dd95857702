/*
 * Saves the layout by asking the ShapeManager and then the ScanManager to save. UnExecuteCore is
 * empty, so undoing this action changes nothing.
 */
using System.Windows;
using Milabex.WPF.Core.UndoRedo;
using ZENRITIX.CoreModules.Views.Documents.LayoutHome;
using Milabex.WPF.Services;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Graphics.Renderers.Tools;
using Milabex.Core;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using Milabex.Collections;
using ZENRITIX.Data.Model;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.Graphics.Renderers;
using Milabex.Wpf.Presentation.Renderers;
using ZENRITIX.Core.Events;
using Milabex.WPF.Localization;


namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    /// <summary>
    /// Holds no state beyond the LayoutManager, so each execution simply saves the current layout
    /// again.
    /// </summary>
    public class SaveLayoutAction : LayoutAction
    {
        public SaveLayoutAction(LayoutManager layoutManager)
            : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Save_layout");
        }

        protected override void ExecuteCore()
        {
            LayoutManager.Renderer.ShapeManager.Save();
            LayoutManager.Renderer.ScanManager.Save();
        }

        protected override void UnExecuteCore()
        {
        }
    }
}
