using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using MilaBex;

namespace Floormap3D.Panels
{
	/// <summary>
	/// Picks one of the named colour palettes in Colors and shows it as a colour bar scaled from
	/// Minimum to Maximum. Value is the chosen palette; ValueChanged tells of a new choice.
	/// </summary>
	public class ColorPalettePanel : UserControl
	{
		private readonly ComboBox _list = new ComboBox();
		private readonly Panel _bar = new Panel();
		private BindingList<ColorSettingEntry> _colors;
		private ColourSettingsList _value;
		private bool _vertical;

		public ColorPalettePanel()
		{
			_list.Dock = DockStyle.Top;
			_list.DropDownStyle = ComboBoxStyle.DropDownList;
			_list.SelectedIndexChanged += (s, e) =>
			{
				var entry = _list.SelectedItem as ColorSettingEntry;
				if (entry != null && entry.Colors != _value)
				{
					_value = entry.Colors;
					_bar.Invalidate();
					ValueChanged?.Invoke(this, EventArgs.Empty);
				}
			};
			_bar.Dock = DockStyle.Fill;
			_bar.Paint += Bar_Paint;
			Controls.Add(_bar);
			Controls.Add(_list);
			Maximum = 100;
		}

		public event EventHandler ValueChanged;

		public BindingList<ColorSettingEntry> Colors
		{
			get { return _colors; }
			set
			{
				_colors = value;
				_list.DataSource = value;
				_list.DisplayMember = "Name";
			}
		}

		/// <summary>The chosen palette; setting it selects the entry holding it, if any.</summary>
		public ColourSettingsList Value
		{
			get { return _value; }
			set
			{
				_value = value;
				var entry = _colors?.FirstOrDefault(c => c.Colors == value);
				if (entry != null) _list.SelectedItem = entry;
				_bar.Invalidate();
			}
		}

		public int Minimum { get; set; }

		public int Maximum { get; set; }

		/// <summary>True draws the bar from bottom (Minimum) to top (Maximum).</summary>
		public bool Vertical
		{
			get { return _vertical; }
			set { _vertical = value; _bar.Invalidate(); }
		}

		private void Bar_Paint(object sender, PaintEventArgs e)
		{
			Rectangle r = _bar.ClientRectangle;
			if (_value == null || _value.Count == 0 || r.Width < 2 || r.Height < 2) return;
			using (var brush = new LinearGradientBrush(r, Color.Black, Color.White, Vertical ? 270f : 0f))
			{
				brush.InterpolationColors = ColourBarGenerator.GetColorBlend(_value);
				e.Graphics.FillRectangle(brush, r);
			}
			e.Graphics.DrawString(Minimum.ToString(), Font, Brushes.Black, Vertical ? new PointF(2, r.Bottom - Font.Height) : new PointF(2, 2));
			e.Graphics.DrawString(Maximum.ToString(), Font, Brushes.Black, Vertical ? new PointF(2, 2) : new PointF(r.Right - 30, 2));
		}
	}
}
