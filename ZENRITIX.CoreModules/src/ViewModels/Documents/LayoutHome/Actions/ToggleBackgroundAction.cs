using System;
using ZENRITIX.CoreModules.Graphics.Layouts;
using Milabex.WPF.Localization;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    /// <summary>
    /// Action for toggling backgrounds in the LayoutHome ribbon bar.
    /// </summary>
    public class ToggleBackgroundAction : LayoutAction
    {
        /// <summary>
        /// Initializes an action for toggling backgrounds in the LayoutHome ribbon bar.
        /// </summary>
        /// <param name="layoutManager">A layout manager.</param>
        public ToggleBackgroundAction(LayoutManager layoutManager) : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Toggle_background");
        }

        /// <summary>
        /// Carries out the background toggling.
        /// </summary>
        protected override void ExecuteCore()
        {
            // Toggle background
            this.LayoutManager.Settings.BackgroundVisible = !this.LayoutManager.Settings.BackgroundVisible;
        }

        /// <summary>
        /// Undoes the action of toggling backgrounds.
        /// </summary>
        protected override void UnExecuteCore()
        {
            // Toggle background
            this.LayoutManager.Settings.BackgroundVisible = !this.LayoutManager.Settings.BackgroundVisible;
        }
    }
}
