using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using MilaBex.FileFormats.FMTank;
using static MilaBex.SignalProcessing.FilterSandbox;

namespace Floormap3D.Controls
{
	public delegate void BoxDrawn(RectangleF box);

	/// <summary>
	/// Draws a plate in plate units (mm): its outline, tracks (the selected one and its selected
	/// segment highlighted), the scan data of each segment as a picture in the colour or grey
	/// palette, prove-up boxes, transverse line, crosshair and data box. A box dragged with the mouse while AddProveUp is set is handed on through DrawnBox.
	/// </summary>
	public class PlateDisplay : UserControl
	{
		private Plate _plate;
		private int _thickness;
		private List<Color[]> _colours;
		private List<Color[]> _greys;
		private int _sensorBank;
		private float _zoom = 1f;
		private PointF _pan;
		private Point? _dragStart;
		private Point _mouse;

		public PlateDisplay()
		{
			DoubleBuffered = true;
			BackColor = Color.White;
			SelectedTrack = -1;
			SelectedProveUp = -1;
			ShowDefectData = true;
			Metric = true;
			TopBottomBoth = FilteredSet.TOPBOTTOM;
			SuspiciousLineThreshold = 256;
		}

		public event BoxDrawn DrawnBox;

		/// <summary>Set when the plate image must be drawn again on the next paint: the segments' pictures are made again.</summary>
		public bool UpdateThePlateImage { get; set; }

		public bool ShowCrosshair { get; set; }
		public bool ShowDataBox { get; set; }
		public bool ShowDefectData { get; set; }
		public bool ShowTransverse { get; set; }
		/// <summary>A small preview: no crosshair, data box or mouse boxes.</summary>
		public bool MiniView { get; set; }
		/// <summary>No panning with the mouse.</summary>
		public bool LockedMove { get; set; }
		public bool Metric { get; set; }
		public bool GreyScale { get; set; }
		/// <summary>What the scans show: DisplayType, FilteredDisplayType, 4 raw MFL, 5 raw STARS.</summary>
		public int DataType { get; set; }
		public FilteredSet TopBottomBoth { get; set; }

		public int SelectedTrack { get; set; }
		public int SelectedTrackSegment { get; set; }
		public int SelectedProveUp { get; set; }
		/// <summary>While set, a mouse drag draws a prove-up box.</summary>
		public bool AddProveUp { get; set; }
		/// <summary>The last box dragged, in screen coordinates (see _TransformScreen2World).</summary>
		public RectangleF DraggedBox { get; private set; }

		/// <summary>Free-scan mode: the scanner's position along the plate (plate units).</summary>
		public float FreescanModePosition { get; set; }
		public int FreescanThreshold { get; set; }
		public int SuspiciousLineThreshold { get; set; }

		/// <summary>Zoom factor over the fitted view (1 = whole plate).</summary>
		public float Zoom
		{
			get { return _zoom; }
			set { _zoom = Math.Max(0.1f, Math.Min(50f, value)); UpdateThePlateImage = true; Invalidate(); }
		}

		/// <summary>Maps screen points to plate points.</summary>
		public Matrix _TransformScreen2World
		{
			get
			{
				Matrix m = WorldToScreen();
				if (m.IsInvertible) m.Invert();
				return m;
			}
		}

		public void SetPlate(Plate plate, int thickness)
		{
			_plate = plate;
			_thickness = thickness;
			UpdateThePlateImage = true;
			AutoZoom();
		}

		public Plate GetPlate()
		{
			return _plate;
		}

		public void ClearPlate()
		{
			_plate = null;
			SelectedTrack = -1;
			SelectedTrackSegment = 0;
			SelectedProveUp = -1;
			UpdateThePlateImage = true;
			Invalidate();
		}

		/// <summary>Fits the whole plate into the control.</summary>
		public void AutoZoom()
		{
			_zoom = 1f;
			_pan = PointF.Empty;
			UpdateThePlateImage = true;
			Invalidate();
		}

		public void SetColourArray(List<Color[]> colours)
		{
			_colours = colours;
			UpdateThePlateImage = true;
		}

		public void SetGreyArray(List<Color[]> greys)
		{
			_greys = greys;
			UpdateThePlateImage = true;
		}

		/// <summary>0 upper MFL, 1 upper STARS, 2 lower MFL, 3 lower STARS sensor array.</summary>
		public void SelectSensorBank(int bank)
		{
			_sensorBank = bank;
			UpdateThePlateImage = true;
		}

