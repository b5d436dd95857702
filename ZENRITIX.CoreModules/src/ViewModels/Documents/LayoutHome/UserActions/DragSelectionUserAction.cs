using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.WPF.Core.UndoRedo;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
  /// <summary>
  /// User action for dragging a selection.
  /// </summary>
  public class DragSelectionUserAction : BaseLayoutUserAction
  {
    private Cursor dragSelectionCursor;

    private Selection selection;
    private Point initialDragPoint;
    private Point dragPoint;
    private Point finalBounds;
    private GridSnapCorner gridSnapCorner;
    private Rect initalBounds;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="layoutManager">Layout manager.</param>
    /// <param name="layoutHomeViewModel">Layout home view model.</param>
    /// <param name="selection">Selection to be dragged.</param>
    /// <param name="initialDragPoint">Initial drag point.</param>
    public DragSelectionUserAction(LayoutManager layoutManager, LayoutHomeViewModel layoutHomeViewModel,
      Selection selection, Point initialDragPoint) : base(layoutManager, layoutHomeViewModel)
    {
      this.selection = selection;
      this.initialDragPoint = initialDragPoint;
      this.dragPoint = initialDragPoint;
      gridSnapCorner = LayoutManager.Renderer.GridManager.GetSnapCorner(
        LayoutManager.Renderer.GetWorldPosition(dragPoint), this.selection.WorldBounds.Value);
      initalBounds = this.selection.WorldBounds.Value;
      finalBounds = GetCorner(this.selection.WorldBounds.Value, gridSnapCorner);
      CreateCursor();
    }

    /// <summary>
    /// Create the drag selection cursor.
    /// </summary>
    private void CreateCursor()
    {
      Uri uri = new Uri("/ZENRITIX.CoreModules;component/Views/Images/Cursors/resize_all.cur", UriKind.Relative);
      StreamResourceInfo info = Application.GetResourceStream(uri);
      dragSelectionCursor = new Cursor(info.Stream);
    }

    /// <summary>
    /// Start the user action.
    /// </summary>
    public override void Start()
    {
      ViewModel.DoSetToolMode("None");
      ViewModel.ActiveCursor = dragSelectionCursor;
      ViewModel.IsContextMenuVisible = false;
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
    /// Get the specific corner of the rectangle.
    /// </summary>
    /// <param name="rectangle">Rectangle.</param>
    /// <param name="corner">Corner.</param>
    /// <returns>Position of the corner.</returns>
    private Point GetCorner(Rect rectangle, GridSnapCorner corner)
    {
      switch (corner)
      {
        case GridSnapCorner.BottomLeft:
          return rectangle.BottomLeft;

        case GridSnapCorner.BottomRight:
          return rectangle.BottomRight;

        case GridSnapCorner.TopLeft:
          return rectangle.TopLeft;

        case GridSnapCorner.TopRight:
          return rectangle.TopRight;

        default:
          throw new Exception("Invalid corner");
      }
    }

    /// <summary>
    /// Mouse move.
    /// </summary>
    /// <param name="args">Mouse event arguments.</param>
    public override void MouseMove(MouseEventArgs args)
    {
      // If the scans are locked, don't move a selection that contains scans.
      if (LayoutManager.Settings.LockScans && selection.Contains<ScanLayoutInfo>())
        return;

      Point screenPoint = args.GetPosition(args.Source as IInputElement);
      double deltaX = screenPoint.X - dragPoint.X;
      double deltaY = screenPoint.Y - dragPoint.Y;
      dragPoint = screenPoint;
      double pixelSize = ViewModel.LayoutManager.Settings.DisplayZoom;

      // Compute the drag point.
      Point dragOffset = new Point(-deltaX * pixelSize, -deltaY * pixelSize);
      Point unsnappedWorld = GetCorner(selection.WorldBounds.Value, gridSnapCorner);
      finalBounds = new Point(finalBounds.X - dragOffset.X, finalBounds.Y + dragOffset.Y);
      Point world = LayoutManager.Renderer.GridManager.SnapToGrid(finalBounds, IsKeyPressed(Key.System));
      Point totalShift = new Point(world.X - unsnappedWorld.X, world.Y - unsnappedWorld.Y);

      // Disable events.
      selection.DisableEvents();

      // Offset the actual shapes.
      foreach (ISelectable selectedItem in selection.SelectedItems)
      {
        IMovable movable = selectedItem as IMovable;
        IGroupable groupable = selectedItem as IGroupable;

        ValidateGroup(groupable);

        if (groupable.GroupId == 0)
        {
          if (totalShift.X != 0 || totalShift.Y != 0)
          {
            if (movable != null)
            {
              movable.Move(totalShift.X, totalShift.Y);
            }
          }
        }
      }

      // Move all shapes that are attached to a movable shape.
      LayoutManager.Renderer.ShapeManager.UpdateFixedShapes(ViewModel.LayoutManager.Settings.DisplayZoom);

      // Reenable events.
      selection.EnableEvents();

      selection.CalculateBounds();

      ViewModel.ForceDraw();

      base.MouseMove(args);
    }

    private void ValidateGroup(IGroupable groupable)
    {
      if (groupable.GroupId.HasValue)
      {
        GroupShape group = LayoutManager.Renderer.ShapeManager.GetGroup(groupable.GroupId.Value);

        // If the group is null, we need to reset the id to zero.
        if (group == null)
          groupable.GroupId = 0;
      }
      else
        groupable.GroupId = 0;
    }

    /// <summary>
    /// Mouse up.
    /// </summary>
    /// <param name="args">Mouse event arguments.</param>
    public override void MouseUp(MouseButtonEventArgs args)
    {
      ReleaseMouse(args.Source);
      if (dragPoint != initialDragPoint)
      {
        Rect currentBounds = selection.WorldBounds.Value;
        double deltaX = currentBounds.X - initalBounds.X;
        double deltaY = currentBounds.Y - initalBounds.Y;
        LayoutManager.ActionManager.Append(new MoveSelectionAction(LayoutManager, selection, initalBounds, deltaX, deltaY));
      }
      Finish();
    }
  }
}
