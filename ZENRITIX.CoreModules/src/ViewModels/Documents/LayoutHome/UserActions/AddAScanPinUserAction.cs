/*
 * Lets the user place an A-scan pin marker with a single left click on the layout. Start swaps in
 * the marker cursor and clears the selection. A left press turns the pointer into a snapped world
 * point, asks for notes in a modal dialog, and on confirmation builds a Marker record wrapped in a
 * PinShape, which is added through the layout's action manager. A right press just returns the
 * tool mode to Select. Finish only resets the tool mode, and it runs after every left press
 * whether or not the dialog was confirmed.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.CoreModules.ViewModels.Dialogs;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
   public class AddAScanPinUserAction : BaseLayoutUserAction
   {
      private Cursor notePinCursor;
      private IWindowManagerService windowManager;
      /// <summary>
      /// Set by the caller; View mode ties each new marker to the active view, and any other mode
      /// leaves ViewId unset.
      /// </summary>
      private ShapeDisplayMode shapeDisplayMode;

      public AddAScanPinUserAction(LayoutManager layoutManager, LayoutHomeViewModel viewModel, ShapeDisplayMode shapeDisplayMode) :
         base(layoutManager, viewModel)
      {
         this.windowManager = ServiceManager.GetService<IWindowManagerService>();
         this.shapeDisplayMode = shapeDisplayMode;
         LoadCursor();
      }

      private void LoadCursor()
      {
         StreamResourceInfo info = System.Windows.Application.GetResourceStream(new Uri("/ZENRITIX.CoreModules;component/Views/Images/Cursors/marker.cur", UriKind.Relative));
         // The resource stream is disposed as soon as the cursor has been built from it.
         using (var stream = info.Stream)
         {
            notePinCursor = new Cursor(stream);
         }
      }

      public override void Start()
      {
         ViewModel.DoSetToolMode("None");
         ViewModel.ActiveCursor = notePinCursor;
         LayoutManager.Selection.Clear();
         ViewModel.CursorQueryEnabled = false;
      }

      public override void Finish()
      {
         ViewModel.DoSetToolMode("Select");
      }

      public override void MouseDown(MouseButtonEventArgs args)
      {
         if (args.ChangedButton == MouseButton.Right)
         {
            ViewModel.DoSetToolMode("Select");
         }
         else if (args.ChangedButton == MouseButton.Left)
         {
            //position marker correctly
            Point position = args.GetPosition(args.Source as IInputElement);
            // Shifts the pointer 20 pixels up and left before world conversion, e.g. a press at
            // (120, 45) becomes (100, 25); the other layout user actions apply the same offset.
            position = new Point(position.X - 20, position.Y - 20);
            // Snapping is given the negation of the Key.System state, the opposite of what the
            // drawing actions pass.
            Point p = LayoutManager.Renderer.GridManager.SnapToGrid(LayoutManager.Renderer.GetWorldPosition(position), !IsKeyPressed(Key.System));

            AddAScanMarkerDialogViewModel vm = new AddAScanMarkerDialogViewModel();

            var windowManager = ServiceManager.GetService<IWindowManagerService>();
            bool? result = windowManager.ShowDialog(TranslationManager.Instance.Translate("Add_AScan_marker"), @"Views/Images/toolbar/add_marker.png", vm);

            // A null result (dialog closed without a value) or false skips the marker entirely.
            if (result.HasValue && result == true)
            {
               Marker marker = new Marker()
               {
                  Type = (int)MarkerType.AScanPin,
                  CreatedDate = DateTime.Now,
                  X = p.X,
                  Y = p.Y,
                  LayoutId = LayoutManager.Layout.Id,
                  Text = vm.Notes,
                  Index = LayoutManager.Renderer.ShapeManager.GetNextMarkerIndex(),
               };
               //view specific?
               if (shapeDisplayMode == ShapeDisplayMode.View)
               {
                  marker.ViewId = ViewModel.ActiveView.Id;
               }

               PinShape shape = new PinShape(marker, LayoutManager);
               shape.Position = new SharpDX.Vector2((float)p.X, (float)p.Y);

               // The shape is updated with the current display zoom only after the add action has
               // run.
               Extensions.Execute(LayoutManager.ActionManager, new AddShapeAction(LayoutManager, shape), true);
               shape.Update(ViewModel.LayoutManager.Settings.DisplayZoom);
            }
            this.Finish();
            
         }
      }
   }
}
