using System;
using System.Windows;
using Point = System.Windows.Point;
using System.Windows.Input;
using System.Windows.Resources;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using SharpDX;
using Milabex.WPF.Core.UndoRedo;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
  /// <summary>
  /// User action for dragging control points.
  /// </summary>
  public class DragControlPointUserAction : BaseLayoutUserAction
  {
    private Point originalControlPointPosition;
    private Point targetPosition;
    private ControlPoint controlPoint;
    private Point mousePosition;
    private Cursor dragCursor;
    private Matrix3x2 transform;

    private double offsetX;
    private double offsetY;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="layoutManager">Layout manager.</param>
    /// <param name="viewModel">Layout home view model.</param>
    /// <param name="controlPoint">Control point being dragged.</param>
    /// <param name="initialMouseWorldPosition">Mouse down position.</param>
    /// <param name="transform">Transform applied to the drag movement.</param>
    public DragControlPointUserAction(LayoutManager layoutManager, LayoutHomeViewModel viewModel, ControlPoint controlPoint,
      Point initialMouseWorldPosition, Matrix3x2 transform) : base(layoutManager, viewModel)
    {
      this.controlPoint = controlPoint;
      originalControlPointPosition = this.controlPoint.Position;
      targetPosition = this.controlPoint.Position;
      mousePosition = initialMouseWorldPosition;
      this.transform = transform;
      LoadCursor();
    }

    /// <summary>
    /// Set the drag cursor.
    /// </summary>
    private void LoadCursor()
    {
      Uri uri = new Uri("/ZENRITIX.CoreModules;component/Views/Images/Cursors/resize_all.cur", UriKind.Relative);
      StreamResourceInfo info = Application.GetResourceStream(uri);
      dragCursor = new Cursor(info.Stream);
    }

    /// <summary>
    /// Start the user action.
    /// </summary>
    public override void Start()
    {
      ViewModel.DoSetToolMode("None");
      ViewModel.ActiveCursor = dragCursor;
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
      Point screenPosition = args.GetPosition(args.Source as IInputElement);
      Point worldPosition = LayoutManager.Renderer.GetWorldPosition(new Point(screenPosition.X - 20, screenPosition.Y - 20));
      offsetX = worldPosition.X - controlPoint.Position.X;
      offsetY = worldPosition.Y - controlPoint.Position.Y;
    }

    /// <summary>
    /// Mouse move.
    /// </summary>
    /// <param name="args">Mouse event arguments.</param>
    public override void MouseMove(MouseEventArgs args)
    {
      Point screenPosition = args.GetPosition(args.Source as IInputElement);
      Point worldPosition = LayoutManager.Renderer.GetWorldPosition(new Point(screenPosition.X - 20, screenPosition.Y - 20));
      double deltaWorldX = mousePosition.X - worldPosition.X;
      double deltaWorldY = mousePosition.Y - worldPosition.Y;

      Vector2 delta = new Vector2((float)deltaWorldX, (float)deltaWorldY);
      Vector2 rotatedDelta = Matrix3x2.TransformPoint(transform, delta);
      targetPosition = new Point(targetPosition.X - rotatedDelta.X, targetPosition.Y - rotatedDelta.Y);
      controlPoint.Position = LayoutManager.Renderer.GridManager.SnapToGrid(targetPosition, IsKeyPressed(Key.System));
      mousePosition = worldPosition;

      // Fake a repaint to get the side view shapes moving.
      System.Windows.Media.Matrix m = PresentationSource.FromVisual((System.Windows.Media.Visual)args.Source).CompositionTarget.TransformFromDevice;
      ViewModel.ForceDraw();
    }

    /// <summary>
    /// Mouse up.
    /// </summary>
    /// <param name="args">Mouse event arguments.</param>
    public override void MouseUp(MouseButtonEventArgs args)
    {
      ReleaseMouse(args.Source);

      // Create an action if there was a valid position change.
      if (controlPoint.Position != originalControlPointPosition)
        LayoutManager.ActionManager.Execute(new EditControlPointAction(LayoutManager, controlPoint, originalControlPointPosition), true);
      Finish();
    }
  }
}
