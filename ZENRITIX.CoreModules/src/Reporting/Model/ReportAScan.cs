/*
 * Prepares one A-scan marker for a report. When the layout has a render context, the constructor
 * renders the A-scan, a horizontal ruler and a vertical ruler into memory streams, then records
 * one measurement at the marker's position. GenerateImages must run before GenerateMeasurement
 * because it fills gateMeasurementInfo, which decides how the measurement is named. Later image
 * requests through IImageProvider only hand back the streams made at construction. Tags are loaded
 * for the marker's id through the base constructor.
 */
using System.IO;
using System.Linq;
using Aspose.Words.Reporting;
using ZENRITIX.CoreModules.Controls;
using ZENRITIX.CoreModules.Controls.GateEditor;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.Framework;
using Milabex.Core;
using Milabex.DSP.UT;
using Application = System.Windows.Application;
using Orientation = System.Windows.Controls.Orientation;
using View = ZENRITIX.Data.EF.View;
using Marker = ZENRITIX.Data.EF.Marker;

namespace ZENRITIX.CoreModules.Reporting.Model
{
    public class ReportAScan : BaseDataSource, IImageProvider
    {
        private const int REPORT_RULER_LENGTH = 800;
        private const int REPORT_RULER_WIDTH = 30;

        /// <summary>
        /// Filled by RenderAScanToStream. When it is null, the measurement name comes from the view
        /// layer under the marker instead of from a gate diagram.
        /// </summary>
        GateMeasurementInfo gateMeasurementInfo;
        /// <summary>
        /// Also filled by the render call. When it is null or its AScanId is blank, GenerateImage
        /// returns null for every name.
        /// </summary>
        private AScanInfo ascanInfo;

        internal View View { get; private set; }
        internal ReportLayout Layout { get; private set; }
        internal Marker Marker { get; private set; }

        public MemoryStream AScanImage { get; private set; }
        public MemoryStream VerticalScaleImage { get; private set; }
        public MemoryStream HorizontalScaleImage { get; private set; }

        public ItemList<ReportAScanMeasurement> Measurements { get; } = new ItemList<ReportAScanMeasurement>("Measurements");

        public ReportAScan(View view, ReportLayout reportLayout, Marker marker)
            : base("AScan", marker.Id, Data.Model.ObjectType.Marker)
        {
            View = view;
            Layout = reportLayout;
            Marker = marker;

            // Without a render context nothing is rendered or measured, so the image properties
            // stay null and Measurements stays empty.
            if (Layout.RenderContext != null)
            {
                GenerateImages();
                GenerateMeasurement();
            }
        }

        private void GenerateMeasurement()
        {
            string unitName = MeasurementNameProvider.GetMeasurementTypeUnitName((MeasurementDataTypeUnits)View.MeasurementTypeUnits, null);
            double m = Layout.RenderContext.GetMeasurement(new System.Windows.Point(Marker.PositionX, Marker.PositionY));
            // The value read at the marker's position is converted from millimetres into the
            // layout's small unit and labelled with that unit's name.
            ReportAScanMeasurement measurement = new ReportAScanMeasurement(CalculateMeasurementName(0), Layout.MeasurementUnit.ToSmallUnitFromMM(m, 0), Layout.MeasurementUnit.SmallUnitName);

            Measurements.AddItem(measurement);
        }

        string CalculateMeasurementName(int index)
        {
            // Without gate measurement info, the name is the gate name of the view layer under the
            // marker, or an empty string when there is no layer there.
            if(gateMeasurementInfo == null) // No gating if no multi-gate view.
            {
                var viewLayer = Layout.RenderContext.GetViewLayerForScanAtPoint(View, new System.Windows.Point(Marker.PositionX, Marker.PositionY));
                
                if (viewLayer == null)
                {
                    return "";
                }

                return viewLayer.GateName;
            }
            else
            {
                // Single throws unless the gate diagram holds exactly one OutputElement, and that
                // exception would fail the constructor.
                return (gateMeasurementInfo.GateMeasurementDiagram.Elements.Single(e => e is OutputElement) as OutputElement).GetGateCodeAsName(null);
            }
        }

