/*
 * Draws a multi-segment path of straight lines or quadratic Bezier curves. Start creates an empty
 * PathGeometryShape with a grey stroke and shows it as the design shape for the whole session.
 * Each left press captures the mouse and appends a new segment whose start and end are the pressed
 * point. Moves drag the end of the latest segment, rebuilding the geometry and redrawing. A right
 * press fixes the last segment's end and closes the path when Ctrl is held; Finish then adds the
 * shape through the layout's action manager.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using SharpDX;
using Milabex.WPF.Core.UndoRedo;
using System;
using System.Windows;
using Point = System.Windows.Point;
using System.Windows.Input;
using System.Windows.Resources;
using Color = SharpDX.Color;
namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
   public class AddPathGeometryShapeUserAction : BaseLayoutUserAction
   {
      private Cursor crossCursor;
      private PathGeometryShape pathGeometryShape;
      private PathCreateStyle createStyle;
      private Point currentPosition;
      /// <summary>
      /// The most recently appended segment; it stays null until the first left press, and that
      /// decides whether a right press does any end-point work.
      /// </summary>
      private IPathSegment currentPathSegment;

      public AddPathGeometryShapeUserAction(LayoutManager layoutManager, LayoutHomeViewModel layoutHomeViewModel, PathCreateStyle createStyle) :
         base(layoutManager, layoutHomeViewModel)
      {
         this.createStyle = createStyle;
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

         pathGeometryShape = new PathGeometryShape(LayoutManager);
         pathGeometryShape.StrokeColor = new Color(140, 140, 140);
         LayoutManager.Renderer.DesignShape = pathGeometryShape;
         LayoutManager.Selection.Clear();
         ViewModel.CursorQueryEnabled = false;
      }

      public override void Finish()
      {
         LayoutManager.Renderer.DesignShape = null;
         ViewModel.DoSetToolMode("Select");
         Extensions.Execute(LayoutManager.ActionManager, new AddShapeAction(LayoutManager, pathGeometryShape), true);
      }

      public override void MouseDown(MouseButtonEventArgs args)
      {
         Point position = args.GetPosition(args.Source as IInputElement);
         position = new Point(position.X - 20, position.Y - 20);
         Point p = LayoutManager.Renderer.GridManager.SnapToGrid(LayoutManager.Renderer.GetWorldPosition(position), IsKeyPressed(Key.System));

         if (args.ChangedButton == MouseButton.Right)
         {
            //completing path
            ReleaseMouse(args.Source);

            //last position		
            if (currentPathSegment != null)
            {
               // The final point comes from the right press itself, not from the last mouse move.
               currentPathSegment.End = p;
               if (IsKeyPressed(Key.LeftCtrl) || IsKeyPressed(Key.RightCtrl))
               {
                  //auto close shape, fill it with a line
                  ClosePath();
               }

               pathGeometryShape.Build();
            }
            this.ViewModel.ForceDraw();
            Finish();
         }
         else if (args.ChangedButton == MouseButton.Left)
         {
            //start new path segment
            CaptureMouse(args.Source);
            // Each new segment starts at the press point, not at the previous segment's end, so
            // segments join only when presses land on the same snapped point.
            currentPathSegment = CreatePathSegment(p, p);
            currentPathSegment.CreateParameters();
            currentPosition = p;
            pathGeometryShape.AddPathSegment(currentPathSegment, false);
            ViewModel.ForceDraw();
         }
      }

      /// <summary>
      /// Adds a segment from the end of the last segment back to the start of the first and marks
      /// the path closed; it reads PathSegments[0], so it needs at least one segment, which the
      /// currentPathSegment check in MouseDown ensures.
      /// </summary>
      private void ClosePath()
      {
         IPathSegment firstSegment = pathGeometryShape.PathSegments[0];
         IPathSegment lastSegment = pathGeometryShape.PathSegments[pathGeometryShape.PathSegments.Count - 1];
         IPathSegment newSegment = CreatePathSegment(lastSegment.End, firstSegment.Start);
         newSegment.CreateParameters();
         pathGeometryShape.AddPathSegment(newSegment, false);
         pathGeometryShape.Build();
         pathGeometryShape.IsClosedPath = true;
      }

      public override void MouseMove(MouseEventArgs args)
      {
         Point position = args.GetPosition(args.Source as IInputElement);
         position = new Point(position.X - 20, position.Y - 20);
         Point p = LayoutManager.Renderer.GridManager.SnapToGrid(LayoutManager.Renderer.GetWorldPosition(position), IsKeyPressed(Key.System));

         if (currentPathSegment != null)
         {
            currentPathSegment.End = p;
            // CreateParameters runs after every end change and before Build, matching the order
            // used when a segment is created.
            currentPathSegment.CreateParameters();
            pathGeometryShape.Build();
            ViewModel.ForceDraw();
         }
      }

      public IPathSegment CreatePathSegment(Point start, Point end)
      {
         IPathSegment segment;

         // Straight gives a LinePathSegment and QuadraticBezier a BezierPathSegment; Bezier and
         // any other style throw NotSupportedException, which surfaces from the left press.
         if (createStyle == PathCreateStyle.Straight)
         {
            segment = new LinePathSegment(start, end);
         }
         else if (createStyle == PathCreateStyle.QuadraticBezier)
         {
            segment = new BezierPathSegment(start, end);
         }
         else if (createStyle == PathCreateStyle.Bezier)
         {
            throw new NotSupportedException();
         }
         else
         {
            throw new NotSupportedException();
         }
         return segment;
      }

   }
}
