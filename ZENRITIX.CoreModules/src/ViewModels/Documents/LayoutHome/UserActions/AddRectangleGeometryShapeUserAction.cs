/*
 * Draws a plain or rounded rectangle by press, drag and release. A non-right press captures the
 * mouse and creates a NewRectangleGeometryShape or NewRoundedRectangleGeometryShape, chosen by the
 * constructor flag. The shape is anchored at the snapped press point and shown as the design
 * shape, and moves drag its bottom-right corner. On release a rounded rectangle gets radii of a
 * quarter of its size. Finish then clears the preview, restores Select mode and adds the shape
 * through the action manager.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using Milabex.WPF.Core.UndoRedo;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
   public class AddRectangleGeometryShapeUserAction : BaseLayoutUserAction
   {
      /// <summary>
      /// Divisor for the rounded corners: a 120 by 60 rectangle gets RadiusX 30 and RadiusY 15.
      /// </summary>
      private const double DEFAULT_ROUND_RATIO = 4;

      /// <summary>
      /// Held through the IRectangleShape interface and cast to BaseShape wherever the renderer or
      /// add action needs it.
      /// </summary>
      private IRectangleShape rectangleGeometryShape;
      private Cursor crossCursor;
      bool rounded;
      public AddRectangleGeometryShapeUserAction(LayoutManager layoutManager, LayoutHomeViewModel layoutHomeViewModel, bool rounded) :
         base(layoutManager, layoutHomeViewModel)
      {
         this.rounded = rounded;
         LoadCursor();
      }

      private void LoadCursor()
      {
         StreamResourceInfo info = System.Windows.Application.GetResourceStream(new Uri("/ZENRITIX.CoreModules;component/Views/Images/Cursors/cross.cur", UriKind.Relative));
         crossCursor = new Cursor(info.Stream);
      }

      public override void Start()
      {
         ViewModel.DoSetToolMode("None");
         ViewModel.ActiveCursor = crossCursor;
         ViewModel.CursorQueryEnabled = false;
      }

      public override void Finish()
      {
         LayoutManager.Renderer.DesignShape = null;
         ViewModel.DoSetToolMode("Select");
         Extensions.Execute(LayoutManager.ActionManager, new AddShapeAction(LayoutManager, rectangleGeometryShape as BaseShape), true);
      }

      public override void MouseDown(MouseButtonEventArgs args)
      {
         Point position = args.GetPosition(args.Source as IInputElement);
         position = new Point(position.X - 20, position.Y - 20);
         Point p = LayoutManager.Renderer.GridManager.SnapToGrid(LayoutManager.Renderer.GetWorldPosition(position), IsKeyPressed(Key.System));

         if (args.ChangedButton == MouseButton.Right)
         {
            // A right press only switches back to Select; no shape is created or added.
            ViewModel.DoSetToolMode("Select");
         }
         else
         {
            CaptureMouse(args.Source);
            if (rounded)
            {
               rectangleGeometryShape = new NewRoundedRectangleGeometryShape(LayoutManager);
            }
            else
            {
               rectangleGeometryShape = new NewRectangleGeometryShape(LayoutManager);
            }
            rectangleGeometryShape.TopLeft = p;
            // Both top corners start at the press point; BottomRight, set during moves, gives the
            // extent.
            rectangleGeometryShape.TopRight = p;
            if(ViewModel.InvertBackground)
            {
               (rectangleGeometryShape as BaseShape).StrokeColor = SharpDX.Color.Black;
            }
            LayoutManager.Renderer.DesignShape = rectangleGeometryShape as BaseShape;
         }
      }

      public override void MouseMove(MouseEventArgs args)
      {
         Point position = args.GetPosition(args.Source as IInputElement);
         position = new Point(position.X - 20, position.Y - 20);
         Point p = LayoutManager.Renderer.GridManager.SnapToGrid(LayoutManager.Renderer.GetWorldPosition(position), IsKeyPressed(Key.System));

         if (rectangleGeometryShape != null)
         {
            rectangleGeometryShape.BottomRight = p;
            ViewModel.ForceDraw();
         }
      }

      public override void MouseUp(MouseButtonEventArgs args)
      {
         // The cast yields null for the plain rectangle, which keeps its radii untouched.
         NewRoundedRectangleGeometryShape rectangle = rectangleGeometryShape as NewRoundedRectangleGeometryShape;
         if (rectangle != null)
         {
            // Radii are computed from the size reached at release, after all moves.
            rectangle.RadiusX = rectangle.Width / DEFAULT_ROUND_RATIO;
            rectangle.RadiusY = rectangle.Height / DEFAULT_ROUND_RATIO;
         }

         ReleaseMouse(args.Source);
         Finish();
      }
   }
}
