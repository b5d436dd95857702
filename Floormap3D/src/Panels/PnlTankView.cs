using System;
using System.IO;
using System.Windows.Forms;
using MilaBex.FileFormats.FMTank;

namespace Floormap3D.Panels
{
	/// <summary>
	/// The view of the open tank after scanning: the tank's name and the plates saved in its folder.
	/// </summary>
	public class PnlTankView : UserControl
	{
		private readonly MainForm _mainFrm;
		private readonly ListBox _plates = new ListBox();
		private readonly Label _title = new Label();

		public PnlTankView(MainForm mainFrm)
		{
			_mainFrm = mainFrm;
			_title.Dock = DockStyle.Top;
			_plates.Dock = DockStyle.Fill;
			Controls.Add(_plates);
			Controls.Add(_title);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible) RefreshTank();
		}

		public void RefreshTank()
		{
			_plates.Items.Clear();
			Tank tank = _mainFrm.activeTank;
			_title.Text = tank == null ? string.Empty : tank.GetName();
			if (tank == null) return;
			var dir = new DirectoryInfo(Path.Combine(TankFileHelper.GetTankDir(MainForm.DataLocation, tank), "Plates"));
			if (!dir.Exists) return;
			foreach (DirectoryInfo plate in dir.GetDirectories())
				_plates.Items.Add(plate.Name);
		}
	}
}
