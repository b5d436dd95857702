using System.Linq;
using System.Windows.Forms;

namespace Floormap3D.Panels
{
	/// <summary>
	/// Shows one of the side menus that share a row of a table layout: the chosen menu's column gets
	/// the menu width, every other menu column none; the columns of other content share the rest.
	/// SwitchMenu(null) goes back to the main menu.
	/// </summary>
	public class SwitchController
	{
		private readonly TableLayoutPanel _host;
		private readonly float _menuWidth;

		public SwitchController(TableLayoutPanel host, TableLayoutPanel mainMenu, float menuWidth)
		{
			_host = host;
			MainMenu = mainMenu;
			_menuWidth = menuWidth;
		}

		/// <summary>The menu SwitchMenu(null) shows.</summary>
		public TableLayoutPanel MainMenu { get; set; }

		public TableLayoutPanel Current { get; private set; }

		public void SwitchMenu(TableLayoutPanel menu)
		{
			Current = menu ?? MainMenu;
			int row = _host.GetRow(MainMenu);
			var menus = _host.Controls.OfType<TableLayoutPanel>().Where(c => _host.GetRow(c) == row).ToList();

			_host.SuspendLayout();
			while (_host.ColumnStyles.Count < _host.ColumnCount)
				_host.ColumnStyles.Add(new ColumnStyle());
			for (int col = 0; col < _host.ColumnCount; col++)
			{
				bool content = _host.Controls.Cast<Control>().Any(c => !menus.Contains(c) && _host.GetColumn(c) == col && _host.GetRow(c) == row);
				_host.ColumnStyles[col] = content ? new ColumnStyle(SizeType.Percent, 100)
					: new ColumnStyle(SizeType.Absolute, _host.GetColumn(Current) == col ? _menuWidth : 0);
			}
			foreach (TableLayoutPanel m in menus)
				m.Visible = m == Current;
			_host.ResumeLayout(true);
		}
	}
}
