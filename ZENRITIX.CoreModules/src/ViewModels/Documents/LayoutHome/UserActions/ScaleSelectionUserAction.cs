using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.Data.Model;
using SharpDX;
using Milabex.Core;
using Milabex.WPF.Core.UndoRedo;
using System;
using System.Linq;
using System.Windows;
using Point = System.Windows.Point;
using System.Windows.Input;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions {
	/// <summary>
	/// A user action to scale the current selection
	/// </summary>
	public class ScaleSelectionUserAction : BaseLayoutUserAction {

		/// <summary>
		/// The minimum scaling factor
		/// </summary>
		const double MINIMUM_SCALE = 0.5;

		/// <summary>
		/// The scale selection cursor
		/// </summary>
		Cursor scaleSelectionCursor;

		/// <summary>
		/// The current selection
		/// </summary>
		Selection selection;

		/// <summary>
		/// The starting position
		/// </summary>
		Point startPosition;

		/// <summary>
		/// The start delta
		/// </summary>
		Vector2 startDelta;

		/// <summary>
		/// The anchor point
		/// </summary>
		Point anchorPoint;

		/// <summary>
		/// The total scale in X-axis
		/// </summary>
		double totalScaleX = 1;

		/// <summary>
		/// The total scale in Y-axis
		/// </summary>
		double totalScaleY = 1;

		/// <summary>
		/// Creates an instance of a new scale selection user action
		/// </summary>
		/// <param name="layoutManager">The layout manager to perform the scaling on</param>
		/// <param name="layoutHomeViewModel">The layout view model</param>
		/// <param name="selection">The selection to scale</param>
		public ScaleSelectionUserAction(LayoutManager layoutManager, LayoutHomeViewModel layoutHomeViewModel, Selection selection) : base(layoutManager, layoutHomeViewModel) {
			this.selection = selection;
			CreateCursor();
		}

		/// <summary>
		/// Creates the scale selection cursor
		/// </summary>
		void CreateCursor() {
			scaleSelectionCursor = new Cursor(Application.GetResourceStream(new Uri("/ZENRITIX.CoreModules;component/Views/Images/Cursors/resize_all.cur", UriKind.Relative)).Stream);
		}

		/// <summary>
		/// Starts scaling the current selection
		/// </summary>
		public override void Start() {
			ViewModel.DoSetToolMode("None");
			ViewModel.ActiveCursor = scaleSelectionCursor;
			ViewModel.CursorQueryEnabled = false;
		}

		/// <summary>
		/// Finishes scaling the current selection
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
			Point worldMousePosition = LayoutManager.Renderer.GetWorldPosition(currentMousePosition);
			Point snappedMousePosition = LayoutManager.Renderer.GridManager.SnapToGrid(worldMousePosition, IsKeyPressed(Key.System));

			//Remember position
			startPosition = snappedMousePosition;

			//Remember anchor point
			anchorPoint = selection.WorldBounds.Value.BottomLeft;

			//Calculate initial delta
			startDelta = new Vector2((float) (startPosition.X - anchorPoint.X), (float) (startPosition.Y - anchorPoint.Y));
		}

		/// <summary>
		/// On mouse move
		/// </summary>
		/// <param name="args">The mouse event args</param>
		public override void MouseMove(MouseEventArgs args) {
			
			//Get mouse position and map to world coordinates
			//Correct accounting for ruler size
			Point currentMousePosition = args.GetPosition((IInputElement) args.Source);
			currentMousePosition = new Point(currentMousePosition.X - 20, currentMousePosition.Y - 20);
			Point worldMousePosition = LayoutManager.Renderer.GetWorldPosition(currentMousePosition);
			Point snappedMousePosition = LayoutManager.Renderer.GridManager.SnapToGrid(worldMousePosition, IsKeyPressed(Key.System));

			//Get the vector
			Vector2 vector = new Vector2((float) (snappedMousePosition.X - anchorPoint.X), (float) (snappedMousePosition.Y - anchorPoint.Y));

			//Get the scaling factors from the calculated vector and maintain the aspect ratio of the shapes
			double scaleX = vector.X / startDelta.X;
			double scaleY = vector.Y / startDelta.Y;
			double scale = 1;

			//If we are just dealing with 1 shape, special calculations are needed to maintain shapes size
			if (selection[0] is XAMLShape) {

				//Conditions to ensure selction when resizing correctly
				if ( (worldMousePosition.X < anchorPoint.X)
					|| (worldMousePosition.Y > anchorPoint.Y)) {
					return;
				}

				//Calculate the delta between current mouse world coordinates and bounds
				Vector2 vectorDelta = worldMousePosition.ToVector2WithInvertedY() - selection.WorldBounds.Value.TopRight.ToVector2WithInvertedY();

				//Check if in the correct quadrant
				if (vectorDelta.X >= 0 && vectorDelta.Y > 0) {
					scale = Math.Max(scaleX, scaleY);
				} else if (vectorDelta.X >= 0 && vectorDelta.Y < 0) {
					scale = scaleY;
				} else if (vectorDelta.X < 0 && vectorDelta.Y >= 0) {
					scale = scaleX;
				} else if (vectorDelta.X <= 0 && vectorDelta.Y <= 0) {
					scale = Math.Min(scaleX, scaleY);
				}
			}

			//Don't allow NaNs
			if (double.IsNaN(scaleX) || double.IsNaN(scaleY)) {
				return;
			}

			//Don't allow 0
			if (scaleX == 0 || scaleY == 0) {
				return;
			}

			//Scale the selection
			foreach (ISelectable item in selection.SelectedItems) {

				//Groups cannot be scaled through here, go through group
				IGroupable groupable = item as IGroupable;
				if (groupable != null) {
					if (groupable == null) continue;
					if (!(groupable.GroupId == 0)) continue;
				}

				//Can only apply scale to scalable items
				if (item is IScalable) {

					//Scaling for xaml shapes
					if (selection[0] is XAMLShape) {
						(item as IScalable).ApplyScale(anchorPoint, (float) scale, (float) scale);
					} 

					//Scaling for other shapes
					else {
						(item as IScalable).ApplyScale(anchorPoint, scaleX, scaleY);
					}
				}
			}

			//Update total scale factor
			totalScaleX *= selection[0] is XAMLShape ? scale : scaleX;
			totalScaleY *= selection[0] is XAMLShape ? scale : scaleY;

			//Remember vector as start delta is still the same
			startDelta = selection[0] is XAMLShape ? new Vector2((float) (startDelta.X * scale), (float) (startDelta.Y * scale)) : new Vector2(vector.X, vector.Y);

			//Recalculate the selection bounds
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
			LayoutManager.ActionManager.Append(new ApplySelectionScaleAction(LayoutManager, selection, totalScaleX, totalScaleY, anchorPoint));
			Finish();
		}
	}
}
