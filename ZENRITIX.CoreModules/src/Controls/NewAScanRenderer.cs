/*
 * Draws an ultrasonic A-scan: a byte array of samples plotted across the control's width, a
 * ten-step amplitude grid, a depth scale measured from the reference gate, and gate markers with
 * their results. OnRender draws only when MeasurementUnit is set and SampleData is non-null, in
 * the order grid, depth scale, trace, gates, so later layers paint over earlier ones. Sample index
 * i maps to x = i / SampleData.Length * ActualWidth, and amplitude 0–255 maps to y with 255 at the
 * top. Scale labels are drawn past the right and bottom edges, so the parent must leave room
 * there.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using ZENRITIX.CoreModules.Controls.GateEditor;

namespace ZENRITIX.CoreModules.Controls
{
	public class NewAScanRenderer : FrameworkElement
	{
		/// <summary>
		/// Number of samples added to the reference start position before it is turned into time in
		/// DrawGateZeroHorizontalScale.
		/// </summary>
		private const double FILTER_CORRECTION_SAMPLE_OFFSET = 11;

		#region Dependency properties

		public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(NewAScanRenderer), new FrameworkPropertyMetadata(20.0d));

		/// <summary>
		/// The value itself is never read; because it is AffectsRender, changing it repaints even
		/// when SampleData still holds the same array whose contents were overwritten.
		/// </summary>
		public static readonly DependencyProperty RenderCountProperty = DependencyProperty.Register("RenderCount", typeof(long), typeof(NewAScanRenderer), new FrameworkPropertyMetadata(0L, FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty SampleDataProperty = DependencyProperty.Register("SampleData", typeof(byte[]), typeof(NewAScanRenderer), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
		/// <summary>
		/// Gates and SelectedGate do not affect rendering, so changing them alone does not trigger
		/// a redraw.
		/// </summary>
		public static readonly DependencyProperty GatesProperty = DependencyProperty.Register("Gates", typeof(ReadOnlyObservableCollection<GateInfo>), typeof(NewAScanRenderer), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
		public static readonly DependencyProperty SelectedGateProperty = DependencyProperty.Register("SelectedGate", typeof(GateInfo), typeof(NewAScanRenderer), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
		public static readonly DependencyProperty SampleRateProperty = DependencyProperty.Register("SampleRate", typeof(double), typeof(NewAScanRenderer), new FrameworkPropertyMetadata(50.0));
		public static readonly DependencyProperty MaterialVelocityProperty = DependencyProperty.Register("MaterialVelocity", typeof(double), typeof(NewAScanRenderer), new FrameworkPropertyMetadata(4.96));
		public static readonly DependencyProperty ShowScaleProperty = DependencyProperty.Register("ShowScale", typeof(bool), typeof(NewAScanRenderer), new FrameworkPropertyMetadata(true));

		/// <summary>
		/// The callback fills the coerce-value slot, so it runs whenever the unit is set and
		/// repaints for any non-null value.
		/// </summary>
		public static readonly DependencyProperty MeasurementUnitProperty = DependencyProperty.Register("MeasurementUnit", typeof(Milabex.Core.MeasurementUnit), typeof(NewAScanRenderer), new FrameworkPropertyMetadata(null, OnMeasurementUnitChanged));

		static object OnMeasurementUnitChanged(DependencyObject d, object baseValue)
		{
			if (baseValue != null)
				((d as FrameworkElement)).InvalidateVisual();
			return baseValue;
		}

		#endregion

		#region Dependency property accessors

		public double FontSize
		{
			get
			{
				return (double)GetValue(FontSizeProperty);
			}
			set
			{
				SetValue(FontSizeProperty, value);
			}
		}

		public long RenderCount
		{
			get
			{
				return (long)GetValue(RenderCountProperty);
			}
			set { SetValue(RenderCountProperty, value); }
		}

		public byte[] SampleData
		{
			get
			{
				return (byte[])GetValue(SampleDataProperty);
			}
			set { SetValue(SampleDataProperty, value); }
		}

		public ReadOnlyObservableCollection<GateInfo> Gates
		{
			get
			{
				return (ReadOnlyObservableCollection<GateInfo>)GetValue(GatesProperty);
			}
			set { SetValue(GatesProperty, value); }
		}

		public GateInfo SelectedGate
		{
			get { return (GateInfo)GetValue(SelectedGateProperty); }
			set { SetValue(SelectedGateProperty, value); }
		}

		public double SampleRate
		{
			get { return (double)GetValue(SampleRateProperty); }
			set { SetValue(SampleRateProperty, value); }
		}

		public double MaterialVelocity
		{
			get { return (double)GetValue(MaterialVelocityProperty); }
			set { SetValue(MaterialVelocityProperty, value); }
		}

		public bool ShowScale
		{
			get { return (bool)GetValue(ShowScaleProperty); }
			set { SetValue(ShowScaleProperty, value); }
		}

		public Milabex.Core.MeasurementUnit MeasurementUnit
		{
			get { return (Milabex.Core.MeasurementUnit)GetValue(MeasurementUnitProperty); }
			set { SetValue(MeasurementUnitProperty, value); }
		}

		#endregion

		#region Private fields

		Pen whitePen;
		Pen redPen;
		Pen greyPen;
		Pen dataPen;
		Pen measurePen;
		Typeface textFont;

		#endregion

		public NewAScanRenderer()
		{
			// Frozen pens are immutable and can be reused on every render without change tracking.
			whitePen = new Pen(Brushes.White, 1.0);
			whitePen.Freeze();
			redPen = new Pen(Brushes.Red, 1.0);
			redPen.Freeze();
			greyPen = new Pen(Brushes.DarkGray, 1.0);
			greyPen.Freeze();
			dataPen = new Pen(new SolidColorBrush(Color.FromRgb(0, 255, 0)), 1.0);
			dataPen.Freeze();
			measurePen = new Pen(Brushes.LightGray, 1.0);
			textFont = new Typeface("Arial");
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			// Nothing at all is drawn until a unit is set, since the depth labels need it.
			if (MeasurementUnit == null)
				return;

			base.OnRender(drawingContext);

			if (SampleData != null)
			{
				var referenceGate = GetReferenceGate();

				DrawVerticalScale(drawingContext);
				DrawGateZeroHorizontalScale(referenceGate, drawingContext);
				DrawData(drawingContext);

				if (Gates != null)
					DrawGateIndicators(drawingContext);
			}
		}

		/// <summary>
		/// Returns the first gate flagged as reference, or null when there are no gates or none is
		/// flagged; the depth scale then starts at sample 0.
		/// </summary>
		private GateInfo GetReferenceGate()
		{
			if (Gates == null)
				return null;

			for (int i = 0; i < Gates.Count; i++)
			{
				var gate = Gates[i];
				if (gate.IsReferenceGate)
				{
					return gate;
				}
			}

			return null;
		}

		private void DrawGateIndicators(DrawingContext drawingContext)
		{
			double widthLength = ActualWidth / SampleData.Length;
			// One unit of the 0–255 amplitude range in device units.
			double heightLength = ActualHeight / 255.0;

			for (int i = 0; i < Gates.Count; i++)
			{
				var gate = Gates[i];

				var start = gate.Start;
				var end = gate.End;
				var level = gate.Level;

				// With a measured result the gate is drawn where it was actually found: start
				// moves to CalculatedStart while keeping the configured width, and a floating gate
				// also takes the calculated level.
				if (gate.GateResult != null)
				{
					if (gate.IsFloating)
					{
						level = gate.GateResult.CalculatedLevel;
					}

					start = gate.GateResult.CalculatedStart;
					end = start + (gate.End - gate.Start);
				}

				// Flips the level so that 255 is at the top; e.g. level 200 becomes 55, drawn at
				// 55/255 of the height.
				level = 255 - level;

				var gateColor = gate.Color;
				var isSelected = gate == SelectedGate;

				DrawGate(drawingContext, gateColor, level * heightLength, start * widthLength, end * widthLength, isSelected);

				if (gate.GateResult != null)
				{
					Brush gateColorBrush = new SolidColorBrush(gateColor);
					Pen gateColorPen = new Pen(gateColorBrush, 1.0);

					// Height of the DPS line: the peak amplitude reduced by DPSPercentage, e.g.
					// MaxAmplitude 200 with DPS 20 gives 160, drawn at (255 - 160 - 1) / 255 ≈
					// 0.37 of the height.
					var MaxAmplitudeHeight = gate.GateResult.MaxAmplitude * ((100 - gate.DPSPercentage) / 100.0);

					if (gate.DPSPercentage > 0)
					{
						// A line at or above full scale would sit at or above the top edge, so it
						// is not drawn.
						if (MaxAmplitudeHeight < 255)
						{
							var octaveY = ((255.0 - MaxAmplitudeHeight - 1.0) / 255.0) * ActualHeight;
							drawingContext.DrawLine(gateColorPen, new Point(0, octaveY), new Point(ActualWidth, octaveY));
							drawingContext.DrawText(new FormattedText(string.Format("DPS {0}%", gate.DPSPercentage), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), FontSize, gateColorBrush), new Point(5, octaveY + 2));
						}
					}
				}

				// The gate name sits 5 units right of the gate start and one and a half font
				// heights above the gate line.
				drawingContext.DrawText(new FormattedText(string.Format("{0}", gate.Name), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), FontSize, new SolidColorBrush(gateColor)), new Point((start * widthLength) + 5, (level * heightLength) - (FontSize * 1.5)));

				if (gate.GateResult != null)
				{
					Pen MaxAmplitudePen = new Pen(Brushes.Blue, 1.0);
					Pen FlankPen = new Pen(Brushes.Red, 1.0);

					// Only X of these points is used; both vertical lines run from the top to 20
					// units below the trace, into the scale area.
					var ppt = new Point(ScaleIndex(gate.GateResult.PeakPosition, SampleData.Length), gate.Level);
					drawingContext.DrawLine(MaxAmplitudePen, new Point(ppt.X, 0), new Point(ppt.X, ActualHeight + 20));


					var fpt = new Point(ScaleIndex(gate.GateResult.FlankPosition, SampleData.Length), gate.Level);
					drawingContext.DrawLine(FlankPen, new Point(fpt.X, 0), new Point(fpt.X, ActualHeight + 20));
				}
			}
		}

		/// <summary>
		/// Converts a sample index to x, e.g. index 250 of 1000 samples on a 400-wide control gives
		/// 100.
		/// </summary>
		private double ScaleIndex(int index, int dataLength)
		{
			return ((double)index / (double)dataLength) * ActualWidth;
		}

		private void DrawMeasure(DrawingContext drawingContext, Point measurePoint, Point triggerPoint)
		{
		}

		/// <summary>
		/// Height is the gate line's y and start and end are x values already in device units; a
		/// selected gate first gets a thick white outline that the coloured line then covers in its
		/// middle.
		/// </summary>
		private void DrawGate(DrawingContext drawingContext, Color color, double height, double start, double end, bool isSelected)
		{
			var brush = new SolidColorBrush(color);
			var pen = new Pen(brush, 2.0);
			var borderpen = new Pen(brush, 1.0);

			if (isSelected)
			{
				// Draw selected gate highlight
				var selectedPen = new Pen(Brushes.White, 6.0);
				drawingContext.DrawLine(selectedPen, new Point(start, height), new Point(end, height));

				drawingContext.DrawLine(selectedPen, new Point(start, height - 5), new Point(start, height + 5));
				drawingContext.DrawLine(selectedPen, new Point(end, height - 5), new Point(end, height + 5));
			}

			drawingContext.DrawLine(pen, new Point(start, height), new Point(end, height));

			drawingContext.DrawLine(pen, new Point(start, height - 5), new Point(start, height + 5));
			drawingContext.DrawLine(pen, new Point(end, height - 5), new Point(end, height + 5));
		}

		private void DrawData(DrawingContext drawingContext)
		{
			if (SampleData != null)
			{
				int length = SampleData.Length;
				double widthLength = ActualWidth / length;
				double heightLength = ActualHeight / 255.0;

				// SampleData[0] is read before the loop, so the array must hold at least one
				// sample.
				Point last = new Point(0, Normalize(SampleData[0]) * heightLength);
				for (int i = 1; i < length; i++)
				{
					// Inverts the sample so larger amplitudes plot higher; e.g. 200 becomes 55,
					// drawn at 55/255 of the height from the top.
					byte value = Normalize(SampleData[i]);
					Point current = new Point(i * widthLength, value * heightLength);
					drawingContext.DrawLine(dataPen, last, current);
					last = current;
				}
			}
		}

		// Draw vertical scale
		private void DrawVerticalScale(DrawingContext drawingContext)
		{
			// Draws lines at 0 to 9 tenths of the height labelled 100 down to 10; no line is drawn
			// at the bottom edge.
			for (int s = 0; s < 10; s++)
			{
				// Draw vertical scale line
				double y = s * (ActualHeight / 10.0);
				drawingContext.DrawLine(greyPen, new Point(0, y), new Point(ActualWidth, y));

				if (ShowScale)
				{
					// Draw vertical scale value
					FormattedText ft = new FormattedText(string.Format("{0}", (10 - s) * 10), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, textFont, FontSize, Brushes.White);
					drawingContext.DrawText(ft, new Point(ActualWidth + 4, y));
				}
			}
		}

		// Draw time 0
		private void DrawTimeZeroHorizontalScale(DrawingContext drawingContext)
		{
			double inchOrCm = 5;

			if (MeasurementUnit == Milabex.Core.MeasurementUnit.Imperial)
			{
				inchOrCm = 5.08;
			}

			double inchOrCmPerPixel = ((inchOrCm * 2) / MaterialVelocity * SampleRate);
			double scalePoint = 0;
			double scaleValue = 0;

			while (scalePoint < SampleData.Length)
			{
				double x = (scalePoint / (double)SampleData.Length) * ActualWidth;
				drawingContext.DrawLine(measurePen, new Point(x, 0), new Point(x, ActualHeight));

				if (ShowScale)
				{
					FormattedText ft = new FormattedText(string.Format("{0}", MeasurementUnit.ToSmallUnitFromMM(scaleValue, 0)), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, textFont, FontSize, Brushes.White);
					drawingContext.DrawText(ft, new Point(x + 2, ActualHeight + 2));
				}

				scalePoint += inchOrCmPerPixel;
				scaleValue += inchOrCm;
			}
		}

		// Draw gatezero 
		private void DrawGateZeroHorizontalScale(GateInfo referenceGate, DrawingContext drawingContext)
		{
			// Scale origin in samples: the reference gate's flank position, or 0 when there is no
			// reference gate or result.
			int startPixel = referenceGate?.GateResult?.FlankPosition ?? 0;

			// Time and depth use SampleRate * 1000 as samples per second and depth = time *
			// velocity / 2 * 1000, which is passed to ToSmallUnitFromMM as millimetres. With the
			// defaults, 1000 samples and origin 0: offset 11 / 50000 = 0.00022 s, start depth ≈
			// 0.55, end time 0.02 - 0.00022 = 0.01978 s, end depth ≈ 49.05.
			double filterSampleOffset = FILTER_CORRECTION_SAMPLE_OFFSET / (SampleRate * 1000);
			double SampleRatePerSecond = SampleData.Length / (SampleRate * 1000);
			double startTimeInSecond = (startPixel / (SampleRate * 1000)) + filterSampleOffset;
			double startDepth = (startTimeInSecond * MaterialVelocity) / 2.0 * 1000;
			double startLocalX = ((double)startPixel / (double)SampleData.Length) * ActualWidth;
			drawingContext.DrawLine(measurePen, new Point(startLocalX, ActualHeight), new Point(startLocalX, ActualHeight + 20));

			double endTimeInSecond = SampleRatePerSecond - startTimeInSecond;
			double endDepth = (endTimeInSecond * MaterialVelocity) / 2.0 * 1000;

			if (ShowScale)
			{
				// The left label shows the depth before the origin as a negative value; the right
				// label is right-aligned to the control edge.
				FormattedText ftTerminateTime1 = new FormattedText(string.Format("-{0} {1}", MeasurementUnit.ToSmallUnitFromMM(startDepth, 0), MeasurementUnit.SmallUnitName), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, textFont, FontSize, Brushes.White);
				FormattedText ftTerminateTime2 = new FormattedText(string.Format("{0} {1}", MeasurementUnit.ToSmallUnitFromMM(endDepth, 0), MeasurementUnit.SmallUnitName), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, textFont, FontSize, Brushes.White);

				drawingContext.DrawText(ftTerminateTime1, new Point(0, ActualHeight + 13));
				drawingContext.DrawText(ftTerminateTime2, new Point(ActualWidth - ftTerminateTime2.Width, ActualHeight + 13));
			}

			double inchOrCm = 5;

			if (MeasurementUnit == Milabex.Core.MeasurementUnit.Imperial)
			{
				inchOrCm = 5.08;
			}

			// Tick spacing measured in samples, since it is compared with SampleData.Length; with
			// the defaults, 10 / 4.96 * 50 ≈ 100.8 samples per tick, each tick adding 5 to the
			// label.
			double inchOrCmPerPixel = ((inchOrCm * 2) / MaterialVelocity * SampleRate);
			double scaleInitialPixel = 0;
			double scaleValue = 0;

			// Draw OTee scale with starting X pixel (right side)
			scaleInitialPixel = startPixel;
			scaleValue = 0;
			// Labelled ticks run rightwards from the origin to the end of the data, labelled 0, 5,
			// 10 and so on.
			while (scaleInitialPixel < SampleData.Length)
			{
				double x = (scaleInitialPixel / (double)SampleData.Length) * ActualWidth;
				drawingContext.DrawLine(measurePen, new Point(x, 0), new Point(x, ActualHeight));

				if (ShowScale)
				{
					FormattedText ft = new FormattedText(string.Format("{0}", MeasurementUnit.ToSmallUnitFromMM(scaleValue, 0)), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, textFont, FontSize, Brushes.White);
					drawingContext.DrawText(ft, new Point(x + 2, ActualHeight + 2));
				}

				scaleInitialPixel += inchOrCmPerPixel;
				scaleValue += inchOrCm;
			}

			// Draw OTee scale with starting X pixel (left side from start pixel)
			scaleInitialPixel = startPixel;
			// Unlabelled ticks continue leftwards from the origin; when the origin is 0 this loop
			// does not run.
			while (scaleInitialPixel > 0)
			{
				double x = (scaleInitialPixel / (double)SampleData.Length) * ActualWidth;
				drawingContext.DrawLine(measurePen, new Point(x, 0), new Point(x, ActualHeight));

				scaleInitialPixel -= inchOrCmPerPixel;
			}
		}

		/// <summary>
		/// Maps 0 to 255 and 255 to 0 so that sample values can be used directly as distances from
		/// the top.
		/// </summary>
		private byte Normalize(byte input)
		{
			return (byte)(255.0 - input);
		}
	}
}
