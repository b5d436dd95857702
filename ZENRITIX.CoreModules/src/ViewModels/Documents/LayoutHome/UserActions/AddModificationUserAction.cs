/*
 * Draws a rectangular modification on the active view by dragging and adds it without a dialog.
 * The left press creates a Modification record with empty name, label color and notes, plus a
 * ModificationShape preview set as the renderer's DesignShape. Moves stretch the bottom-right
 * corner, capped at 4000 per side, and report the size in the status bar. Mouse-up clears the
 * preview and returns to Select mode. A drag larger than 10 on both sides then runs Finish, which
 * adds the shape through AddShapeAction.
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
    public class AddModificationUserAction : BaseLayoutUserAction
    {
        private Cursor modificationCursor;
        private ModificationShape modificationShape = null;
        private Modification modification = null;
        private ShapeDisplayMode shapeDisplayMode;

        public AddModificationUserAction(LayoutManager layoutManager, LayoutHomeViewModel layoutHomeViewModel, ShapeDisplayMode shapeDisplayMode)
          : base(layoutManager, layoutHomeViewModel)
        {
            this.shapeDisplayMode = shapeDisplayMode;
            LoadCursor();
        }

        private void LoadCursor()
        {
            var info = System.Windows.Application.GetResourceStream(new Uri(@"/ZENRITIX.CoreModules;component/Views/Images/Cursors/rectangle_select.cur", UriKind.Relative));
            modificationCursor = new Cursor(info.Stream);
        }

        public override void Start()
        {
            ViewModel.DoSetToolMode("None");
            ViewModel.ActiveCursor = modificationCursor;
            this.LayoutManager.Selection.Clear();
            ViewModel.CursorQueryEnabled = false;
        }

        /// <summary>
        /// Finish clears the preview and sets Select mode again, so it leaves the same state
        /// whether or not MouseUp already did, then executes the add.
        /// </summary>
        public override void Finish()
        {
            ViewModel.DoSetToolMode("Select");
            this.LayoutManager.Renderer.DesignShape = null;
            this.LayoutManager.ActionManager.Execute(new AddShapeAction(this.LayoutManager, modificationShape), true);
        }

        public override void MouseDown(MouseButtonEventArgs args)
        {
            if (args.ChangedButton == MouseButton.Right)
            {
                //Do not show context menu, instead, cancel the add modification action
                ViewModel.DoSetToolMode("Select");
                return;
            }

            if (args.ChangedButton == MouseButton.Left)
            {
                // Capturing the mouse keeps moves and the release coming to this action if the
                // pointer leaves the element.
                CaptureMouse(args.Source);

                Point relPoint = args.GetPosition((IInputElement)args.Source);
                // center the position
                relPoint = new Point(relPoint.X - 20, relPoint.Y - 20);

                Point worldPos = this.LayoutManager.Renderer.GridManager.SnapToGrid(this.LayoutManager.Renderer.GetWorldPosition(relPoint), IsKeyPressed(Key.System));

                // Start and end share the snapped point, with Y stored negated: world (40,25)
                // gives StartY and EndY of -25.
                modification = new Modification() { Name = "", StartX = worldPos.X, StartY = -worldPos.Y, EndX= worldPos.X, EndY=-worldPos.Y, LayoutId = this.LayoutManager.Layout.Id, ViewId = ViewModel.ActiveView.Id, LabelColor = "", Notes="" };
                modificationShape = new ModificationShape(modification,this.LayoutManager);
                this.LayoutManager.Renderer.DesignShape = modificationShape;
            }
        }

        /// <summary>
        /// Before a left press there is no shape, so moves do nothing.
        /// </summary>
        public override void MouseMove(MouseEventArgs args)
        {
            if (modificationShape != null)
            {
                Point relPoint = args.GetPosition((IInputElement)args.Source);
                // center the position
                relPoint = new Point(relPoint.X - 20, relPoint.Y - 20);

                Point worldPos = this.LayoutManager.Renderer.GridManager.SnapToGrid(this.LayoutManager.Renderer.GetWorldPosition(relPoint), IsKeyPressed(Key.System));
                modificationShape.BottomRight = worldPos;
                // Each side is capped at 4000: dragging to a width of 6200 leaves Width 4000. The
                // status bar shows that clamped size as positive numbers.
                if (modificationShape.Width > 4000) { modificationShape.Width = 4000; }
                if (modificationShape.Height > 4000) { modificationShape.Height = 4000; }


                (ViewModel.StatusBar as LayoutHomeStatusBarViewModel).Size = new Size(Math.Abs(modificationShape.Width), Math.Abs(modificationShape.Height));

                ViewModel.ForceDraw();
            }
        }

        public override void MouseUp(MouseButtonEventArgs args)
        {
            this.LayoutManager.Renderer.DesignShape = null;
            ReleaseMouse(args.Source);
            ViewModel.DoSetToolMode("Select");

            // Both sides must exceed 10, so a 12 by 9 drag adds nothing. The preview is already
            // cleared and Select mode restored above, whatever the result.
            if (modificationShape.Width > 10 && modificationShape.Height > 10)
            {
                Finish();
            }
        }
    }
}
