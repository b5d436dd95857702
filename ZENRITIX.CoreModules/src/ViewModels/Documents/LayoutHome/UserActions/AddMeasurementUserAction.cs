/*
 * Draws a measurement line by press, drag and release on the layout. A left press captures the
 * mouse and creates a Measurement whose start and end are the same snapped world point. It wraps
 * that in a MeasurementShape, which the renderer shows as its design shape. Each move while the
 * shape exists drags the end point and forces a redraw. Releasing the button, or a right press,
 * calls Finish, which clears the design shape, restores the Select tool mode and adds the shape
 * through the layout's action manager.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.Data.EF;
using Milabex.Core;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.VectorDrawing.UndoRedo;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
   public class AddMeasurementUserAction : BaseLayoutUserAction
   {
      private Cursor rulerCursor;
      private MeasurementShape measurementShape;
      private Measurement measurement;
      /// <summary>
      /// View mode stamps the measurement with the active view's Id; otherwise the measurement
      /// carries no ViewId.
      /// </summary>
      private ShapeDisplayMode shapeDisplayMode;
      public AddMeasurementUserAction(LayoutManager layoutManager, LayoutHomeViewModel layoutHomeViewModel, ShapeDisplayMode shapeDisplayMode) :
         base(layoutManager, layoutHomeViewModel)
      {
         this.shapeDisplayMode = shapeDisplayMode;
         LoadCursor();
      }

      private void LoadCursor()
      {
         StreamResourceInfo info = System.Windows.Application.GetResourceStream(new Uri("/ZENRITIX.CoreModules;component/Views/Images/Cursors/ruler.cur", UriKind.Relative));
         rulerCursor = new Cursor(info.Stream);
      }

      public override void Start()
      {
         ViewModel.DoSetToolMode("None");
         ViewModel.ActiveCursor = rulerCursor;
         LayoutManager.Selection.Clear();
         ViewModel.CursorQueryEnabled = false;
      }

      public override void Finish()
      {
         ViewModel.DoSetToolMode("Select");
         // measurementShape holds the shape from the latest left press; Finish does not reset this
         // field.
         LayoutManager.Renderer.DesignShape = null;
         Extensions.Execute(LayoutManager.ActionManager, new AddShapeAction(LayoutManager, measurementShape), true);
      }

      public override void MouseDown(MouseButtonEventArgs args)
      {
         if (args.ChangedButton == MouseButton.Right)
         {
            //completing path
            Finish();
         }
         else if (args.ChangedButton == MouseButton.Left)
         {
            //capture for exclusive mouse events
            CaptureMouse(args.Source);

            //position measurement correctly
            Point position = args.GetPosition(args.Source as IInputElement);
            position = new Point(position.X - 20, position.Y - 20);
            // Unlike the pin actions, the Key.System state is passed to snapping as is; move
            // events pass it the same way, so start and end points snap by one rule.
            Point p = LayoutManager.Renderer.GridManager.SnapToGrid(LayoutManager.Renderer.GetWorldPosition(position), IsKeyPressed(Key.System));
            
            // Start and end begin equal, so a press released without movement yields a zero-length
            // measurement.
            measurement = new Measurement()
            {
               CreatedDate = DateTime.Now,
               StartX = p.X,
               StartY = p.Y,
               EndX = p.X,
               EndY = p.Y,
               LayoutId= LayoutManager.Layout.Id,
            };
            //if view specific than assgin view if
            if (shapeDisplayMode == ShapeDisplayMode.View)
            {
               measurement.ViewId = ViewModel.ActiveView.Id;
            }

            measurementShape = new MeasurementShape(measurement,LayoutManager);            
            LayoutManager.Renderer.DesignShape = measurementShape;
         }
      }

      public override void MouseMove(MouseEventArgs args)
      {
         if (measurementShape != null)
         {
            Point position = args.GetPosition(args.Source as IInputElement);
            position = new Point(position.X - 20, position.Y - 20);
            Point p = LayoutManager.Renderer.GridManager.SnapToGrid(LayoutManager.Renderer.GetWorldPosition(position), IsKeyPressed(Key.System));

            // Only the end point follows the pointer; the start stays where the left press landed.
            measurementShape.EndPoint = p;
            ViewModel.ForceDraw();
         }
      }

      public override void MouseUp(MouseButtonEventArgs args)
      {
         ReleaseMouse(args.Source);
         this.Finish();
      }

   }
}
