/*
 * Defines a docked tool window for the layout comparer. It holds no data of its own. Its
 * constructor sets the translated title and places it in the LEFT_LOWER_TOOLS group on the left.
 */
using ZENRITIX.Core.ViewModels;
using Milabex.WPF.Localization;
using Milabex.WPF.ViewModels;

namespace ZENRITIX.CoreModules.ViewModels.Tools
{
    public class LayoutComparerViewModel : ToolItemViewModel
    {
     
        #region Constructors

        public LayoutComparerViewModel()
        {
            ConfigureWindow();
        }


       
        #endregion Constructors


        #region Configuration


        /// <summary>
        /// Configures the view model.
        /// </summary>
        private void ConfigureWindow()
        {
            Title = TranslationManager.Instance.Translate("Layout_comparer");
            DefaultDock = Milabex.WPF.Core.DockLocation.Left;
            DockGroup = "LEFT_LOWER_TOOLS";
        }

        #endregion
    }
}
