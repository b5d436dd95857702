/*
 * Builds the report data for one scan in a report view: rendered images as memory streams,
 * gradient bounds, min/max/average statistics and unit-converted position and size values. Every
 * render goes through the layout's RenderContext, and SetView(View) is called first each time, so
 * the context shows this scan's view. The constructor produces all images and statistics at once
 * when a render context exists. GenerateImage renders a single named image on request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Milabex.Core;

using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.CoreModules.Controls;
using ZENRITIX.CoreModules.Reanalysis;

using Milabex.DSP;
using Milabex.DSP.UT;
using Milabex.WPF.Controls;
using Milabex.WPF.Controls.RenderControl;
using Milabex.WPF.Mvvm;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.Reporting.Model
{
	public class ReportScan : BaseDataSource, IImageProvider
	{
		/// <summary>
		/// Pixel sizes of the rendered images: the scan and location images are 800 square, and the
		/// rulers are 20 pixels thick along an 800-pixel edge.
		/// </summary>
		private const int REPORT_RULER_SIZE = 20;
		private const int REPORT_SCAN_SIZE = 800;
		private const int REPORT_WIREFRAME_SIZE = 800;

		internal ReportView ReportView { get; private set; }
		internal ReportLayout ReportLayout { get; private set; }

		internal Scan Scan { get; private set; }
		internal ScanLayoutInfo ScanLayoutInfo { get; private set; }

		public ItemList<ReportAScan> AScans { get; } = new ItemList<ReportAScan>("AScans");
		public ItemList<ReportBScan> BScans { get; } = new ItemList<ReportBScan>("BScans");
		public ItemList<ReportProfile> Profiles { get; } = new ItemList<ReportProfile>("Profiles");
		public ItemList<ReportMarker> Markers { get; } = new ItemList<ReportMarker>("Markers");

		public MemoryStream ScanImage { get; private set; }
		public MemoryStream GradientImage { get; private set; }
		public MemoryStream LocationImage { get; private set; }
		public MemoryStream VerticalScaleImage { get; private set; }
		public MemoryStream HorizontalScaleImage { get; private set; }

		public string LowerBound { get; internal set; }
		public string UpperBound { get; internal set; }

		public ReportScan(ReportView reportView, ReportLayout reportLayout, Scan scan, ScanLayoutInfo scanLayoutInfo) : base("Scan", scan.Id, ObjectType.Scan)
		{
			ReportView = reportView;
			Scan = scan;
			ScanLayoutInfo = scanLayoutInfo;
			ReportLayout = reportLayout;

			// With no render context the image streams stay null and Min, Max and Avg stay 0.
			if (ReportLayout.RenderContext != null)
			{
				GenerateImages();
				AnalyseScanData();
			}
		}

		public double Min { get; private set; }
		public double Max { get; private set; }
		public double Avg { get; private set; }

		/// <summary>
		/// AnalyseScan returns min, max and average in slots 0, 1 and 2. For the mm_in unit type
		/// they are converted to the layout's small unit. Otherwise they are rounded to two
		/// decimals, so 3.14159 becomes 3.14.
		/// </summary>
		private void AnalyseScanData()
		{
			ReportLayout.RenderContext.SetView(View);

			//min,max,avg
			float[] data = ReportLayout.RenderContext.AnalyseScan(this);

			if (ReportView.View.MeasurementTypeUnits == (int)MeasurementDataTypeUnits.mm_in)
			{
				Min = ReportLayout.MeasurementUnit.ToSmallUnitFromMM(data[0]);
				Max = ReportLayout.MeasurementUnit.ToSmallUnitFromMM(data[1]);
				Avg = ReportLayout.MeasurementUnit.ToSmallUnitFromMM(data[2]);
			}
			else
			{
				Min = Math.Round(data[0], 2);
				Max = Math.Round(data[1], 2);
				Avg = Math.Round(data[2], 2);
			}
		}

		/// <summary>
		/// The gradient bounds are rounded to whole numbers, so 12.6 becomes "13". The scan and
		/// location images render on the calling thread, while the gradient and both rulers render
		/// synchronously through the application dispatcher.
		/// </summary>
		private void GenerateImages()
		{
			ReportLayout.RenderContext.SetView(View);

			ReportLayout.RenderContext.LayoutSettings.HidePlateReferenceIndicators = true;

			LowerBound = Math.Round(ReportLayout.RenderContext.GradientData.LowerBound).ToString();
			UpperBound = Math.Round(ReportLayout.RenderContext.GradientData.UpperBound).ToString();

			Rect scanBounds = GetScanBounds();

			var scanLayoutInfos = new List<ScanLayoutInfo>();
			scanLayoutInfos.Add(ScanLayoutInfo);

			ScanImage = ReportLayout.RenderContext.RenderScanToStream(View, Scan, new Size(REPORT_SCAN_SIZE, REPORT_SCAN_SIZE));

			// The location image covers the whole layout with the Y axis inverted, and its marker
			// sits at the centre of this scan's bounds.
			var worldInverted = ReportLayout.RenderContext.LayoutBounds.InvertY();
			LocationImage = ReportLayout.RenderContext.RenderAreaToStream(View, worldInverted, 
				new Size(REPORT_WIREFRAME_SIZE, REPORT_WIREFRAME_SIZE), true, markerPosition: scanBounds.GetCenter());

			// The ruler area is a square with the longer side of the scan bounds, so a 300 by 120
			// scan gives 300 by 300. Both rulers then share one scale.
			double max = Math.Max(scanBounds.Width, scanBounds.Height);
			Rect rulerBounds = new Rect(0, 0, max, max);

			Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
			{
				GradientImage = ReportLayout.RenderContext.RenderGradientToStream(ReportLayout.RenderContext.GradientData, ReportLayout.MeasurementUnit, new Size(120, 600));
				HorizontalScaleImage = ReportLayout.RenderContext.RenderRulerToStream(rulerBounds, new Size(REPORT_SCAN_SIZE, REPORT_RULER_SIZE), Orientation.Horizontal,
					ReportLayout.MeasurementUnit, ReportLayout.MeasurementUnit.LargeUnitName);
				VerticalScaleImage = ReportLayout.RenderContext.RenderRulerToStream(rulerBounds, new Size(REPORT_RULER_SIZE, REPORT_SCAN_SIZE), Orientation.Vertical,
					ReportLayout.MeasurementUnit, ReportLayout.MeasurementUnit.LargeUnitName, true);
			}));
		}

		/// <summary>
		/// Renders one image, chosen by its property name. It also refreshes LowerBound and
		/// UpperBound as a side effect. An unrecognised name returns null.
		/// </summary>
		public MemoryStream GenerateImage(string imageName, Size size)
		{
			MemoryStream image = null;

			ReportLayout.RenderContext.SetView(View);

			ReportLayout.RenderContext.LayoutSettings.HidePlateReferenceIndicators = true;

			LowerBound = Math.Round(ReportLayout.RenderContext.GradientData.LowerBound).ToString();
			UpperBound = Math.Round(ReportLayout.RenderContext.GradientData.UpperBound).ToString();

			Rect scanBounds = GetScanBounds();

			var scanLayoutInfos = new List<ScanLayoutInfo>();
			scanLayoutInfos.Add(ScanLayoutInfo);

			var worldInverted = ReportLayout.RenderContext.LayoutBounds.InvertY();

			double max = Math.Max(scanBounds.Width, scanBounds.Height);
			Rect rulerBounds = new Rect(0, 0, max, max);

			switch (imageName)
			{
				case nameof(GradientImage):
					// The size argument is used only for the gradient, and a zero width or height
					// falls back to 120 by 600. The other images use the fixed sizes.
					if (size.Width == 0 || size.Height == 0)
					{
						size = new Size(120, 600);
					}

					Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
					{
						image = ReportLayout.RenderContext.RenderGradientToStream(ReportLayout.RenderContext.GradientData, ReportLayout.MeasurementUnit, size);
					}));
					break;

				case nameof(HorizontalScaleImage):
					Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
					{
						image = ReportLayout.RenderContext.RenderRulerToStream(rulerBounds, new Size(REPORT_SCAN_SIZE, REPORT_RULER_SIZE), Orientation.Horizontal,
							ReportLayout.MeasurementUnit, ReportLayout.MeasurementUnit.LargeUnitName);
					}));
					break;

				case nameof(VerticalScaleImage):
					Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
					{
						image = ReportLayout.RenderContext.RenderRulerToStream(rulerBounds, new Size(REPORT_RULER_SIZE, REPORT_SCAN_SIZE), Orientation.Vertical,
							ReportLayout.MeasurementUnit, ReportLayout.MeasurementUnit.LargeUnitName, true);
					}));
					break;

				case nameof(ScanImage):
					image = ReportLayout.RenderContext.RenderScanToStream(View, Scan, new Size(REPORT_SCAN_SIZE, REPORT_SCAN_SIZE));
					break;

				case nameof(LocationImage):
					image = ReportLayout.RenderContext.RenderAreaToStream(View, worldInverted, 
						new Size(REPORT_WIREFRAME_SIZE, REPORT_WIREFRAME_SIZE), true, markerPosition: scanBounds.GetCenter());
					break;
			}

			return image;
		}

		/// <summary>
		/// The bounds are recalculated first, so WorldBounds reflects the current position and
		/// scale.
		/// </summary>
		private Rect GetScanBounds()
		{
			ScanLayoutInfo.RecalculateBounds();
			return ScanLayoutInfo.WorldBounds;
		}

		public ItemList<ReportFilter> Filters { get { return ReportView.Filters; } }

		public View View { get { return ReportView.View; } }

		public string Name => Scan.Name;
		public string ScanName => Scan.Name;
		public string LayerName => View.Name;
		public string ViewName => View.Name;
		public string LayoutName => ReportLayout.Name;
		public string InspectionName => ReportLayout.Inspection.Name;
		public string AssetName => ReportLayout.Inspection.Asset.Name;
		/// <summary>
		/// Positions and sizes are converted from millimetres to the small unit and rounded to two
		/// decimals. The Y position is reported with its sign flipped.
		/// </summary>
		public double PositionX => Math.Round(ReportLayout.MeasurementUnit.ToSmallUnitFromMM(ScanLayoutInfo.PositionX), 2);
		public double PositionY => Math.Round(-ReportLayout.MeasurementUnit.ToSmallUnitFromMM(ScanLayoutInfo.PositionY), 2);
		public double SizeX => Math.Round(ReportLayout.MeasurementUnit.ToSmallUnitFromMM(ScanLayoutInfo.ScaleX), 2);
		public double SizeY => Math.Round(ReportLayout.MeasurementUnit.ToSmallUnitFromMM(ScanLayoutInfo.ScaleY), 2);
		public string MeasureShort => ReportLayout.MeasurementUnit.SmallUnitName;
		public string MeasureUnit => MeasurementNameProvider.GetMeasurementTypeUnitName((MeasurementDataTypeUnits)View.MeasurementTypeUnits, ReportLayout.MeasurementUnit);
	}
}
