using SharpDX;
using System;
using System.Linq;
using System.Windows;
using Point = System.Windows.Point;
using System.Windows.Input;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using Milabex.WPF.Core.UndoRedo;
using ZENRITIX.Data.Model;
using ZENRITIX.Data.EF;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using Milabex.Core;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions {
	/// <summary>
	/// A user action to rotate the current selection
	/// </summary>
	public class RotateSelectionAroundOriginUserAction : BaseLayoutUserAction {

		/// <summary>
		/// The rotation selection cursor
		/// </summary>
		Cursor rotateSelectionCursor;

		/// <summary>
		/// The point to perform rotation about
		/// </summary>
		Point rotationCenter;

		/// <summary>
		/// The total angle we have rotated the selection by
		/// </summary>
		double totalAngle;

		/// <summary>
		/// The starting value of our angle
		/// </summary>
		double currentAngle;

		/// <summary>
		/// Whether a mouse button has been pressed to begin rotating
		/// </summary>
		bool isRotating;

		/// <summary>
		/// The current selection
		/// </summary>
		Selection selection;

		/// <summary>
		/// Creates an instance of a rotate selection user action
		/// </summary>
		/// <param name="layoutManager">The layout manager</param>
		/// <param name="layoutHomeViewModel">The layout viewmodel for forced drawing-calls</param>
		/// <param name="selection">The selection to rotate</param>
		public RotateSelectionAroundOriginUserAction(LayoutManager layoutManager, LayoutHomeViewModel layoutHomeViewModel, Selection selection) : base(layoutManager, layoutHomeViewModel) {

            rotationCenter=new Point(0,0);

            this.selection = selection;
			CreateCursor();
		}

		/// <summary>
		/// Creates the rotation selection cursor
		/// </summary>
		void CreateCursor() {
			rotateSelectionCursor = new Cursor(Application.GetResourceStream(new Uri("/ZENRITIX.CoreModules;component/Views/Images/Cursors/rotate.cur", UriKind.Relative)).Stream);
		}

		/// <summary>
		/// Starts rotating the current selection
		/// </summary>
		public override void Start() {
			ViewModel.DoSetToolMode("None");
			ViewModel.ActiveCursor = rotateSelectionCursor;
			ViewModel.CursorQueryEnabled = false;
		}

		/// <summary>
		/// Finishes rotating the current selection
		/// </summary>
		public override void Finish() {
			ViewModel.DoSetToolMode("Select");
		}

		/// <summary>
		/// On mouse down
		/// </summary>
		/// <param name="args">The mouse button event args</param>
		public override void MouseDown(MouseButtonEventArgs args) {
			base.MouseDown(args);
			CaptureMouse(args.Source);

			//Get mouse position and map to world coordinates
			//Correct accounting for ruler size
			Point currentMousePosition = args.GetPosition((IInputElement) args.Source);
			currentMousePosition = new Point(currentMousePosition.X - 20, currentMousePosition.Y - 20);
			Point snappedMousePosition = LayoutManager.Renderer.GetWorldPosition(currentMousePosition);

			Vector2 position = new Vector2((float) (snappedMousePosition.X - rotationCenter.X), (float) (snappedMousePosition.Y - rotationCenter.Y));
			currentAngle = GetAngle(snappedMousePosition, rotationCenter);
			isRotating = true;
		}

		/// <summary>
		/// On mouse move
		/// </summary>
		/// <param name="args">The mouse event args</param>
		public override void MouseMove(MouseEventArgs args) {

			//Only rotate once a button has been pressed
			if (!isRotating) {
				return;
			}

			//Block rotating selection if scans are locked
			if (LayoutManager.Settings.LockScans && selection.Contains<ScanLayoutInfo>()) {
				return;
			}
			
			//Get mouse position and map to world coordinates
			//Correct accounting for ruler size
			Point currentMousePosition = args.GetPosition((IInputElement) args.Source);
			currentMousePosition = new Point(currentMousePosition.X - 20, currentMousePosition.Y - 20);
			Point snappedMousePosition = LayoutManager.Renderer.GetWorldPosition(currentMousePosition);

			//Get the vector
			Vector2 vector = new Vector2((float) (snappedMousePosition.X - rotationCenter.X), (float) (snappedMousePosition.Y - rotationCenter.Y));

			//Get the angle and delta
			double curAngle = GetAngle(snappedMousePosition, rotationCenter);
			double delta = curAngle - currentAngle;
			currentAngle = curAngle;

			//Incrementally add up delta
			totalAngle -= delta;

			//Disable events until finished
			selection.DisableEvents();

			//Rotate the selection
			foreach (ISelectable item in selection.SelectedItems) {

				//Groups need to be rotated as 1 item
				IGroupable groupable = item as IGroupable;
				if (groupable != null) {
					if (groupable == null) continue;
					if (!(groupable.GroupId == 0)) continue;
				}

                //Rotate off center
				if(item is IRotatable) {
                    (item as IRotatable).Rotate(-delta, rotationCenter);
				}
			}

			//Update fixed shapes
			LayoutManager.Renderer.ShapeManager.UpdateFixedShapes(ViewModel.LayoutManager.Settings.DisplayZoom);

			//Recalculate the selection bounds
			selection.EnableEvents();
			selection.CalculateBounds();

			//Force a draw
			ViewModel.ForceDraw();
			
			//Perform base action
			base.MouseMove(args);
		}

		/// <summary>
		/// On mouse up
		/// </summary>
		/// <param name="args">The mouse button event args</param>
		public override void MouseUp(MouseButtonEventArgs args) {
			base.MouseUp(args);
			ReleaseMouse(args.Source);
			LayoutManager.ActionManager.Append(new AddSelectionRotationAction(LayoutManager, selection, totalAngle, rotationCenter));
			Finish();
		}


        private float GetAngle(Point center, Point mouse) {                        
            return (float) Math.Atan2(mouse.ToVector2().Y - center.ToVector2().Y, mouse.ToVector2().X - center.ToVector2().X);
        }						
	}
}
