/*
 * Represents one plate of a view in a report and produces its statistics and images through the
 * layout's shared render context. When that context exists, construction selects the plate's view
 * and reads minimum, maximum and average values from it. Images are rendered by name, and each
 * render first selects the view and turns plate reference indicators on in the shared settings.
 * Plate bounds depend on the plate type. Gradient and ruler images are rendered on the WPF
 * dispatcher thread, while the plate and location images are rendered on the calling thread.
 */
using ZENRITIX.Data;
using ZENRITIX.Data.EF;
using ZENRITIX.Framework;
using ZENRITIX.Framework.Reporting;
using Milabex.Core;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ZENRITIX.CoreModules.Reporting.Model
{
    public class ReportPlate : BaseDataSource, IImageProvider
    {
        /// <summary>
        /// Rulers are 20 px thick and run along an 800 px side, matching the 800 x 800 plate and
        /// location images so the rulers line up with them.
        /// </summary>
        private const int REPORT_RULER_SIZE = 20;
        private const int REPORT_PLATE_SIZE = 800;
        private const int REPORT_WIREFRAME_SIZE = 800;

        /// <summary>
        /// When the layout has no render context, no analysis runs and Min, Max and Avg stay at 0.
        /// </summary>
        public ReportPlate(ReportView reportView, ReportLayout reportLayout, ZENRITIX.Data.EF.PlateInfo plateInfo)
                    : base("Plate", plateInfo.Id, ZENRITIX.Data.Model.ObjectType.PlateInfo)
        {
            ReportView = reportView;
            ReportLayout = reportLayout;
            Plate = plateInfo;
            if (ReportLayout.RenderContext != null)
            {
                AnalysePlateData();
            }
        }

        #region Data Store provided Properties

        public ItemList<ReportAScan> AScans { get; } = new ItemList<ReportAScan>("AScans");

        public ItemList<ReportBScan> BScans { get; } = new ItemList<ReportBScan>("BScans");

        public ItemList<ReportProfile> Profiles { get; } = new ItemList<ReportProfile>("Profiles");

        public ItemList<ReportMarker> Markers { get; } = new ItemList<ReportMarker>("Markers");

        #endregion

        #region UI Provided Properties

        internal ReportView ReportView { get; private set; }

        internal ReportLayout ReportLayout { get; private set; }

        internal ZENRITIX.Data.EF.PlateInfo Plate { get; private set; }

        #endregion UI Provided Properties

        #region Generated Properties

        #region Analysed Data

        /// <summary>
        /// Min, Max and Avg are set only by AnalysePlateData. They are in the layout's small unit
        /// for mm_in views and are rounded to two decimals otherwise.
        /// </summary>
        public double Min { get; private set; }

        public double Max { get; private set; }

        public double Avg { get; private set; }

        #endregion Analysed Data

        #region Images

        public MemoryStream PlateImage { get; private set; }

        public MemoryStream GradientImage { get; private set; }

        public MemoryStream LocationImage { get; private set; }

        public MemoryStream VerticalScaleImage { get; private set; }

        public MemoryStream HorizontalScaleImage { get; private set; }

        /// <summary>
        /// LowerBound and UpperBound hold the gradient limits as whole-number strings and are
        /// refreshed on every image generation call.
        /// </summary>
        public string LowerBound { get; internal set; }

        public string UpperBound { get; internal set; }

        #endregion Images

        #endregion Generated Properties

        /// <summary>
        /// Renders all plate images in one pass and stores each stream in its property.
        /// </summary>
        private void GenerateImages()
        {
            // The render context is shared with other report objects, and a view render leaves
            // reference indicators hidden. The plate's view must therefore be selected and the
            // indicators re-enabled before anything is drawn.
            ReportLayout.RenderContext.SetView(View);
            ReportLayout.RenderContext.LayoutSettings.HidePlateReferenceIndicators = false;

            // Math.Round rounds half to even, so 12.5 becomes "12" and 13.5 becomes "14". ToString
            // uses the current culture.
            LowerBound = Math.Round(ReportLayout.RenderContext.GradientData.LowerBound).ToString();
            UpperBound = Math.Round(ReportLayout.RenderContext.GradientData.UpperBound).ToString();

            // Throws for plate types other than 1 and 2.
            Rect renderBounds = GetPlateBounds();
            Size renderImageSize = new Size(REPORT_PLATE_SIZE, REPORT_PLATE_SIZE);

            //Plate Image
            PlateImage = ReportLayout.RenderContext.RenderPlateToStream(Plate, renderImageSize);

            //Plate Locator Image
            Rect renderBoundsViewSpace = ReportLayout.RenderContext.LayoutBounds.InvertY();

            // Renders the whole layout area, flipped on Y into view space, at plate image size,
            // and passes the plate's centre as the last argument.
            LocationImage = ReportLayout.RenderContext.RenderAreaToStream(View, renderBoundsViewSpace, renderImageSize, true, null, renderBounds.GetCenter());



            double max = Math.Max(renderBounds.Width, renderBounds.Height);
            Rect rulerBounds = new Rect(0, 0, max, max);

            // Dispatcher.Invoke runs the block synchronously on the UI thread, so all three
            // streams are assigned before this method returns.
            Application.Current.Dispatcher.Invoke(
                DispatcherPriority.Normal, (System.Action)(() =>
                {
                    GradientImage = ReportLayout.RenderContext.RenderGradientToStream(ReportLayout.RenderContext.GradientData, ReportLayout.MeasurementUnit, new Size(120, 600));

                    // Both rulers span the plate bounds and are labelled with the large unit name:
                    // the 800 px horizontal ruler covers the plate's width and the 800 px vertical
                    // ruler its height. The vertical call adds a true flag.
                    HorizontalScaleImage = ReportLayout.RenderContext.RenderRulerToStream(renderBounds,
                                                                              new Size(REPORT_PLATE_SIZE, REPORT_RULER_SIZE),
                                                                              Orientation.Horizontal, ReportLayout.MeasurementUnit,
                                                                              ReportLayout.MeasurementUnit.LargeUnitName);

                    VerticalScaleImage = ReportLayout.RenderContext.RenderRulerToStream(renderBounds,
                                                                              new Size(REPORT_RULER_SIZE, REPORT_WIREFRAME_SIZE),
                                                                              Orientation.Vertical, ReportLayout.MeasurementUnit,
                                                                              ReportLayout.MeasurementUnit.LargeUnitName, true);
                }));
        }

        /// <summary>
        /// Renders one image chosen by name and returns it without storing it. Only GradientImage
        /// uses size, falling back to 120 x 600 when either side is 0; every other name ignores
        /// size, and an unknown name returns null. Before the switch, each call still selects the
        /// view, enables reference indicators and updates LowerBound and UpperBound.
        /// </summary>
        public MemoryStream GenerateImage(string imageName, Size size)
        {
            MemoryStream imageStream = null;
            ReportLayout.RenderContext.SetView(View);
            ReportLayout.RenderContext.LayoutSettings.HidePlateReferenceIndicators = false;

            LowerBound = Math.Round(ReportLayout.RenderContext.GradientData.LowerBound).ToString();
            UpperBound = Math.Round(ReportLayout.RenderContext.GradientData.UpperBound).ToString();

            Rect renderBounds = GetPlateBounds();
            
            Rect renderBoundsViewSpace = ReportLayout.RenderContext.LayoutBounds.InvertY();

            double max = Math.Max(renderBounds.Width, renderBounds.Height);
            Rect rulerBounds = new Rect(0, 0, max, max);

            switch (imageName)
            {
                case "GradientImage":
                    if (size.Width == 0 || size.Height == 0)
                    {
                        size = new Size(120, 600);
                    }

                    // The dispatcher block writes imageStream through the closure, and Invoke
                    // waits for it to finish, so the value is set by the time it is returned.
                    Application.Current.Dispatcher.Invoke(
                       DispatcherPriority.Normal, (System.Action)(() =>
                       {
                           imageStream = ReportLayout.RenderContext.RenderGradientToStream(ReportLayout.RenderContext.GradientData, ReportLayout.MeasurementUnit, size);
                       }));
                    break;

                case "HorizontalScaleImage":

                    Application.Current.Dispatcher.Invoke(
                       DispatcherPriority.Normal, (System.Action)(() =>
                       {
                           // Same ruler as in GenerateImages, but with two extra false flags
                           // passed to the render context.
                           imageStream = ReportLayout.RenderContext.RenderRulerToStream(renderBounds,
                                                                              new Size(REPORT_PLATE_SIZE, REPORT_RULER_SIZE),
                                                                              Orientation.Horizontal, ReportLayout.MeasurementUnit,
                                                                              ReportLayout.MeasurementUnit.LargeUnitName, false, false);

                       }));
                    break;

                case "VerticalScaleImage":

                    Application.Current.Dispatcher.Invoke(
                       DispatcherPriority.Normal, (System.Action)(() =>
                       {
                           imageStream = ReportLayout.RenderContext.RenderRulerToStream(renderBounds,
                                                                              new Size(REPORT_RULER_SIZE, REPORT_WIREFRAME_SIZE),
                                                                              Orientation.Vertical, ReportLayout.MeasurementUnit,
                                                                              ReportLayout.MeasurementUnit.LargeUnitName, true, false);

                       }));
                    break;

                case "PlateImage":
                    var renderImageSize = new Size(REPORT_PLATE_SIZE, REPORT_PLATE_SIZE);
                    imageStream = ReportLayout.RenderContext.RenderPlateToStream(Plate, renderImageSize);
                    break;

                // renderImageSize is declared in the PlateImage case. Switch sections share one
                // scope, so it is reused here and assigned again before use.
                case "LocationImage":
                    renderImageSize = new Size(REPORT_PLATE_SIZE, REPORT_PLATE_SIZE);
                    imageStream = ReportLayout.RenderContext.RenderAreaToStream(View, renderBoundsViewSpace, renderImageSize, true, null, renderBounds.GetCenter());
                    break;

                default:
                    break;
            }

            return imageStream;
        }

        /// <summary>
        /// Picks bounds by plate type: 1 is rectangular and 2 is annular. Any other value throws a
        /// general Exception, which propagates out of every image render that needs the bounds.
        /// </summary>
        public Rect GetPlateBounds()
        {
            switch (Plate.PlateType)
            {
                case 1:
                    return GetRectangularPlateBounds();
                case 2:
                    return GetAnnularPlateBounds(); 
                default:
                    throw new Exception("Unsupported plate type");
            }
            
        }

        /// <summary>
        /// The origin is the plate position, and the size is the annular width by the annular
        /// length. For example, position (100, 50) with width 200 and length 300 gives a rect from
        /// (100, 50) to (300, 350).
        /// </summary>
        private Rect GetAnnularPlateBounds()
        {
            Rect plateBounds = new Rect();

            Point start = new Point(Plate.PositionX, Plate.PositionY);            

            Size size = new Size(Plate.AnnularPlateWidth, Plate.AnnularPlateLength);
            plateBounds = new Rect(start, size);           

            return plateBounds;
        }

        /// <summary>
        /// Same construction, using the rectangular X and Y sizes as width and height.
        /// </summary>
        private Rect GetRectangularPlateBounds()
        {
            Rect plateBounds = new Rect();
            Point start = new Point(Plate.PositionX, Plate.PositionY);

            Size size = new Size(Plate.RectangularPlateSizeX, Plate.RectangularPlateSizeY);
            plateBounds = new Rect(start, size);

            return plateBounds;
        }

        /// <summary>
        /// Selects the plate's view first because AnalysePlate reads the shared render context.
        /// Indexes 0, 1 and 2 of its result are used as minimum, maximum and average.
        /// </summary>
        private void AnalysePlateData()
        {
            ReportLayout.RenderContext.SetView(View);

            float[] analysedData = ReportLayout.RenderContext.AnalysePlate(this);
            //analysedData[2] is AverageThickness
            if (ReportView.View.MeasurementTypeUnits == (int)ZENRITIX.Data.MeasurementDataTypeUnits.mm_in)
            {
                Min = ReportLayout.MeasurementUnit.ToSmallUnitFromMM(analysedData[0], 0);
                Max = ReportLayout.MeasurementUnit.ToSmallUnitFromMM(analysedData[1], 0);
                Avg = ReportLayout.MeasurementUnit.ToSmallUnitFromMM(analysedData[2], 0);
            }
            else
            {
                Min = Math.Round((double)analysedData[0], 2);
                Max = Math.Round((double)analysedData[1], 2);
                Avg = Math.Round((double)analysedData[2], 2);
            } 
        }

        #region Reporting Model Properties

        /// <summary>
        /// Filters and View come from the parent view, so every plate of one view returns the same
        /// instances.
        /// </summary>
        public ItemList<ReportFilter> Filters { get { return ReportView.Filters; } }

        public ZENRITIX.Data.EF.View View { get { return ReportView.View; } }

        public string Name {
            get { return Plate.Name; }
        }

        /// <summary>
        /// PlateName duplicates Name, and LayerName below duplicates ViewName.
        /// </summary>
        public string PlateName
        {
            get { return Plate.Name; }
        }

        public string LayerName
        {
            get { return View.Name; }
        }

        public string ViewName
        {
            get { return View.Name; }
        }

        public string LayoutName
        {
            get { return ReportLayout.Name; }
        }

        public string InspectionName
        {
            get { return ReportLayout.Inspection.Name; }
        }

        public string AssetName
        {
            get { return ReportLayout.Inspection.Asset.Name; }
        }

        public string MeasureUnit
        {
            // Resolves a display name from the view's stored unit code and the layout's
            // measurement unit.
            get { return MeasurementNameProvider.GetMeasurementTypeUnitName((MeasurementDataTypeUnits)View.MeasurementTypeUnits, ReportLayout.MeasurementUnit); }
        }

        #endregion Reporting Model Properties
    }
}
