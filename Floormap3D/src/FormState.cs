using System.Drawing;
using System.Windows.Forms;

namespace Floormap3D
{
	/// <summary>
	/// Switches a form to full screen (no border, maximised) and back to how it was.
	/// </summary>
	public class FormState
	{
		private FormWindowState _windowState;
		private FormBorderStyle _borderStyle;
		private Rectangle _bounds;
		private bool _topMost;
		private bool _maximized;

		public void Maximize(Form form)
		{
			if (!_maximized)
			{
				_maximized = true;
				_windowState = form.WindowState;
				_borderStyle = form.FormBorderStyle;
				_bounds = form.Bounds;
				_topMost = form.TopMost;
			}
			form.WindowState = FormWindowState.Normal;
			form.FormBorderStyle = FormBorderStyle.None;
			form.Bounds = Screen.FromControl(form).Bounds;
			form.WindowState = FormWindowState.Maximized;
		}

		public void Restore(Form form)
		{
			if (!_maximized) return;
			form.WindowState = _windowState;
			form.FormBorderStyle = _borderStyle;
			form.Bounds = _bounds;
			form.TopMost = _topMost;
			_maximized = false;
		}
	}
}
