/*
 * Describes one area of a view for a report. The constructor analyses the area's data into Min,
 * Max and Avg, while each image is rendered only when the merge asks for it by name. Each image
 * request first selects the view and hides plate reference indicators on the render context, then
 * refreshes LowerBound and UpperBound from the gradient data. Within this class those two strings
 * are set only during image generation. Scalar properties read the area and its view and convert
 * millimetres into the layout's small unit.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ZENRITIX.CoreModules.Controls;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.Framework;
using Milabex.Core;
using Size = System.Windows.Size;
using View = ZENRITIX.Data.EF.View;

namespace ZENRITIX.CoreModules.Reporting.Model
{
    public class ReportArea : BaseDataSource, IImageProvider
    {
        /// <summary>
        /// Area and location images are rendered at 800 by 800 pixels; rulers are 20 pixels thick
        /// and 800 long.
        /// </summary>
        private const int REPORT_WIREFRAME_SIZE = 800;
        private const int REPORT_AREA_SIZE = 800;
        private const int REPORT_RULER_WIDTH = 20;

        internal ReportView ReportView { get; private set; }
        internal ReportLayout ReportLayout { get; private set; }
        internal Data.EF.Area Area { get; private set; }

        public MemoryStream AreaImage { get; private set; }
        public MemoryStream GradientImage { get; private set; }
        public MemoryStream LocationImage { get; private set; }
        public MemoryStream VerticalScaleImage { get; private set; }
        public MemoryStream HorizontalScaleImage { get; private set; }

        public string LowerBound { get; internal set; }
        public string UpperBound { get; internal set; }
        public double Min { get; private set; }
        public double Max { get; private set; }
        public double Avg { get; private set; }

        /// <summary>
        /// Stays null unless it is assigned through the internal setter.
        /// </summary>
        public ItemList<ReportTag> Tags { get; internal set; }
        public ItemList<ReportAScan> AScans { get; } = new ItemList<ReportAScan>("AScans");
        public ItemList<ReportBScan> BScans { get; } = new ItemList<ReportBScan>("BScans");
        public ItemList<ReportProfile> Profiles { get; } = new ItemList<ReportProfile>("Profiles");
        public ItemList<ReportMarker> Markers { get; } = new ItemList<ReportMarker>("Markers");

        public ReportArea(ReportView reportView, ReportLayout reportLayout, Data.EF.Area area)
            : base("Area", area.Id, Data.Model.ObjectType.ViewArea)
        {
            ReportView = reportView;
            ReportLayout = reportLayout;
            Area = area;

            // Without a render context no analysis runs, so Min, Max and Avg stay 0.
            if (ReportLayout.RenderContext != null)
            {
                AnalyseAreaData();
            }
        }

        private void GenerateImages()
        {
            ReportLayout.RenderContext.SetView(View);
            ReportLayout.RenderContext.LayoutSettings.HidePlateReferenceIndicators = true;

            LowerBound = (System.Math.Round(ReportLayout.RenderContext.GradientData.LowerBound)).ToString();
            UpperBound = (System.Math.Round(ReportLayout.RenderContext.GradientData.UpperBound)).ToString();

            Rect renderBounds = new Rect(new Point(Area.StartX, Area.StartY), new Point(Area.EndX, Area.EndY));
            Rect flipped = renderBounds.InvertY();

            AreaImage = ReportLayout.RenderContext.RenderAreaToStream(View, flipped, new Size(REPORT_AREA_SIZE, REPORT_AREA_SIZE));

            Rect renderBounds2 = ReportLayout.RenderContext.LayoutBounds.InvertY();
            LocationImage = ReportLayout.RenderContext.RenderAreaToStream(View, renderBounds2, new Size(REPORT_WIREFRAME_SIZE, REPORT_WIREFRAME_SIZE), true, markerPosition: renderBounds.GetCenter().InvertY());

            double largestSide = System.Math.Max(flipped.Width, flipped.Height);
            Rect rulerBounds = new Rect(0, 0, largestSide, largestSide);

            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
            {
                GradientImage = ReportLayout.RenderContext.RenderGradientToStream(ReportLayout.RenderContext.GradientData, ReportLayout.MeasurementUnit, new Size(120, 600));
                HorizontalScaleImage = ReportLayout.RenderContext.RenderRulerToStream(rulerBounds, new Size(REPORT_AREA_SIZE, REPORT_RULER_WIDTH), Orientation.Horizontal, ReportLayout.MeasurementUnit, ReportLayout.MeasurementUnit.LargeUnitName, false, false);
                VerticalScaleImage = ReportLayout.RenderContext.RenderRulerToStream(rulerBounds, new Size(REPORT_RULER_WIDTH, REPORT_AREA_SIZE), Orientation.Vertical, ReportLayout.MeasurementUnit, ReportLayout.MeasurementUnit.LargeUnitName, true, false);
            }));
        }

        /// <summary>
        /// Only GradientImage uses the size argument; the other images have fixed sizes, and an
        /// unknown name returns null.
        /// </summary>
        public MemoryStream GenerateImage(string imageName, Size size)
        {
            MemoryStream image = null;

            ReportLayout.RenderContext.SetView(View);
            ReportLayout.RenderContext.LayoutSettings.HidePlateReferenceIndicators = true;

            LowerBound = (System.Math.Round(ReportLayout.RenderContext.GradientData.LowerBound)).ToString();
            UpperBound = (System.Math.Round(ReportLayout.RenderContext.GradientData.UpperBound)).ToString();

            Rect renderBounds = new Rect(new Point(Area.StartX, Area.StartY), new Point(Area.EndX, Area.EndY));
            // A WPF Rect built from two corner points gives the same bounds whichever corner comes
            // first. Both this rectangle and its centre marker pass through InvertY before
            // rendering.
            Rect flipped = renderBounds.InvertY();

            Rect renderBounds2 = ReportLayout.RenderContext.LayoutBounds.InvertY();
            double largestSide = System.Math.Max(flipped.Width, flipped.Height);
            // The ruler bounds are a square on the larger side, so both rulers share one scale: a
            // 200 x 50 area gives 0 to 200 on both axes.
            Rect rulerBounds = new Rect(0, 0, largestSide, largestSide);

            switch (imageName)
            {
                case "AreaImage":
                    {
                        image = ReportLayout.RenderContext.RenderAreaToStream(View, flipped, new Size(REPORT_AREA_SIZE, REPORT_AREA_SIZE));
                        break;
                    }
                case "LocationImage":
                    {
                        // Renders the whole layout bounds at wireframe size, with a marker placed
                        // at the area's centre.
                        image = ReportLayout.RenderContext.RenderAreaToStream(View, renderBounds2, new Size(REPORT_WIREFRAME_SIZE, REPORT_WIREFRAME_SIZE), true, markerPosition: renderBounds.GetCenter().InvertY());
                        break;
                    }
                case "GradientImage":
                {
                        // A field without a size, such as a plain "GradientImage", arrives as 0 x
                        // 0 and falls back to 120 x 600.
                        if(size.Width == 0 || size.Height == 0)
                        {
                            size = new Size(120, 600);
                        }

                        // The gradient and the rulers are rendered through Dispatcher.Invoke,
                        // which blocks until the UI thread has run them, so image is set before
                        // the break. The area images are rendered on the calling thread.
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                        {
                            image = ReportLayout.RenderContext.RenderGradientToStream(ReportLayout.RenderContext.GradientData, ReportLayout.MeasurementUnit, size);
                        }));

                        break;
                }
                case "HorizontalScaleImage":
                    {
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                        {
                            image = ReportLayout.RenderContext.RenderRulerToStream(rulerBounds, new Size(REPORT_AREA_SIZE, REPORT_RULER_WIDTH), Orientation.Horizontal, ReportLayout.MeasurementUnit, ReportLayout.MeasurementUnit.LargeUnitName, false, false);
                        }));

                        break;
                    }
                case "VerticalScaleImage":
                    {
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                        {
                            image = ReportLayout.RenderContext.RenderRulerToStream(rulerBounds, new Size(REPORT_RULER_WIDTH, REPORT_AREA_SIZE), Orientation.Vertical, ReportLayout.MeasurementUnit, ReportLayout.MeasurementUnit.LargeUnitName, true, false);
                        }));

                        break;
                    }
            }

            return image;
        }

        private void AnalyseAreaData()
        {
            ReportLayout.RenderContext.SetView(View);

            // The result is read at indices 0, 1 and 2 as the minimum, maximum and average.
            float[] rawData = ReportLayout.RenderContext.AnalyseArea(this);

            // For mm_in views the values are converted from millimetres into the layout's small
            // unit; other measurement types are only rounded to two decimals.
            if(ReportView.View.MeasurementTypeUnits == (int)MeasurementDataTypeUnits.mm_in)
            {
                Min = ReportLayout.MeasurementUnit.ToSmallUnitFromMM(rawData[0], 0);
                Max = ReportLayout.MeasurementUnit.ToSmallUnitFromMM(rawData[1], 0);
                Avg = ReportLayout.MeasurementUnit.ToSmallUnitFromMM(rawData[2], 0);
            }
            else
            {
                Min = System.Math.Round(rawData[0], 2);
                Max = System.Math.Round(rawData[1], 2);
                Avg = System.Math.Round(rawData[2], 2);
            }

            // A Min or Max equal to float.MinValue or float.MaxValue is reported as 0; Avg gets no
            // such check.
            if (Min == float.MinValue || Min == float.MaxValue)
            {
                Min = 0;
            }

            if (Max == float.MinValue || Max == float.MaxValue)
            {
                Max = 0;
            }
        }

        // Properties

        public View View { get { return ReportView.View; } }

        public string Name { get { return Area.Name; } }

        public string AreaName { get { return Area.Name; } }

        public string LayerName { get { return View.Name; } }

        public string ViewName { get { return View.Name; } }

        public string Notes { get { return Area.Notes; } }

        public string AreaDescription { get { return Area.Notes; } }

        public ItemList<ReportFilter> Filters { get { return ReportView.Filters; } }

        /// <summary>
        /// The position is the area's start corner in the layout's small unit, rounded to two
        /// decimals, with Y negated.
        /// </summary>
        public double PositionX { get { return System.Math.Round(ReportLayout.MeasurementUnit.ToSmallUnitFromMM(Area.StartX, 0), 2); } }

        public double PositionY { get { return System.Math.Round(-ReportLayout.MeasurementUnit.ToSmallUnitFromMM(Area.StartY, 0), 2); } }

        /// <summary>
        /// Sizes use the absolute difference, so an area with StartX 10 and EndX 4 is 6 mm wide
        /// before conversion.
        /// </summary>
        public double SizeX { get { return System.Math.Round(ReportLayout.MeasurementUnit.ToSmallUnitFromMM(System.Math.Abs(Area.EndX - Area.StartX), 0), 2); } }

        public double SizeY { get { return System.Math.Round(ReportLayout.MeasurementUnit.ToSmallUnitFromMM(System.Math.Abs(Area.EndY - Area.StartY), 0), 2); } }

        public string MeasureShort { get { return ReportLayout.MeasurementUnit.SmallUnitName; } }

        /// <summary>
        /// Passes both the view's measurement type and the layout's unit to the name provider.
        /// </summary>
        public string MeasureUnit { get { return MeasurementNameProvider.GetMeasurementTypeUnitName((MeasurementDataTypeUnits) View.MeasurementTypeUnits, ReportLayout.MeasurementUnit); } }
    }
}
