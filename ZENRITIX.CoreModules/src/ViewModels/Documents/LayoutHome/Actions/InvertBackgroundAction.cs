/*
 * Flips the layout's inverted-background setting and passes the new value to the DXF renderer. The
 * action reports that it cannot be undone and throws if undo is attempted anyway.
 */
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using System;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class InvertBackgroundAction: LayoutAction
    {
        public InvertBackgroundAction(LayoutManager layoutManager) : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Invert_background");
        }

        protected override void ExecuteCore()
        {
            LayoutManager.Settings.InvertBackground = !LayoutManager.Settings.InvertBackground;
            // Reads the setting after the flip, so the renderer always receives the state just
            // stored.
            LayoutManager.Renderer.DXFRenderer.SetBackgroundState(LayoutManager.Settings.InvertBackground);
        }

        public override bool CanUnExecute()
        {
            // Running the action a second time restores the previous background, but the undo
            // stack is not used for this.
            return false;
        }

        protected override void UnExecuteCore()
        {
            throw new NotSupportedException();
        }
    }
}
