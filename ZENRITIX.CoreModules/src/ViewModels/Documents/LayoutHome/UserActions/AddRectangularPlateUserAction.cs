/*
 * Previews a rectangular plate at the press point. A non-right press captures the mouse and shows
 * a RectangularPlateShape, built on a new PlateInfo and positioned at the snapped world point, as
 * the renderer's design shape. Moves only force a redraw and do not change the shape. Releasing
 * the mouse releases capture and calls Finish, which clears the design shape and restores Select
 * mode.
 */
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.Data.EF;
using Milabex.Core;
using Milabex.WPF.Core.UndoRedo;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
  public class AddRectangularPlateUserAction : BaseLayoutUserAction
   {
      private Cursor crossCursor;
      private PlateInfo plate;
      /// <summary>
      /// Replaced on every non-right press; MouseMove redraws only while it is non-null.
      /// </summary>
      private RectangularPlateShape plateShape;

      public AddRectangularPlateUserAction(LayoutManager layoutManager, LayoutHomeViewModel layoutHomeViewModel) : 
         base(layoutManager, layoutHomeViewModel)
      {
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
      }

      public override void MouseDown(MouseButtonEventArgs args)
      {
         Point position = args.GetPosition(args.Source as IInputElement);
         // Same 20 pixel up-left offset and snapping as the other layout user actions.
         position = new Point(position.X - 20, position.Y - 20);
         Point p = LayoutManager.Renderer.GridManager.SnapToGrid(LayoutManager.Renderer.GetWorldPosition(position), IsKeyPressed(Key.System));

         if (args.ChangedButton == MouseButton.Right)
         {
            // A right press resets the tool mode without starting a plate.
            ViewModel.DoSetToolMode("Select");
         }
         else
         {
            CaptureMouse(args.Source);

            plate = new PlateInfo();
            plateShape = new RectangularPlateShape(plate, LayoutManager);
            // The plate is placed by its Position vector, converted from the snapped point.
            plateShape.Position = p.ToVector2();
            LayoutManager.Renderer.DesignShape = plateShape;
         }
      }

      public override void MouseMove(MouseEventArgs args)
      {
         Point position = args.GetPosition(args.Source as IInputElement);
         position = new Point(position.X - 20, position.Y - 20);
         Point p = LayoutManager.Renderer.GridManager.SnapToGrid(LayoutManager.Renderer.GetWorldPosition(position), IsKeyPressed(Key.System));

         if (plateShape != null)
         {
            ViewModel.ForceDraw();
         }
      }

      public override void MouseUp(MouseButtonEventArgs args)
      {
         ReleaseMouse(args.Source);
         Finish();
      }
   }
}
