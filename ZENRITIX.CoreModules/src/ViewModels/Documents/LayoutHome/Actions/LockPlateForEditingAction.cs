using ZENRITIX.Data.Controllers;
namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    using ZENRITIX.Core.Services;
    using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions;
    using ZENRITIX.CoreModules.Graphics.Shapes;
    using ZENRITIX.Data.Model;
    using ZENRITIX.CoreModules.Graphics;
    using Milabex.Core;
    using Milabex.WPF.Services;
    using Milabex.WPF.Core;
    using Milabex.WPF.Core.UndoRedo;
    using ZENRITIX.Data.EF;
    using Milabex.WPF.Localization;
    using ZENRITIX.Data.Controllers;
    using System.Windows;

    public class LockPlateForEditingAction : LayoutAction
    {
        /// <summary>
        /// The Layout Home ViewModel
        /// </summary>
        private LayoutHomeViewModel layoutHomeViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="LockPlateForEditingAction"/> class.
        /// </summary>
        /// <param name="layoutManager">The layout manager.</param>
        /// <param name="viewModel">The Layout Home ViewModel</param>
        public LockPlateForEditingAction(LayoutManager layoutManager, LayoutHomeViewModel viewModel)
            : base(layoutManager)
        {
            layoutHomeViewModel = viewModel;
        }

        /// <summary>
        /// Executes the action.
        /// </summary>
        protected override void ExecuteCore()
        {
            MessageBox.Show("Lock Plate");
        }

        /// <summary>
        /// Un Executes the action.
        /// </summary>
        protected override void UnExecuteCore()
        {
            MessageBox.Show("Unlock Plate");
        }
    }
}
