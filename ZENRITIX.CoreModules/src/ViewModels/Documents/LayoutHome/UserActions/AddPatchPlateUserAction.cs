/*
 * Draws a patch plate by press, drag and release. Any non-right press captures the mouse and
 * starts a PatchPlateShape of the configured type at the snapped world point, shown as the
 * renderer's design shape. Moves then drag its bottom-right corner. On release the corner radii
 * are set by plate type and the mouse is released. Finish then clears the preview, restores Select
 * mode and adds the shape only when it has non-zero width and height.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.VectorDrawing.UndoRedo;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
   public class AddPatchPlateUserAction : BaseLayoutUserAction
   {
      /// <summary>
      /// Divisor for the top corner radii of a tombstone plate: a 200 by 80 plate gets RadiusTopX
      /// 50 and RadiusTopY 20.
      /// </summary>
      private const double DEFAULT_ROUND_RATIO = 4;

      private PatchPlateShape patchPlateShape;
      private Cursor crossCursor;
      private PatchPlateType patchPlateType;
      public AddPatchPlateUserAction(LayoutManager layoutManager, LayoutHomeViewModel layoutHomeViewModel, PatchPlateType patchPlateType) :
         base(layoutManager, layoutHomeViewModel)
      {
         this.patchPlateType = patchPlateType;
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
         // A click with no drag leaves width or height at zero, so nothing is added; a null shape,
         // when no press has started one, is skipped the same way.
         if (patchPlateShape != null && patchPlateShape.Width != 0 && patchPlateShape.Height != 0)
         {
            Extensions.Execute(LayoutManager.ActionManager, new AddShapeAction(LayoutManager, patchPlateShape), true);
         }
      }

      public override void MouseDown(MouseButtonEventArgs args)
      {
         Point position = args.GetPosition(args.Source as IInputElement);
         position = new Point(position.X - 20, position.Y - 20);
         Point p = LayoutManager.Renderer.GridManager.SnapToGrid(LayoutManager.Renderer.GetWorldPosition(position), IsKeyPressed(Key.System));

         // A right press only resets the tool mode; it does not call Finish, so no shape is added
         // from it.
         if (args.ChangedButton == MouseButton.Right)
         {
            ViewModel.DoSetToolMode("Select");
         }
         else
         {
            // Every button other than right starts a plate, including middle and extra buttons.
            CaptureMouse(args.Source);

            PatchPlate model = new PatchPlate();
            model.PatchPlateType = (int)patchPlateType;
            patchPlateShape = new PatchPlateShape(LayoutManager, patchPlateType);
            // Top-left and top-right both start at the press point; the drag then fixes the
            // bottom-right corner.
            patchPlateShape.TopLeft = p;
            patchPlateShape.TopRight = p;
            // On an inverted background the outline is drawn black.
            if (ViewModel.InvertBackground)
            {
               patchPlateShape.StrokeColor = SharpDX.Color.Black;
            }
            LayoutManager.Renderer.DesignShape = patchPlateShape;
         }
      }

      public override void MouseMove(MouseEventArgs args)
      {
         Point position = args.GetPosition(args.Source as IInputElement);
         position = new Point(position.X - 20, position.Y - 20);
         Point p = LayoutManager.Renderer.GridManager.SnapToGrid(LayoutManager.Renderer.GetWorldPosition(position), IsKeyPressed(Key.System));

         if (patchPlateShape != null)
         {
            patchPlateShape.BottomRight = p;
            ViewModel.ForceDraw();
         }
      }

      public override void MouseUp(MouseButtonEventArgs args)
      {
         PatchPlateShape shape = patchPlateShape as PatchPlateShape;
         if (shape != null)
         {
            // Types other than Rectangular and Tombstone keep whatever radii the shape already
            // had.
            switch(patchPlateType)
            {
               case PatchPlateType.Rectangular:
                  {
                     shape.RadiusTopX = 0;
                     shape.RadiusTopY = 0;
                     shape.RadiusBottomX = 0;
                     shape.RadiusBottomY = 0;
                  }
                  break;
               case PatchPlateType.Tombstone:
                  {
                     shape.RadiusTopX = shape.Width / DEFAULT_ROUND_RATIO;
                     shape.RadiusTopY = shape.Height / DEFAULT_ROUND_RATIO;
                     shape.RadiusBottomX = 0;
                     shape.RadiusBottomY = 0;
                  }
                  break;
            }          
            }
         ReleaseMouse(args.Source);
         Finish();
      }
   }
}