        private void GenerateImages()
        {
            // Selects this view on the layout's render context before any render call uses it.
            Layout.RenderContext.SetView(View);

            // Dispatcher.Invoke runs the rendering synchronously on the WPF UI thread, so all the
            // fields are set by the time the constructor continues.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
            {
                float velocity, rateHz;
                System.Collections.Generic.List<GateInfo> gates;

                AScanImage = Layout.RenderContext.RenderAScanToStream(View, Marker, out ascanInfo, out gates, out velocity, out rateHz, out gateMeasurementInfo);

                // When no A-scan was found, AScanImage keeps whatever the render returned, but no
                // rulers are made.
                if (ascanInfo == null || string.IsNullOrWhiteSpace(ascanInfo.AScanId))
                {
                    return;
                }

                double start = 0, depth = 0;

                if (gates != null)
                {
                    // With a reference gate, the ruler starts at minus its flank position
                    // converted to distance, so that flank sits at zero. Without a reference gate
                    // the start stays 0. In both cases the depth covers the whole data height.
                    var startGate = gates.SingleOrDefault(g => g.IsReferenceGate);

                    if(startGate != null)
                    {
                        start = -GateCalculator.ConvertBufferSamplesToDistance(startGate.GateResult.FlankPosition, velocity, (double)rateHz);
                    }

                    depth = GateCalculator.ConvertBufferSamplesToDistance(ascanInfo.DataHeight, velocity, (double)rateHz);
                }
                else if (ascanInfo.Gates != null)
                {
                    // Without gates from the render call, the first gate in ascanInfo supplies the
                    // trigger point, velocity and sampling rate. If both gate lists are null,
                    // start and depth stay 0.
                    start = -GateCalculator.ConvertBufferSamplesToDistance((int)ascanInfo.Gates[0].TriggerPoint.Value.X, 
                        ascanInfo.Gates[0].Velocity, ascanInfo.SamplingRateHz);
                    depth = GateCalculator.ConvertBufferSamplesToDistance(ascanInfo.DataHeight, ascanInfo.Gates[0].Velocity, ascanInfo.SamplingRateHz);
                }

                // Example: a start of -0.002 and a depth of 0.05 give Rect(-2, 0, 50, 100000). The
                // 100000 height is the span of the vertical ruler, which is labelled "%".
                var rulerBounds = new System.Windows.Rect(start * 1000, 0, depth * 1000, 100000);

                var measureHbU = new MeasurementUnit() { SmallUnitMultiplier = 1, SmallUnitName = "mm" };
                var measureVbU = new MeasurementUnit() { SmallUnitMultiplier = 1, SmallUnitName = "%" };

                HorizontalScaleImage = Layout.RenderContext.RenderRulerToStream(rulerBounds, new System.Windows.Size(REPORT_RULER_LENGTH, REPORT_RULER_WIDTH), Orientation.Horizontal, measureHbU, null, false, false);
                // The vertical ruler is half the ruler length: 400 pixels tall and 30 wide.
                VerticalScaleImage = Layout.RenderContext.RenderRulerToStream(rulerBounds, new System.Windows.Size(REPORT_RULER_WIDTH, REPORT_RULER_LENGTH / 2), Orientation.Vertical, measureVbU, null, true, false);
            }));
        }

        /// <summary>
        /// Ignores size and returns the streams rendered in the constructor; AssociatedImage is
        /// kept as an alias of AScanImage.
        /// </summary>
        public MemoryStream GenerateImage(string imageName, System.Windows.Size size)
        {
            if (ascanInfo == null || string.IsNullOrWhiteSpace(ascanInfo.AScanId))
            {
                return null;
            }

            switch (imageName)
            {
                case "HorizontalScaleImage":
                    return HorizontalScaleImage;
                case "VerticalScaleImage":
                    return VerticalScaleImage;
                case "AScanImage":
                case "AssociatedImage": // Deprecated naming.
                    return AScanImage;
                default:
                    return null;
            }
        }

        [System.Obsolete("AssociatedImage is deprectated. Use AScanImage instead")]
        public MemoryStream AssociatedImage { get { return AScanImage; } }

        /// <summary>
        /// Example: a marker with Index 3 is named "Marker 3", and AScanName returns the same text.
        /// </summary>
        public string Name { get { return string.Format("Marker {0}", Marker.Index); } }

        public string AScanName { get { return Name; } }

        public string Notes { get { return Marker.Text; } }
    }
}