		/// <summary>The filtered set the scans show: the raw views (DataType 4, 5) show the raw data.</summary>
		private FilteredSet ShownSet()
		{
			return DataType >= 4 ? FilteredSet.RAW : TopBottomBoth;
		}

		/// <summary>
		/// Draws a segment's picture (x = scan line, y = channel) over the part of the track it
		/// covers: line 0 at StartX, going back along the track when Reverse; channel 0 at the
		/// left edge of the track. The raw views show the selected sensor bank, the filtered sets
		/// their MFL channels 128–191, where the filter writes them.
		/// </summary>
		private void DrawSegmentData(Graphics g, Matrix m, Track t, TrackDataSet seg, bool regenerate)
		{
			if (seg.filterSandbox == null) return;
			FilteredSet set = ShownSet();
			List<Color[]> palette = GreyScale || DataType >= 4 ? _greys : _colours;
			Bitmap picture = seg.GetTexture(set);
			if ((picture == null || regenerate) && palette != null && palette.Count > 0)
			{
				try
				{
					seg.GenerateTexture(palette, 2, set, 0);
				}
				catch (KeyNotFoundException)
				{
					return; // the segment holds no data of this set
				}
				picture = seg.GetTexture(set);
			}
			if (picture == null) return;

			var d = t.GetDirection();
			float length = d.Length();
			if (length <= 0) return;
			PointF dir = new PointF(d.X / length, d.Y / length);
			PointF side = new PointF(-dir.Y, dir.X);
			float sign = seg.Reverse ? -1f : 1f;
			float scanned = seg.ScannedLength > 0 ? (float)seg.ScannedLength : picture.Width * 4f * (float)seg.EncoderRatio;
			float start = (float)seg.StartX;
			PointF origin = new PointF(t.Position.X + dir.X * start - side.X * t.Width / 2f, t.Position.Y + dir.Y * start - side.Y * t.Width / 2f);
			PointF[] corners =
			{
				origin,
				new PointF(origin.X + dir.X * sign * scanned, origin.Y + dir.Y * sign * scanned),
				new PointF(origin.X + side.X * t.Width, origin.Y + side.Y * t.Width)
			};
			m.TransformPoints(corners);
			int bank = DataType >= 4 ? _sensorBank : 2;
			int rows = Math.Min(64, picture.Height);
			int top = Math.Min(bank * 64, picture.Height - rows);
			// The bank's rows are cut out first: libgdiplus scales a source rectangle drawn to three
			// points by the whole picture's height.
			using (Bitmap bankRows = picture.Clone(new Rectangle(0, top, picture.Width, rows), picture.PixelFormat))
				g.DrawImage(bankRows, corners);
		}

		private RectangleF PlateBounds()
		{
			using (GraphicsPath path = _plate.GetNormalPath())
			{
				RectangleF b = path == null ? RectangleF.Empty : path.GetBounds();
				foreach (Track t in _plate.Tracks)
				{
					b = RectangleF.Union(b, RectangleF.FromLTRB(Math.Min(t.Position.X, t.End.X), Math.Min(t.Position.Y, t.End.Y) - t.Width / 2f,
						Math.Max(t.Position.X, t.End.X), Math.Max(t.Position.Y, t.End.Y) + t.Width / 2f));
				}
				return b;
			}
		}

		private Matrix WorldToScreen()
		{
			var m = new Matrix();
			if (_plate == null) return m;
			RectangleF b = PlateBounds();
			if (b.Width <= 0 || b.Height <= 0) return m;
			float scale = Math.Min((Width - 20) / b.Width, (Height - 20) / b.Height) * _zoom;
			m.Translate(Width / 2f + _pan.X, Height / 2f + _pan.Y);
			m.Scale(scale, scale);
			m.Translate(-(b.Left + b.Width / 2f), -(b.Top + b.Height / 2f));
			return m;
		}

