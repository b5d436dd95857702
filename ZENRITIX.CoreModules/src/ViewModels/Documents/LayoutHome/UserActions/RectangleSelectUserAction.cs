using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.Data.Model;
using ZENRITIX.Core.Events;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Services;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Milabex.WPF.Core;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions {
	/// <summary>
	/// A user action to create selections
	/// </summary>
	public class RectangleSelectUserAction : BaseLayoutUserAction {

		/// <summary>
		/// The starting position
		/// </summary>
		Point initialPosition;

		/// <summary>
		/// The geometry shape to use as our selection mechanism
		/// </summary>
		LassoGeometryShape lassoShape;

		/// <summary>
		/// Rectangle select cursor
		/// </summary>
		private Cursor RectangleSelectCursor { get; set; }

		/// <summary>
		/// Determines if the user action needs to execute a select when the left mouse button is released
		/// This is usually not done if multiple user actions are done (eg. teseting of samples)
		/// </summary>
		public bool DoSelectOnMouseUp { get; set; }

		/// <summary>
		/// Creates an instance of a select user action
		/// </summary>
		/// <param name="layoutManager">The layout manager to perform the selection on</param>
		/// <param name="viewModel">The layout view model</param>
		public RectangleSelectUserAction(LayoutManager layoutManager, LayoutHomeViewModel viewModel) : base(layoutManager, viewModel) {
			CreateCursors();
		}

		/// <summary>
		/// Starts the select user action
		/// </summary>
		public override void Start() {

			//Set the active cursor
			ViewModel.ActiveCursor = RectangleSelectCursor;

			//Clear the selection on the new user action
			LayoutManager.Selection.Clear();

			//Disable cursor query as it is too slow to calculate
			ViewModel.CursorQueryEnabled = false;
		}

		/// <summary>
		/// Finishes the select user action
		/// </summary>
		public override void Finish() {
			
			//Create a select action that, when executed, will select items within the region bounds
			Rect selectionBounds = new Rect(lassoShape.TopLeft, lassoShape.BottomRight);
			SelectRegionAction action = new SelectRegionAction(LayoutManager, selectionBounds);
			LayoutManager.ActionManager.Execute(action);

			//Check if we only selected 1 item
			if (LayoutManager.Selection.Count == 1) {

				//Get the 1 item selected
				ISelectable item = LayoutManager.Selection[0];

				//Check if item requires a font
				if (item is IRequiresFont) {

					//Update the view models font and size
					//Do not execute action again as this will break undo
					IRequiresFont fontItem = (IRequiresFont) item;
					ViewModel.SelectedFont = fontItem.FontName;
					ViewModel.SelectedFontSize = fontItem.FontSize;
				}
			}

			//Publish event
			ServiceManager.GetService<IEventAggregator>().GetEvent<SelectionCreatedEvent>().Publish(new SelectionEventArgs(LayoutManager.Selection));

			//Update targets
			ViewModel.SetTargets();

			//Remove design shape
			LayoutManager.Renderer.DesignShape = null;

			//Set tool mode to select
			ViewModel.DoSetToolMode("Select");

			//Reset
			lassoShape = null;
		}

		/// <summary>
		/// Create cursors from streams
		/// </summary>
		private void CreateCursors() {
			RectangleSelectCursor = new Cursor(Application.GetResourceStream(new Uri("/ZENRITIX.CoreModules;component/Views/Images/Cursors/rectangle_select.cur", UriKind.Relative)).Stream);
		}
			
		/// <summary>
		/// Handler for mouse down event
		/// </summary>
		/// <param name="args">The mouse button event args</param>
		public override void MouseDown(MouseButtonEventArgs args) {

			//Get mouse position and map to world coordinates
			//Correct accounting for ruler size
			Point currentMousePosition = args.GetPosition((IInputElement) args.Source);
			currentMousePosition = new Point(currentMousePosition.X - 20, currentMousePosition.Y - 20);
			Point snappedMousePosition = LayoutManager.Renderer.GetWorldPosition(currentMousePosition);

			//Set initial position
			initialPosition = snappedMousePosition;

			//Capture mouse
			CaptureMouse(args.Source);
			
			//Create a lasso with the initial mouse down points so we don't get strange behaviour due to incorrect sorting
			lassoShape = new LassoGeometryShape(ViewModel.LayoutManager);
			lassoShape.TopLeft = snappedMousePosition;
			lassoShape.BottomRight = snappedMousePosition;

			//Set design shape
			LayoutManager.Renderer.DesignShape = lassoShape;

			//Perform base action
			base.MouseDown(args);
		}

		/// <summary>
		/// Handler for mouse move event
		/// </summary>
		/// <param name="args">The mouse event args</param>
		public override void MouseMove(MouseEventArgs args) {

			//Get mouse position and map to world coordinates
			//Correct accounting for ruler size
			Point currentMousePosition = args.GetPosition((IInputElement) args.Source);
			currentMousePosition = new Point(currentMousePosition.X - 20, currentMousePosition.Y - 20);
			Point snappedMousePosition = LayoutManager.Renderer.GetWorldPosition(currentMousePosition);

			//Ensure that lasso is not null
			if (lassoShape != null) {

				//Update lasso coordinates
				if (snappedMousePosition.X > initialPosition.X) {
					if (snappedMousePosition.Y < initialPosition.Y) {
						lassoShape.BottomRight = snappedMousePosition;
					} else {
						lassoShape.TopRight = snappedMousePosition;
					}
				} else {
					if (snappedMousePosition.Y < initialPosition.Y) {
						lassoShape.BottomLeft = snappedMousePosition;
					} else {
						lassoShape.TopLeft = snappedMousePosition;
					}
				}

				//Force a draw
				ViewModel.ForceDraw();
			}
		}

		/// <summary>
		/// Handler for mouse up event
		/// </summary>
		/// <param name="args">The mouse button event args</param>
		public override void MouseUp(MouseButtonEventArgs args) {

			//Release mouse
			ReleaseMouse(args.Source);

			//Finish
			Finish();
		}
	}
}
