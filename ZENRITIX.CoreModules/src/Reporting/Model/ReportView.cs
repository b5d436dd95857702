/*
 * Represents one view of a layout in a report and renders its layout image, gradient legend and
 * rulers through the layout's shared render context. Each render selects the view and switches off
 * scan outlines, labels and plate reference indicators in the shared layout settings. When a DXF
 * attachment is set, the area render is merged with a DXF render. Rulers use a square region
 * centred on the layout bounds, so both axes share one scale. The object also holds the plates,
 * areas, scans and filters of the view, and child plates read its view and filters.
 */
using ZENRITIX.Data;
using ZENRITIX.Data.Esent;
using ZENRITIX.Framework;
using ZENRITIX.Framework.Reporting;
using Milabex.Core;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ZENRITIX.CoreModules.Reporting.Model
{
    public class ReportView : BaseDataSource, ILayer, IImageProvider
    {
        /// <summary>
        /// The layout image is 800 x 800, and rulers are 20 px thick along an 800 px side.
        /// </summary>
        private const int REPORT_VIEW_SIZE = 800;
        private const int REPORT_VIEW_MARGIN = 0;
        private const int REPORT_RULER_SIZE = 20;

        /// <summary>
        /// Stores the layout and view only; no rendering happens at construction.
        /// </summary>
        public ReportView(ReportLayout reportLayout, ZENRITIX.Data.EF.View view)
            : base("View", view.Id, ZENRITIX.Data.Model.ObjectType.View)
        {
            ReportLayout = reportLayout;            
            View = view;
            ReportRenderContext renderContext = ReportLayout.RenderContext;
        }

        #region Data Store provided Properties

        internal ZENRITIX.Data.EF.View View { get; }

        public ItemList<ReportArea> Areas { get; } = new ItemList<ReportArea>("Areas");

        public ItemList<ReportScan> Scans { get; } = new ItemList<ReportScan>("Scans");

        public ItemList<ReportPlate> Plates { get; } = new ItemList<ReportPlate>("Plates");

        /// <summary>
        /// Plates of this view return this list from their own Filters property.
        /// </summary>
        public ItemList<ReportFilter> Filters { get; } = new ItemList<ReportFilter>("Filters");

        #endregion Data Store provided Properties

        #region UI Provided Properties

        public ReportLayout ReportLayout { get; set; }

        #endregion UI Provided Properties

        #region Generated Properties

        public MemoryStream LayoutImage { get; private set; }

        public MemoryStream GradientImage { get; private set; }

        public MemoryStream HorizontalScaleImage { get; private set; }

        public MemoryStream VerticalScaleImage { get; private set; }

        /// <summary>
        /// Renders all view images into the stored properties. HideScanOutlines is saved and
        /// restored at the end, but HideLabels and HidePlateReferenceIndicators are left true. A
        /// plate render that follows turns reference indicators back on itself.
        /// </summary>
        private void GenerateImages()
        {
            bool tmpHideScanOutLine = ReportLayout.RenderContext.LayoutSettings.HideScanOutlines;

            ReportLayout.RenderContext.SetView(View);

            ReportLayout.RenderContext.LayoutSettings.HideScanOutlines = true;
            ReportLayout.RenderContext.LayoutSettings.HideLabels = true;
            ReportLayout.RenderContext.LayoutSettings.HidePlateReferenceIndicators = true;

            // Rounded half to even; for example, 2.5 gives "2".
            LowerBound = System.Math.Round(ReportLayout.RenderContext.GradientData.LowerBound).ToString();
            UpperBound = System.Math.Round(ReportLayout.RenderContext.GradientData.UpperBound).ToString();

            // The layout bounds are flipped on Y into view space, and both the area render and the
            // rulers use the result.
            Rect renderBounds = ReportLayout.RenderContext.LayoutBounds.InvertY();

            Size renderImageSize = new Size(REPORT_VIEW_SIZE, REPORT_VIEW_SIZE);

            MemoryStream memoryStream = ReportLayout.RenderContext.RenderAreaToStream(View, renderBounds, renderImageSize, false);
            // A non-zero DXF attachment id triggers a second render of the DXF data at the same
            // bounds and size. The DXF bitmap is passed first and the area bitmap second to
            // MergeBitmaps, and the merged stream becomes the final image.
            if (ReportLayout.RenderContext.LayoutSettings.DXFAttachmentId != 0)
            {
                var bitmap1 = ReportLayout.RenderContext.CreateBitMapSourceFromStream(memoryStream);

                var bitmap2 = ReportLayout.RenderContext.RenderDXF(View, renderBounds, renderImageSize);

                LayoutImage = ReportLayout.RenderContext.MergeBitmaps(bitmap2, bitmap1, renderImageSize);
            }
            else
            {
                LayoutImage = memoryStream;
            }
            

            // Rulers span a square whose side is the larger of width and height, centred on the
            // render bounds. For example, bounds at (0, 0) of size 200 x 100 have centre (100, 50)
            // and give a ruler rect at (0, -50) of size 200 x 200, matching the square image.
            var maxDistance = System.Math.Max(renderBounds.Width, renderBounds.Height);
            var renderCenter = renderBounds.GetCenter();
            var rulerBounds = new Rect(renderCenter.X - maxDistance / 2,
                                       renderCenter.Y - maxDistance / 2,
                                       maxDistance, maxDistance);
            // Invoke is synchronous on the UI thread, so all three streams exist before the
            // outline setting is restored below.
            Application.Current.Dispatcher.Invoke(
                DispatcherPriority.Normal, (System.Action)(() =>
                {
                    GradientImage = ReportLayout.RenderContext.RenderGradientToStream(ReportLayout.RenderContext.GradientData, ReportLayout.MeasurementUnit, new Size(120, 600));

                    HorizontalScaleImage = ReportLayout.RenderContext.RenderRulerToStream(rulerBounds,
                                                                              new Size(REPORT_VIEW_SIZE, REPORT_RULER_SIZE),
                                                                              Orientation.Horizontal, ReportLayout.MeasurementUnit,
                                                                              ReportLayout.MeasurementUnit.LargeUnitName);

                    VerticalScaleImage = ReportLayout.RenderContext.RenderRulerToStream(rulerBounds,
                                                                              new Size(REPORT_RULER_SIZE, REPORT_VIEW_SIZE),
                                                                              Orientation.Vertical, ReportLayout.MeasurementUnit,
                                                                              ReportLayout.MeasurementUnit.LargeUnitName, true);
                }));

            ReportLayout.RenderContext.LayoutSettings.HideScanOutlines = tmpHideScanOutLine;
        }

        #endregion Generated Properties

        #region Reporting Model Properties

        /// <summary>
        /// Renders one image by name and returns it without caching it. Only GradientImage uses
        /// size, defaulting to 120 x 600 when either side is 0, and an unknown name returns null.
        /// Unlike GenerateImages, this leaves all three hide flags true after it returns. It also
        /// refreshes LowerBound and UpperBound on every call.
        /// </summary>
        public MemoryStream GenerateImage(string imageName, Size size)
        {
            MemoryStream imageStream = null;

            ReportLayout.RenderContext.SetView(View);

            ReportLayout.RenderContext.LayoutSettings.HideScanOutlines = true;
            ReportLayout.RenderContext.LayoutSettings.HideLabels = true;
            ReportLayout.RenderContext.LayoutSettings.HidePlateReferenceIndicators = true;

            LowerBound = System.Math.Round(ReportLayout.RenderContext.GradientData.LowerBound).ToString();
            UpperBound = System.Math.Round(ReportLayout.RenderContext.GradientData.UpperBound).ToString();
            
            Rect renderBounds = ReportLayout.RenderContext.LayoutBounds.InvertY();

            Size renderImageSize = new Size(REPORT_VIEW_SIZE, REPORT_VIEW_SIZE);

            double max = System.Math.Max(renderBounds.Width, renderBounds.Height);
            var center = renderBounds.GetCenter();
            Rect rulerBounds = new Rect(center.X - max / 2.0, center.Y - max / 2.0, max, max);


            switch (imageName)
            {
                case "GradientImage":
                    if (size.Width == 0 || size.Height == 0)
                    {
                        size = new Size(120, 600);
                    }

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
                           // Passes two extra false flags compared with the ruler calls in
                           // GenerateImages.
                           imageStream = ReportLayout.RenderContext.RenderRulerToStream(rulerBounds,
                                                                                         new Size(REPORT_VIEW_SIZE, REPORT_RULER_SIZE),
                                                                                         Orientation.Horizontal, ReportLayout.MeasurementUnit,
                                                                                         ReportLayout.MeasurementUnit.LargeUnitName, false, false);
                       }));

                    break;

                case "VerticalScaleImage":
                    Application.Current.Dispatcher.Invoke(
                       DispatcherPriority.Normal, (System.Action)(() =>
                       {
                           imageStream = ReportLayout.RenderContext.RenderRulerToStream(rulerBounds,
                                                                                        new Size(REPORT_RULER_SIZE, REPORT_VIEW_SIZE),
                                                                                        Orientation.Vertical, ReportLayout.MeasurementUnit,
                                                                                        ReportLayout.MeasurementUnit.LargeUnitName, true, false);
                       }));
                    break;

                // Same merge path as GenerateImages: when an attachment id is set, the DXF render
                // is merged with the area render.
                case "LayoutImage":
                    var memoryStream = ReportLayout.RenderContext.RenderAreaToStream(View, renderBounds, renderImageSize, false);
                    if (ReportLayout.RenderContext.LayoutSettings.DXFAttachmentId != 0)
                    {
                        var bitmap1 = ReportLayout.RenderContext.CreateBitMapSourceFromStream(memoryStream);

                        var bitmap2 = ReportLayout.RenderContext.RenderDXF(View, renderBounds, renderImageSize);

                        imageStream = ReportLayout.RenderContext.MergeBitmaps(bitmap2, bitmap1, renderImageSize);
                    }
                    else
                    {
                        imageStream = memoryStream;
                    }
                    
                    break;

                default:
                    break;
            }

            return imageStream;
        }

        [System.Obsolete("LayerName is deprecated, please use MeasurementUnit instead", false)]
        public string MeasureUnit
        {
            get { return MeasurementNameProvider.GetMeasurementTypeUnitName((MeasurementDataTypeUnits)View.MeasurementTypeUnits, ReportLayout.MeasurementUnit); }
        }

        [System.Obsolete("LayerName is deprecated, please use Name instead", false)]
        public string MeasureShort
        {
            get { return ReportLayout.MeasurementUnit.SmallUnitName; }
        }

        /// <summary>
        /// Reads through to the layout's unit, so a change to the layout's unit shows here as well.
        /// </summary>
        public MeasurementUnit MeasurementUnit
        {
            get { return ReportLayout.MeasurementUnit; }
        }

        public string LayerName
        {
            get { return View.Name; }
        }

        public string LayoutName
        {
            get { return ReportLayout.Name; }
        }

        /// <summary>
        /// Name and LayerName both return the view name.
        /// </summary>
        public string Name
        {
            get { return View.Name; }
        }

        public string InspectionName
        {
            get { return ReportLayout.Inspection.Name; }
        }

        public string AssetName
        {
            get { return ReportLayout.Inspection.Asset.Name; }
        }

        /// <summary>
        /// Set by each image generation call from the shared gradient data.
        /// </summary>
        public string LowerBound { get; internal set; }

        public string UpperBound { get; internal set; }

        #endregion Reporting Model Properties
    }
}
