/*
 * Declares a layout user action that only passes its layout manager and view model to the base
 * class.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
  public class EditPlateUserAction : BaseLayoutUserAction
  {
    public EditPlateUserAction(LayoutManager layoutManager,
    LayoutHomeViewModel viewModel)
    : base(layoutManager, viewModel)
    {
    }
  }
}
