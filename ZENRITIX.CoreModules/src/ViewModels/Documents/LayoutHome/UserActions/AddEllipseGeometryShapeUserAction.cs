/*
 * Draws an ellipse by dragging: the left press fixes the snapped center, mouse moves size the
 * radii, and mouse-up commits. While dragging, the shape is shown as the renderer's DesignShape.
 * Finish clears that preview, returns to Select mode and runs an AddShapeAction through the action
 * manager.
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
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions;


namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
  public class AddEllipseGeometryShapeUserAction : BaseLayoutUserAction
  {
    private EllipseGeometryShape ellipseGeometryShape;
    private Cursor crossCursor;
    private Point centerPosition;

    public AddEllipseGeometryShapeUserAction(LayoutManager layoutManager, LayoutHomeViewModel layoutHomeViewModel)
      : base(layoutManager, layoutHomeViewModel)
    {
      LoadCursor();
    }

    private void LoadCursor()
    {
      var info = System.Windows.Application.GetResourceStream(new Uri(@"/ZENRITIX.CoreModules;component/Views/Images/Cursors/cross.cur", UriKind.Relative));
      crossCursor = new Cursor(info.Stream);
    }

    public override void Start()
    {
      ViewModel.DoSetToolMode("None");
      ViewModel.ActiveCursor = crossCursor;
      this.LayoutManager.Selection.Clear();
      ViewModel.CursorQueryEnabled = false;
    }

    public override void Finish()
    {
      this.LayoutManager.Renderer.DesignShape = null;
      ViewModel.DoSetToolMode("Select");
      this.LayoutManager.ActionManager.Execute(new AddShapeAction(this.LayoutManager, ellipseGeometryShape),true);
    }

    public override void MouseDown(MouseButtonEventArgs args)
    {
      if (args.ChangedButton == MouseButton.Right)
      {
        ViewModel.DoSetToolMode("Select");
        return;
      }

      if (args.ChangedButton == MouseButton.Left)
      {
        // The mouse is captured so moves and the release still reach this action if the pointer
        // leaves the element; MouseUp releases it.
        CaptureMouse(args.Source);

        Point relPoint = args.GetPosition((IInputElement)args.Source);
        // center the position
        relPoint = new Point(relPoint.X - 20, relPoint.Y - 20);

        // The snapped point becomes both the stored center and the new shape's Center.
        Point worldPos = this.LayoutManager.Renderer.GridManager.SnapToGrid(this.LayoutManager.Renderer.GetWorldPosition(relPoint), IsKeyPressed(Key.System));
        centerPosition = worldPos;


        ellipseGeometryShape = new EllipseGeometryShape(this.LayoutManager) { Center = centerPosition };
        this.LayoutManager.Renderer.DesignShape = ellipseGeometryShape;

      }
    }

    public override void MouseMove(MouseEventArgs args)
    {
      Point relPoint = args.GetPosition((IInputElement)args.Source);
      // center the position
      relPoint = new Point(relPoint.X - 20, relPoint.Y - 20);

      // The position is computed on every move, but the shape changes only after a left press has
      // created it.
      Point worldPos = this.LayoutManager.Renderer.GridManager.SnapToGrid(this.LayoutManager.Renderer.GetWorldPosition(relPoint), IsKeyPressed(Key.System));

      if (ellipseGeometryShape != null)
      {
        // Radii are absolute distances, so dragging left or down sizes the ellipse just like
        // dragging right or up. Center (100,50) and cursor (130,20) give RadiusX 30 and RadiusY
        // 30.
        ellipseGeometryShape.RadiusX = Math.Abs(worldPos.X - centerPosition.X);
        ellipseGeometryShape.RadiusY = Math.Abs(worldPos.Y - centerPosition.Y);

        ViewModel.ForceDraw();
      }
    }

    /// <summary>
    /// Every mouse-up ends the action through Finish, which adds the shape held in
    /// ellipseGeometryShape.
    /// </summary>
    public override void MouseUp(MouseButtonEventArgs args)
    {
      ReleaseMouse(args.Source);

      Finish();
    }
  }
}