		private Color SegmentColour()
		{
			List<Color[]> map = GreyScale ? _greys : _colours;
			if (map == null || map.Count == 0) return Color.LightSteelBlue;
			Color[] set = map[Math.Min(_sensorBank, map.Count - 1)];
			return set.Length == 0 ? Color.LightSteelBlue : set[set.Length / 2];
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			bool regenerate = UpdateThePlateImage;
			UpdateThePlateImage = false;
			if (_plate == null) return;
			Graphics g = e.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			using (Matrix m = WorldToScreen())
			{
				using (GraphicsPath outline = _plate.GetNormalPath())
				{
					if (outline != null)
					{
						outline.Transform(m);
						g.FillPath(Brushes.Gainsboro, outline);
						g.DrawPath(Pens.Black, outline);
					}
				}

				for (int i = 0; i < _plate.Tracks.Count; i++)
				{
					Track t = _plate.Tracks[i];
					PointF[] ends = { t.Position, t.End };
					m.TransformPoints(ends);
					float w = t.Width * m.Elements[0];
					using (var pen = new Pen(i == SelectedTrack ? Color.FromArgb(120, Color.Orange) : Color.FromArgb(60, Color.SteelBlue), Math.Max(1f, w)))
						g.DrawLine(pen, ends[0], ends[1]);
					for (int s = 0; s < t.Segments.Count; s++)
					{
						TrackDataSet seg = t.Segments[s];
						if (seg.filterSandbox == null)
						{
							using (var pen = new Pen(SegmentColour(), Math.Max(1f, w * 0.8f)))
								g.DrawLine(pen, ends[0], ends[1]);
						}
						else
						{
							g.InterpolationMode = InterpolationMode.NearestNeighbor;
							g.PixelOffsetMode = PixelOffsetMode.Half;
							DrawSegmentData(g, m, t, seg, regenerate);
						}
						if (i == SelectedTrack && s == SelectedTrackSegment)
							using (GraphicsPath area = seg.GetScannedArea(t, _plate))
							{
								area.Transform(m);
								g.DrawPath(Pens.DarkOrange, area);
							}
					}
					if (!MiniView)
						g.DrawString((i + 1).ToString(), Font, Brushes.Black, ends[0]);
				}

				foreach (ProveUp pu in _plate.ProveUps.Where(p => p.Location != null))
				{
					using (var path = (GraphicsPath)pu.Location.Clone())
					using (var pen = new Pen(pu.Number == SelectedProveUp ? Color.Red : Color.DarkRed, pu.Number == SelectedProveUp ? 3 : 1))
					{
						path.Transform(m);
						g.DrawPath(pen, path);
						if (ShowDefectData) g.DrawString(pu.Number.ToString(), Font, Brushes.DarkRed, path.GetBounds().Location);
					}
				}

				if (FreescanModePosition != 0)
				{
					PointF[] p = { new PointF(FreescanModePosition, 0) };
					m.TransformPoints(p);
					g.DrawLine(Pens.Green, p[0].X, 0, p[0].X, Height);
				}
			}

			if (_dragStart.HasValue)
				using (var pen = new Pen(Color.Red) { DashStyle = DashStyle.Dash })
					g.DrawRectangle(pen, Rectangle.FromLTRB(Math.Min(_dragStart.Value.X, _mouse.X), Math.Min(_dragStart.Value.Y, _mouse.Y), Math.Max(_dragStart.Value.X, _mouse.X), Math.Max(_dragStart.Value.Y, _mouse.Y)));

			if (ShowCrosshair && !MiniView && ClientRectangle.Contains(_mouse))
			{
				g.DrawLine(Pens.Gray, 0, _mouse.Y, Width, _mouse.Y);
				g.DrawLine(Pens.Gray, _mouse.X, 0, _mouse.X, Height);
			}

			if (ShowDataBox && !MiniView)
			{
				PointF[] w = { _mouse };
				_TransformScreen2World.TransformPoints(w);
				string text = string.Format("{0}\nX {1:0} Y {2:0} {3}", _plate.Name, w[0].X, w[0].Y, Metric ? "mm" : "in");
				SizeF size = g.MeasureString(text, Font);
				g.FillRectangle(Brushes.LightYellow, 2, 2, size.Width + 4, size.Height + 4);
				g.DrawString(text, Font, Brushes.Black, 4, 4);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (_plate == null || MiniView) return;
			_dragStart = e.Location;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (_dragStart.HasValue && !AddProveUp && !LockedMove)
			{
				_pan.X += e.X - _mouse.X;
				_pan.Y += e.Y - _mouse.Y;
			}
			_mouse = e.Location;
			if (_dragStart.HasValue || ShowCrosshair || ShowDataBox) Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (!_dragStart.HasValue) return;
			Point s = _dragStart.Value;
			_dragStart = null;
			if (AddProveUp && s != e.Location)
			{
				DraggedBox = RectangleF.FromLTRB(Math.Min(s.X, e.X), Math.Min(s.Y, e.Y), Math.Max(s.X, e.X), Math.Max(s.Y, e.Y));
				DrawnBox?.Invoke(DraggedBox);
			}
			Invalidate();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (!MiniView) Zoom = e.Delta > 0 ? Zoom * 1.25f : Zoom / 1.25f;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateThePlateImage = true;
			Invalidate();
		}
	}
}
