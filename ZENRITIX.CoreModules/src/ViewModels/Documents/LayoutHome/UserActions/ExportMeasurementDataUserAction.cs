using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Milabex.WPF.Services;
using System.IO;
using System.Globalization;
using ZENRITIX.Core.Services;
using Milabex.WPF.Core;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions {
	/// <summary>
	/// A user action to export thickness measurement data to either file or clipboard
	/// </summary>
	public class ExportMeasurementDataUserAction : BaseLayoutUserAction {

		/// <summary>
		/// The export target
		/// </summary>
		ExportTarget exportTarget;

		/// <summary>
		/// Cursor to show while user is selecting area
		/// </summary>
		Cursor rectangleSelectCursor;

		/// <summary>
		/// The selection area
		/// </summary>
		Graphics.Shapes.LassoGeometryShape lassoShape;

		/// <summary>
		/// The initial mouse position in world coordinates
		/// </summary>
		Point initialPosition;

		/// <summary>
		/// The maximum extent of an export in each direction to ensure that we don't crash
		/// when trying to allocate large amounts of memory
		/// </summary>
		const int MAX_AREA_SIZE = 4000;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="layoutManager">The layout manager</param>
		/// <param name="viewModel">The view model</param>
		/// <param name="exportTarget">Thickness measurement export target</param>
		public ExportMeasurementDataUserAction(LayoutManager layoutManager, LayoutHomeViewModel viewModel, ExportTarget exportTarget) : base(layoutManager, viewModel) {
			this.exportTarget = exportTarget;
			CreateCursors();
		}

		/// <summary>
		/// Creates the cursors
		/// </summary>
		void CreateCursors() {
			rectangleSelectCursor = new Cursor(Application.GetResourceStream(new Uri("/ZENRITIX.CoreModules;component/Views/Images/Cursors/rectangle_select.cur", UriKind.Relative)).Stream);
		}

		/// <summary>
		/// When user action is starting
		/// </summary>
		public override void Start() {

			//Ensure there is a view
			if (ViewModel.ActiveView == null) {
				ServiceManager.GetService<IWindowManagerService>().ShowInfo("No data available in current layout");
				Finish();
				return;
			}

			ViewModel.ActiveCursor = rectangleSelectCursor;
		}

		/// <summary>
		/// When user action is ending
		/// </summary>
		public override void Finish() {
			LayoutManager.Renderer.DesignShape = null;
			ViewModel.DoSetToolMode("Select");
			ViewModel.CursorQueryEnabled = true;
		}

		/// <summary>
		/// Exports measurement data to the clipboard
		/// </summary>
		void ExportDataToClipboard() {
			Rect exportArea = GetExportArea();
			float[] data = LayoutManager.Renderer.RenderData(exportArea, true);
			CopyDataToClipboard(data, (int) exportArea.Width, (int) exportArea.Height);
			ServiceManager.GetService<IWindowManagerService>().HideWaitMessage();
		}

		/// <summary>
		/// Exports mesaurement data to a file
		/// </summary>
		void ExportDataToFile() {
			string exportFilename = GetExportFilename();
			if (exportFilename != null) {
				Rect exportArea = GetExportArea();
				float[] data = LayoutManager.Renderer.RenderData(exportArea, true);
				CultureInfo cultureInfo = CultureInfo.CurrentCulture;
				WriteDataToCSV(data, (int) exportArea.Width, (int) exportArea.Height, exportFilename, cultureInfo);
				ServiceManager.GetService<IWindowManagerService>().HideWaitMessage();
			}
		}

		/// <summary>
		/// Writes data to a CSV file
		/// </summary>
		/// <param name="data">The thickness data</param>
		/// <param name="width">The width of buffer rows</param>
		/// <param name="height">The height of buffer columns</param>
		/// <param name="filename">The file to write to</param>
		/// <param name="cultureInfo">The culture used for formatting</param>
		void WriteDataToCSV(float[] data, int width, int height, string filename, CultureInfo cultureInfo) {

			//The list separator
			string listSeparator = cultureInfo.TextInfo.ListSeparator;

			//Open the file with a stream
			using (StreamWriter sw = new StreamWriter(filename)) {

				//Iterate through rows
				for (int y = 0; y < height; y++) {

					//Iterate through columns
					for (int x = 0; x < width; x++) {

						//Get the data location
						int location = y * width + x;

						//Check if valid
						if (data[location] != float.MinValue && data[location] != float.MaxValue) {
							double value = ViewModel.ActiveMeasurementUnit.ToSmallUnitFromMM((double) data[location]);
							sw.Write(string.Format(cultureInfo, "{0}{1}", value, listSeparator));
						} else {
							sw.Write(listSeparator);
						}
					}

					//Add newline
					sw.WriteLine();
				}

				//Flush the file
				sw.Flush();
			}
		}

		/// <summary>
		/// Copies data to the clipboard
		/// </summary>
		/// <param name="data">The thickness data</param>
		/// <param name="width">The width of buffer rows</param>
		/// <param name="height">The height of buffer columns</param>
		void CopyDataToClipboard(float[] data, int width, int height) {

			//String builder
			StringBuilder stringBuilder = new StringBuilder();

			//Iterate through rows
			for (int y = 0; y < height; y++) {

				//Iterate through columns
				for (int x = 0; x < width; x++) {

					//Get the data location
					int location = y * width + x;

					//Check if valid
					if (data[location] != float.MinValue && data[location] != float.MaxValue) {
						double value = ViewModel.ActiveMeasurementUnit.ToSmallUnitFromMM((double) data[location]);
						stringBuilder.AppendFormat("{0}\t", value);
					} else {
						stringBuilder.AppendFormat("\t");
					}
				}

				//Add newline
				stringBuilder.AppendLine();
			}

			Clipboard.SetText(stringBuilder.ToString());			
		}

		/// <summary>
		/// Gets the export filename via a save dialog
		/// </summary>
		string GetExportFilename() {
			using (System.Windows.Forms.SaveFileDialog sf = new System.Windows.Forms.SaveFileDialog()) {
				sf.Filter = "Comma Separated Value (*.csv)| *.csv";
				sf.CheckFileExists = false;
				sf.CheckPathExists = true;
				sf.OverwritePrompt = true;
				sf.AddExtension = true;
				sf.ValidateNames = true;
				if (sf.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
					return sf.FileName;
				} else {
					return null;
				}
			}
		}

		/// <summary>
		/// Gets the export area
		/// </summary>
		Rect GetExportArea() {
			return new Rect(lassoShape.TopLeft, lassoShape.BottomRight);
		}

		/// <summary>
		/// On mouse down
		/// </summary>
		/// <param name="args">The mouse button event args</param>
		public override void MouseDown(MouseButtonEventArgs args) {

			//Get mouse position and map to world coordinates
			//Correct accounting for ruler size
			Point currentMousePosition = args.GetPosition((IInputElement) args.Source);
			currentMousePosition = new Point(currentMousePosition.X - 20, currentMousePosition.Y - 20);
			Point snappedMousePosition = LayoutManager.Renderer.GridManager.SnapToGrid(LayoutManager.Renderer.GetWorldPosition(currentMousePosition), IsKeyPressed(Key.System));

			//Cancel on right mouse button - done on mouse down for immediate response
			if (args.ChangedButton == MouseButton.Right) {
				Finish();
				return;
			}

			//Set initial position
			initialPosition = snappedMousePosition;

			//Capture mouse
			CaptureMouse(args.Source);

			//Create a lasso with the initial mouse down points so we don't get strange behaviour due to incorrect sorting
			lassoShape = new Graphics.Shapes.LassoGeometryShape(LayoutManager);
			lassoShape.TopLeft = snappedMousePosition;
			lassoShape.BottomRight = snappedMousePosition;

			//Set design shape
			LayoutManager.Renderer.DesignShape = lassoShape;

			//Perform base action
			base.MouseDown(args);
		}

		/// <summary>
		/// Checks that the area being selected is safe
		/// </summary>
		/// <param name="p1"></param>
		/// <param name="p2"></param>
		/// <returns></returns>
		bool IsSafeSize(Point p1, Point p2) {
			if (Math.Abs(p1.X - p2.X) <= MAX_AREA_SIZE && Math.Abs(p1.Y - p2.Y) <= MAX_AREA_SIZE) {
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// On mouse moved
		/// </summary>
		/// <param name="args">The mouse event args</param>
		public override void MouseMove(MouseEventArgs args) {

			//Get mouse position and map to world coordinates
			//Correct accounting for ruler size
			Point currentMousePosition = args.GetPosition((IInputElement) args.Source);
			currentMousePosition = new Point(currentMousePosition.X - 20, currentMousePosition.Y - 20);
			Point snappedMousePosition = LayoutManager.Renderer.GridManager.SnapToGrid(LayoutManager.Renderer.GetWorldPosition(currentMousePosition), IsKeyPressed(Key.System));

			//Ensure that lasso is not null
			if (lassoShape != null) {

				//Check if the area size needed can be allocated or too large
				if (IsSafeSize(initialPosition, snappedMousePosition)) {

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

					//Update size bar
					Size size = new Size(lassoShape.BottomRight.X - lassoShape.TopLeft.X, lassoShape.TopLeft.Y - lassoShape.BottomRight.Y);
					(ViewModel.StatusBar as LayoutHomeStatusBarViewModel).Size = size;

					//Force a draw
					ViewModel.ForceDraw();
				}
			}
		}

		/// <summary>
		/// On mouse up
		/// </summary>
		/// <param name="args">The mouse button event args</param>
		public override void MouseUp(MouseButtonEventArgs args) {

			//Release mouse
			ReleaseMouse(args.Source);

			//set the user action to busy state
			MouseUtils.SetBusyState();

			//Switch target
			switch (exportTarget) {
				case ExportTarget.Clipboard:
					ExportDataToClipboard();
					break;
				case ExportTarget.File:
					ExportDataToFile();
					break;
			}

			//Finish
			Finish();
		}
	}
}
