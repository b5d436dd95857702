/*
 * Lets the user place a custom origin on the layout with one left click. Start switches to a
 * marker cursor with no tool mode and turns cursor query off. The click becomes a snapped world
 * point, which is saved for this layout through ConfigurationController as X and Y settings and
 * assigned to the view model's CustomOrigin. The layout is then drawn, and Finish returns to
 * Select mode.
 */
using System;
using System.Windows;
using System.Windows.Input;

using ZENRITIX.Data.Controllers;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
    public class AddCustomOriginUserAction : BaseLayoutUserAction
    {
        private Cursor customOriginCursor;

        public AddCustomOriginUserAction(LayoutManager layoutManager, LayoutHomeViewModel layoutHomeViewModel)
            : base(layoutManager, layoutHomeViewModel)
        {
            LoadCursor();
        }

        private void LoadCursor()
        {
            var info = System.Windows.Application.GetResourceStream(new Uri(@"/ZENRITIX.CoreModules;component/Views/Images/Cursors/marker.cur", UriKind.Relative));
            customOriginCursor = new Cursor(info.Stream);
        }

        public override void Start()
        {
            ViewModel.DoSetToolMode("None");
            ViewModel.ActiveCursor = customOriginCursor;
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
				//Do not show context menu, instead, cancel the add custom origin action
				this.Finish ();
				return;
			}
			if (args.ChangedButton == MouseButton.Left)
			{
				Point relPoint = args.GetPosition ((IInputElement)args.Source);
				// center the position
				relPoint = new Point (relPoint.X - 20, relPoint.Y - 20);

				// Example: a click at (120,80) becomes (100,60) before conversion to world
				// coordinates. The System key state is passed to SnapToGrid.
				var worldPos = this.LayoutManager.Renderer.GridManager.SnapToGrid (this.LayoutManager.Renderer.GetWorldPosition (relPoint), IsKeyPressed (Key.System));

				// The controller is disposed once both settings are written, before the view model
				// and drawing are updated.
				using (var configController = new ConfigurationController ())
				{
					configController.SetGlobalSettingValue ("CustomOriginX", this.LayoutManager.Layout.Id, 101, worldPos.X);
					configController.SetGlobalSettingValue ("CustomOriginY", this.LayoutManager.Layout.Id, 101, worldPos.Y);
				}
				ViewModel.CustomOrigin = worldPos;

				this.LayoutManager.ForceDraw ();

				this.Finish ();
			}
		}
    }
}
