/*
 * Edits the text of one text area shape from key presses. A StringBuilder keeps the working text,
 * each key press changes it at the caret held on the shape, and the result is then written back to
 * the shape's Text. A DispatcherTimer flips caret visibility every quarter second after Start,
 * until Finish or Cancel stops it. Finish and Cancel record the result in the undo history: a new
 * area (useAddAction true) is added if it has text, an existing one gets an edit action if its
 * text changed, and an existing area left empty is removed. A click inside the area moves the
 * caret, while a click outside it calls Finish.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;
using ZENRITIX.CoreModules.Graphics.Shapes;
using System.Text;
using System.Windows.Threading;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using Milabex.WPF.Core.UndoRedo;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
  /// <summary>
  /// User action for editing a text area.
  /// </summary>
  public class EditTextAreaUserAction : BaseLayoutUserAction
  {
    private TextAreaShape textAreaShape;
    /// <summary>
    /// Working copy of the text; it matches the shape's Text after each handled key because
    /// KeyStateChanged writes it back.
    /// </summary>
    private StringBuilder textBuilder;
    private Cursor textEditCursor;
    private DispatcherTimer caretTimer;
    /// <summary>
    /// True when the shape was just drawn and has not yet been added to the layout; false when an
    /// existing shape is being edited.
    /// </summary>
    private bool useAddAction;
    /// <summary>
    /// Text before editing, used both to restore an emptied shape and as the old value of the edit
    /// action.
    /// </summary>
    private string initialText;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="layoutManager">Layout manager.</param>
    /// <param name="layoutHomeViewModel">Layout home view model.</param>
    /// <param name="textAreaShape">Text area shape ot be edited.</param>
    public EditTextAreaUserAction(LayoutManager layoutManager, LayoutHomeViewModel layoutHomeViewModel,
      TextAreaShape textAreaShape, bool useAddAction) : base(layoutManager, layoutHomeViewModel)
    {
      this.textAreaShape = textAreaShape;
      // Edit mode is set here in the constructor, not in Start.
      this.textAreaShape.InEditMode = true;
      initialText = textAreaShape.Text;
      this.useAddAction = useAddAction;
      textBuilder = new StringBuilder(this.textAreaShape.Text);
      LoadCursor();
      CreateTimer();
    }

    /// <summary>
    /// Create the caret timer.
    /// </summary>
    private void CreateTimer()
    {
      // The timer runs on the dispatcher of the thread that builds the action and redraws on each
      // tick so the blink shows.
      caretTimer = new DispatcherTimer(TimeSpan.FromSeconds(.25), DispatcherPriority.Background, delegate(object sender, EventArgs args)
      {
        textAreaShape.CaretVisible = !textAreaShape.CaretVisible;
        ViewModel.ForceDraw();
      },
      Dispatcher.CurrentDispatcher);
    }

    /// <summary>
    /// Load the edit cursor.
    /// </summary>
    public void LoadCursor()
    {
      Uri uri = new Uri("/ZENRITIX.CoreModules;component/Views/Images/Cursors/caret.cur", UriKind.Relative);
      StreamResourceInfo info = Application.GetResourceStream(uri);
      // The resource stream is disposed as soon as the cursor has been built from it.
      using (info.Stream)
        textEditCursor = new Cursor(info.Stream);
    }

    /// <summary>
    /// Start the user action.
    /// </summary>
    public override void Start()
    {
      ViewModel.DoSetToolMode("None");
      ViewModel.ActiveCursor = textEditCursor;
      LayoutManager.Selection.Clear();
      // The edited shape becomes the only selected item.
      LayoutManager.Selection.Add(textAreaShape);
      ViewModel.CursorQueryEnabled = false;

      caretTimer.Start();
    }

    /// <summary>
    /// Finish the user action.
    /// </summary>
    public override void Finish()
    {
      // If all text was deleted, the shape gets its initial text back; an existing shape is then
      // removed, and a new one is dropped without any action being recorded.
      if (textAreaShape.Text.Length == 0)
      {
        textAreaShape.Text = initialText;

        if (!useAddAction)
          LayoutManager.ActionManager.Execute(new RemoveShapeAction(LayoutManager, textAreaShape), true);

        LayoutManager.Selection.Clear();
        ViewModel.ForceDraw();
      }
      else
      {
        // A new shape with text is added through Execute, and an existing one only records an edit
        // when its text differs from the initial text.
        if (useAddAction)
          LayoutManager.ActionManager.Execute(new AddShapeAction(LayoutManager, textAreaShape), true);
        else if(textAreaShape.Text != initialText)
          LayoutManager.ActionManager.Append(new EditTextAction(LayoutManager, textAreaShape, initialText));

      }
     
      // Cleanup runs on every path: the caret stops blinking, is hidden and edit mode ends, so the
      // shape draws as plain text.
      LayoutManager.Renderer.DesignShape = null;
      ViewModel.DoSetToolMode("Select");
      caretTimer.Stop();
      textAreaShape.CaretVisible = false;
      textAreaShape.InEditMode = false;
      ViewModel.ForceDraw();
    }

    /// <summary>
    /// Same decisions as Finish, except that a new shape is added with Append instead of Execute,
    /// the design shape is cleared only when the text is empty, and the tool mode is not reset to
    /// Select.
    /// </summary>
    public override void Cancel()
    {
      if (textAreaShape.Text.Length == 0)
      {
        textAreaShape.Text = initialText;

        if (!useAddAction)
          LayoutManager.ActionManager.Execute(new RemoveShapeAction(LayoutManager, textAreaShape), true);

        LayoutManager.Renderer.DesignShape = null;
        LayoutManager.Selection.Clear();
        ViewModel.ForceDraw();
      }
      else
      {
        if (useAddAction)
          LayoutManager.ActionManager.Append(new AddShapeAction(LayoutManager, textAreaShape));
        else if (textAreaShape.Text != initialText)
          LayoutManager.ActionManager.Append(new EditTextAction(LayoutManager, textAreaShape, initialText));
      }

      caretTimer.Stop();
      textAreaShape.CaretVisible = false;
      textAreaShape.InEditMode = false;
      ViewModel.ForceDraw();
    }

    /// <summary>
    /// Set the font.
    /// </summary>
    /// <param name="fontName">Font name.</param>
    /// <param name="fontSize">Font size.</param>
    public void SetFont(string fontName, int fontSize)
    {
      textAreaShape.SetFont(fontName, fontSize);
    }

    /// <summary>
    /// Mouse down.
    /// </summary>
    /// <param name="args">Mouse event arguments.</param>
    public override void MouseDown(MouseButtonEventArgs args)
    {
      Point screenPoint = args.GetPosition(args.Source as IInputElement);
      Point worldPosition = LayoutManager.Renderer.GetWorldPosition(new Point(screenPoint.X - 20, screenPoint.Y - 20));

      // A click inside the area moves the caret; a click anywhere else ends editing.
      if (textAreaShape.WorldBounds.Contains(worldPosition))
      {
        SetCaretPositionFromWorld(worldPosition);
      }
      else
      {
        Finish();
      }
    }

    /// <summary>
    /// Turns a world point into a caret index by hit-testing the text layout at the point's offset
    /// from the shape's X and Y; if nothing is hit, the caret stays where it was.
    /// </summary>
    public void SetCaretPositionFromWorld(Point worldPosition)
    {
      double pixelSize = 1.0f / ViewModel.LayoutManager.Settings.DisplayZoom;

      // Determine the position relative to the text area.
      Point p = new Point(Math.Abs(textAreaShape.X - worldPosition.X), Math.Abs(textAreaShape.Y - worldPosition.Y));

      SharpDX.Mathematics.Interop.RawBool isTrailingHit;
      var hit = textAreaShape.HitTestPoint(p, out isTrailingHit);

      if(hit.HasValue)
      {
        textAreaShape.CaretPosition = hit.Value.TextPosition;

        // A hit on the trailing half of a character puts the caret after it; for example a
        // trailing hit on index 3 gives caret 4.
        if (isTrailingHit)
          textAreaShape.CaretPosition++;
      }
    }

    /// <summary>
    /// Delete a character.
    /// </summary>
    private void Delete()
    {
      // At the end of the text nothing is removed. The check uses the shape's Text, which has the
      // same length as the builder here.
      if (textAreaShape.Text.Length > textAreaShape.CaretPosition)
        textBuilder.Remove(textAreaShape.CaretPosition, 1);
    }

    /// <summary>
    /// Backspace a character.
    /// </summary>
    private void BackSpace()
    {
      // The caret steps back first and the character at the new index is removed; for example
      // "abcd" with caret 3 becomes "abd" with caret 2.
      if (textAreaShape.CaretPosition > 0)
      {
        textAreaShape.CaretPosition--;
        textBuilder.Remove(textAreaShape.CaretPosition, 1);
      }
    }

    /// <summary>
    /// Insert a character at the current caret position.
    /// </summary>
    /// <param name="keyChar">Character to be inserted.</param>
    private void InsertChar(char keyChar)
    {
      // For example "ab" with caret 1 and 'x' becomes "axb" with caret 2.
      textBuilder.Insert(textAreaShape.CaretPosition, keyChar);
      textAreaShape.CaretPosition++;
    }

    /// <summary>
    /// Move the caret left.
    /// </summary>
    private void MoveCaretLeft()
    {
      if (textAreaShape.CaretPosition > 0)
      {
        textAreaShape.CaretPosition--;
      }
    }

    /// <summary>
    /// Move the caret right.
    /// </summary>
    private void MoveCaretRight()
    {
      // The caret can go as far as Text.Length, which is the spot just after the last character.
      if (textAreaShape.CaretPosition < textAreaShape.Text.Length)
      {
        textAreaShape.CaretPosition++;
      }
    }

    /// <summary>
    /// Move the caret to the start.
    /// </summary>
    private void MoveStart()
    {
      textAreaShape.CaretPosition = 0;
    }

    /// <summary>
    /// Move the caret to the end.
    /// </summary>
    private void MoveEnd()
    {
      textAreaShape.CaretPosition = textAreaShape.Text.Length;
    }

    /// <summary>
    /// The key press should be ignored while editing the area.
    /// </summary>
    private void Ignore()
    {
      // Do nothing.
    }

    /// <summary>
    /// Key state changed.
    /// </summary>
    /// <param name="keystate">Keystate.</param>
    public override void KeyStateChanged(Milabex.WPF.XAML.Keystate keystate)
    {
      // Only key presses are handled; key releases are ignored.
      if (keystate.State == true)
      {
        switch (keystate.Key)
        {
          case Key.Home:
            MoveStart();
            break;

          case Key.End:
            MoveEnd();
            break;

          case Key.Back:
            BackSpace();
            break;

          case Key.Delete:
            Delete();
            break;

          case Key.Left:
            MoveCaretLeft();
            break;

          case Key.Right:
            MoveCaretRight();
            break;

          // Escape returns at once, so the write-back and redraw below are skipped; Finish has
          // already redrawn.
          case Key.Escape:
            Finish();
            return;

          // These keys change nothing, but the text is still written back and the view redrawn.
          case Key.Tab:
          case Key.Pause:
          case Key.CapsLock:
          case Key.PageUp:
          case Key.PageDown:
          case Key.PrintScreen:
          case Key.LWin:
          case Key.RWin:
          case Key.F1:
          case Key.F2:
          case Key.F3:
          case Key.F4:
          case Key.F5:
          case Key.F6:
          case Key.F7:
          case Key.F8:
          case Key.F9:
          case Key.F10:
          case Key.F11:
          case Key.F12:
          case Key.NumLock:
          case Key.LeftShift:
          case Key.RightShift:
          case Key.LeftCtrl:
          case Key.RightCtrl:
          case Key.LeftAlt:
          case Key.RightAlt:
          case Key.System:
            Ignore();
            break;

          // Any key not listed above is converted to a character by KeyMapper, and that character
          // is inserted at the caret.
          default:
            InsertChar(Milabex.Input.KeyMapper.GetCharFromKey(keystate.Key));
            break;
        }

        // Set the text inside the text area.
        textAreaShape.Text = textBuilder.ToString();

        // Fake a repaint.
        ViewModel.ForceDraw();
      }
    }

    /// <summary>
    /// Mouse up.
    /// </summary>
    /// <param name="args">Mouse event arguments.</param>
    public override void MouseUp(MouseButtonEventArgs args)
    {
      // Mouse up adds no behaviour of its own here.
      base.MouseUp(args);
    }
  }
}
