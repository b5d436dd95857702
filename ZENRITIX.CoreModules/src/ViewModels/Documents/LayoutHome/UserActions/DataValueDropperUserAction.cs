using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;
using ZENRITIX.Data.EF;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
  /// <summary>
  /// User action for picking up the measurement at a selected position.
  /// </summary>
  public class DataValueDropperUserAction : BaseLayoutUserAction
  {
    private Cursor dropperCursor;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="layoutManager">Layout manager.</param>
    /// <param name="viewModel">Current view model.</param>
    public DataValueDropperUserAction(LayoutManager layoutManager, LayoutHomeViewModel viewModel)
      : base(layoutManager, viewModel)
    {
      LoadCursor();
    }

    /// <summary>
    /// Load the pick up cursor.
    /// </summary>
    private void LoadCursor()
    {
      Uri uri = new Uri("/ZENRITIX.CoreModules;component/Views/Images/Cursors/dropper.cur", UriKind.Relative);
      StreamResourceInfo info = Application.GetResourceStream(uri);
      dropperCursor = new Cursor(info.Stream);
    }

    /// <summary>
    /// Start the user action.
    /// </summary>
    public override void Start()
    {
      ViewModel.DoSetToolMode("None");
      ViewModel.ActiveCursor = dropperCursor;
      LayoutManager.Selection.Clear();
      ViewModel.CursorQueryEnabled = false;
    }

    /// <summary>
    /// Finish the user action.
    /// </summary>
    public override void Finish()
    {
      ViewModel.DoSetToolMode("Select");
    }

    /// <summary>
    /// Mouse down.
    /// </summary>
    /// <param name="args">Mouse event arguments.</param>
    public override void MouseDown(MouseButtonEventArgs args)
    {
      Point screenPoint = args.GetPosition(args.Source as IInputElement);
      screenPoint = new Point(screenPoint.X - 20, screenPoint.Y - 20);
      Point worldPosition = LayoutManager.Renderer.GetWorldPosition(screenPoint);
      LayoutManager.Renderer.GetMeasurement(worldPosition);

      Finish();
    }
  }
}
