/*
 * Lets the user drag out a new text area on the layout, or click an existing one to edit it.
 * Before a drag, MouseMove hit-tests the top shape under the pointer to pick the cursor and set
 * inExistingText, and MouseDown reads that flag to choose its branch. Over an existing text area,
 * MouseDown hands control to an EditTextAreaUserAction on that shape with the caret at the click.
 * Otherwise a left press creates an empty TextArea at the snapped point, dragging stretches its
 * bottom right corner, and MouseUp calls Finish, which opens an EditTextAreaUserAction with
 * useAddAction true.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.CoreModules.Graphics.Shapes;
using SharpDX.DirectWrite;
using Milabex.Input;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
  /// <summary>
  /// User action for adding a text area.
  /// </summary>
  public class AddTextAreaUserAction : BaseLayoutUserAction
  {
    /// <summary>
    /// One cursor is shown over empty space and the other over an existing text area; MouseMove
    /// switches between them.
    /// </summary>
    private Cursor textAreaCursor;
    private Cursor editTextCursor;
    private bool inExistingText;
    /// <summary>
    /// Both stay null until a left press starts a new area, so MouseMove uses textAreaShape being
    /// non-null to tell a drag from hovering.
    /// </summary>
    private TextArea textArea;
    private TextAreaShape textAreaShape;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="layoutManager">Layout manager.</param>
    /// <param name="layoutHomeViewModel">Layout home view model.</param>
    public AddTextAreaUserAction(LayoutManager layoutManager, LayoutHomeViewModel layoutHomeViewModel)
      : base(layoutManager, layoutHomeViewModel)
    {
      LoadCursors();
    }

    /// <summary>
    /// Load the cursors.
    /// </summary>
    private void LoadCursors()
    {
      Uri uri = new Uri("/ZENRITIX.CoreModules;component/Views/Images/Cursors/text.cur", UriKind.Relative);
      StreamResourceInfo info = Application.GetResourceStream(uri);
      textAreaCursor = new Cursor(info.Stream);

      uri = new Uri("/ZENRITIX.CoreModules;component/Views/Images/Cursors/edit_text.cur", UriKind.Relative);
      info = Application.GetResourceStream(uri);
      editTextCursor = new Cursor(info.Stream);
    }

    /// <summary>
    /// Start the user action.
    /// </summary>
    public override void Start()
    {
      ViewModel.DoSetToolMode("None");
      ViewModel.ActiveCursor = textAreaCursor;
      LayoutManager.Selection.Clear();
      ViewModel.CursorQueryEnabled = false;
    }

    /// <summary>
    /// Finish the user action.
    /// </summary>
    public override void Finish()
    {
      ViewModel.StartUserAction(new EditTextAreaUserAction(LayoutManager, ViewModel, textAreaShape, true));
    }

    /// <summary>
    /// Mouse down.
    /// </summary>
    /// <param name="args">Mouse event arguments.</param>
    public override void MouseDown(MouseButtonEventArgs args)
    {
       Point screenPoint = args.GetPosition(args.Source as IInputElement);
      screenPoint = new Point(screenPoint.X - 20, screenPoint.Y - 20);
      Point worldPosition = LayoutManager.Renderer.GridManager.SnapToGrid(LayoutManager.Renderer.GetWorldPosition(screenPoint), IsKeyPressed(Key.System));

      // The flag comes from the last MouseMove, so this branch ignores which button was pressed;
      // if no text area is found under the point, the click does nothing.
      if (inExistingText)
      {
        TextAreaShape currentTextAreaShape = GetTopShape(worldPosition, LayoutManager.Renderer.DisplayZoom) as TextAreaShape;
        if (currentTextAreaShape != null)
        {
          // Convert to an edit.
          EditTextAreaUserAction editUserAction = new EditTextAreaUserAction(LayoutManager, ViewModel, currentTextAreaShape, false);

          // Set the caret position.
          editUserAction.SetCaretPositionFromWorld(worldPosition);

          // The existing shape becomes the design shape before the edit action starts, so it is
          // drawn as the shape being worked on.
          LayoutManager.Renderer.DesignShape = currentTextAreaShape;
          ViewModel.StartUserAction(editUserAction);
        }
      }
      else
      {
        if (args.ChangedButton == MouseButton.Right)
        {
          Finish();
        }
        else if (args.ChangedButton == MouseButton.Left)
        {
          CaptureMouse(args.Source);
          // Start and end are the same snapped point, so the area has zero size until MouseMove
          // sets BottomRight.
          textArea = new TextArea()
          {
            Text = "", FontName = ViewModel.SelectedFont, FontSize = ViewModel.selectedFontSize,
            StartX = worldPosition.X, StartY = worldPosition.Y, EndX = worldPosition.X, EndY = worldPosition.Y
          };
          textAreaShape = new TextAreaShape(textArea, LayoutManager);
          // The shape is shown in edit mode from the first press, before any text exists.
          textAreaShape.InEditMode = true;
          LayoutManager.Renderer.DesignShape = textAreaShape;

          // Clear and add the text shape to the selection.
          LayoutManager.Selection.Clear();
          LayoutManager.Selection.Add(textAreaShape);
        }
      }
    }

    /// <summary>
    /// Mouse move.
    /// </summary>
    /// <param name="args">Mouse event arguments.</param>
    public override void MouseMove(MouseEventArgs args)
    {
      Point screenPoint = args.GetPosition(args.Source as IInputElement);
      screenPoint = new Point(screenPoint.X - 20, screenPoint.Y - 20);
      Point worldPosition = LayoutManager.Renderer.GridManager.SnapToGrid(LayoutManager.Renderer.GetWorldPosition(screenPoint), IsKeyPressed(Key.System));

      if (textAreaShape != null)
      {
        // Only the bottom right corner follows the pointer; the top left stays at the press point.
        textAreaShape.BottomRight = worldPosition;

        // Fake a repaint to update the layout.
        ViewModel.ForceDraw();
      }
      else
      {
        // When no area is being drawn, this hit test sets the cursor and the flag that the next
        // MouseDown acts on.
        if (GetTopShape(worldPosition, LayoutManager.Renderer.DisplayZoom) is TextAreaShape)
        {
          ViewModel.ActiveCursor = editTextCursor;
          inExistingText = true;
        }
        else
        {
          ViewModel.ActiveCursor = textAreaCursor;
          inExistingText = false;
        }
      }
    }

    /// <summary>
    /// Mouse up.
    /// </summary>
    /// <param name="args">Mouse event arguments.</param>
    public override void MouseUp(MouseButtonEventArgs args)
    {
      ReleaseMouse(args.Source);
      // Finish hands the drawn shape to the edit action, which is what later adds it to the
      // layout.
      Finish();
    }
  }
}
