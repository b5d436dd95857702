/*
 * Draws a rectangular inspection area by dragging and then asks for its name and notes. The left
 * press creates an Area record at the snapped point and an AreaShape preview. Moves stretch its
 * bottom-right corner, capped at 4000 per side, and report the size in the status bar. Mouse-up
 * clears the preview and returns to Select mode. Only a drag larger than 10 on both sides calls
 * Finish, which shows the dialog and, if it is confirmed, adds the shape through AddShapeAction.
 */
using System;
using System.Windows;
using System.Windows.Input;

using ZENRITIX.Core.ViewModels;

using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.CoreModules.ViewModels.Dialogs;

using Milabex.WPF.Services;
using Milabex.WPF.Localization;
using ZENRITIX.Core.Services;
using ZENRITIX.Data.EF;
using Milabex.WPF.Core.UndoRedo;


namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
  public class AddInspectionAreaUserAction : BaseLayoutUserAction
  {
    private Cursor areaCursor;
    private AreaShape areaShape = null;
    private Area area = null;
    /// <summary>
    /// In View mode the new Area is tied to the active view; otherwise ViewId is left unset.
    /// </summary>
    private ShapeDisplayMode shapeDisplayMode;

    public AddInspectionAreaUserAction(LayoutManager layoutManager, LayoutHomeViewModel layoutHomeViewModel, ShapeDisplayMode shapeDisplayMode)
      : base(layoutManager, layoutHomeViewModel)
    {
      this.shapeDisplayMode = shapeDisplayMode;
      LoadCursor();
    }

    private void LoadCursor()
    {
      var info = System.Windows.Application.GetResourceStream(new Uri(@"/ZENRITIX.CoreModules;component/Views/Images/Cursors/rectangle_select.cur", UriKind.Relative));
      areaCursor = new Cursor(info.Stream);
    }

    public override void Start()
    {
      ViewModel.DoSetToolMode("None");
      ViewModel.ActiveCursor = areaCursor;
      this.LayoutManager.Selection.Clear();
      ViewModel.CursorQueryEnabled = false;
    }

    public override void Finish()
    {
      ViewModel.DoSetToolMode("Select");
      this.LayoutManager.Renderer.DesignShape = null;
      AddInspectionAreaDialogViewModel viewModel = new AddInspectionAreaDialogViewModel();
      bool? result = ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Add_inspection_area"), "Views/Images/toolbar/magnifier.png", viewModel);

      //Proceed only if dialog ok is received
      if (result.HasValue && result.Value == true)
      {
        // Name and Notes from the dialog replace the defaults before the shape's content window is
        // refreshed and the shape is added.
        areaShape.Area.Name = viewModel.Name;
        areaShape.Area.Notes = viewModel.Notes;
        areaShape.RefreshContentWindow();
        this.LayoutManager.ActionManager.Execute(new AddShapeAction(this.LayoutManager, areaShape),true);
      }
      else
      {
        ViewModel.DoSetToolMode("Select");
      }
    }

    public override void MouseDown(MouseButtonEventArgs args)
    {
      if (args.ChangedButton == MouseButton.Right)
      {
        //Do not show context menu, instead, cancel the add inspection area action
        ViewModel.DoSetToolMode("Select");
        return;
      }

      if (args.ChangedButton == MouseButton.Left)
      {
        CaptureMouse(args.Source);

        Point relPoint = args.GetPosition((IInputElement)args.Source);
        // center the position
        relPoint = new Point(relPoint.X - 20, relPoint.Y - 20);

        Point worldPos = this.LayoutManager.Renderer.GridManager.SnapToGrid(this.LayoutManager.Renderer.GetWorldPosition(relPoint), IsKeyPressed(Key.System));

        // Start and end begin at the same point, and Y is stored negated: a world point (10,30)
        // gives StartY and EndY of -30.
        area = new Area() { Name = "Inspection Area", StartX = worldPos.X, StartY = -worldPos.Y, EndX = worldPos.X, EndY = -worldPos.Y, LayoutId = this.LayoutManager.Layout.Id };

        if (shapeDisplayMode == ShapeDisplayMode.View)
        {
          area.ViewId = ViewModel.ActiveView.Id;
        }

        areaShape = new AreaShape(area, this.LayoutManager);
        this.LayoutManager.Renderer.DesignShape = areaShape;
      }
    }

    public override void MouseMove(MouseEventArgs args)
    {
      if (areaShape != null)
      {
        Point relPoint = args.GetPosition((IInputElement)args.Source);
        // center the position
        relPoint = new Point(relPoint.X - 20, relPoint.Y - 20);

        Point worldPos = this.LayoutManager.Renderer.GridManager.SnapToGrid(this.LayoutManager.Renderer.GetWorldPosition(relPoint), IsKeyPressed(Key.System));
        areaShape.BottomRight = worldPos;
        // Example: dragging to a width of 5000 leaves Width at 4000. The status bar shows absolute
        // values of the clamped size.
        if (areaShape.Width > 4000) { areaShape.Width = 4000; }
        if (areaShape.Height > 4000) { areaShape.Height = 4000; }


        (ViewModel.StatusBar as LayoutHomeStatusBarViewModel).Size = new Size(Math.Abs(areaShape.Width), Math.Abs(areaShape.Height));

        ViewModel.ForceDraw();
      }
    }

    public override void MouseUp(MouseButtonEventArgs args)
    {
      this.LayoutManager.Renderer.DesignShape = null;
      ReleaseMouse(args.Source);
      ViewModel.DoSetToolMode("Select");

      // A drag of 8 by 50 fails this test, so no dialog opens and no area is added. The single &
      // evaluates both sides, giving the same result as && here.
      if (areaShape.Width > 10 & areaShape.Height > 10)
      {
        Finish();
      }
    }
  }
}
