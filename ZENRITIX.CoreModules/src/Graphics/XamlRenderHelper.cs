/*
 * Produces PNG images for reports by laying out WPF controls offscreen and rendering them into a
 * 96 DPI RenderTargetBitmap. Each method builds its controls and runs Measure and Arrange at the
 * requested pixel size, because the controls have no window to lay them out. It then renders them
 * and encodes the result into a new MemoryStream with PngBitmapEncoder. The two A-scan methods
 * first read samples through the supplied data reader and compute gates against them; RenderRuler
 * and RenderGradient only convert bounds and draw. The returned stream is left positioned at its
 * end, so a reader must seek back to zero first.
 */
using ZENRITIX.CoreModules.Controls.GateEditor;
using ZENRITIX.CoreModules.Graphics.RenderHelpers;
using ZENRITIX.CoreModules.Reanalysis;
using ZENRITIX.Data.EF;
using Milabex.Core;
using Milabex.DSP;
using Milabex.DSP.UT;
using Milabex.WPF.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ZENRITIX.CoreModules.Graphics
{
    public class XamlRenderHelper
    {
        /// <summary>
        /// One calculator shared across RenderLegacyAScan calls, used to compute gate results from
        /// the detected peaks.
        /// </summary>
        private GateCalculator ascanGateCalculator = new GateCalculator();
        private int index;

        /// <summary>
        /// Renders an AScan XAML container to an image
        /// </summary>
        /// <param name="width">width of the image</param>
        /// <param name="height">height of the image</param>
        /// <param name="ascanInfo">AScanInfo objct</param>
        /// <param name="ascanPath">path to the ascan data file</param>
        /// <param name="dataReader">AScanDataReader instance which can parse the data</param>
        /// <param name="view">ZENRITIX View from which the data with gate configuration is obtained</param>
        /// <param name="scan">ZENRITIX Scan from which the view is obtained</param>
        /// <param name="gates">outputs a list if gates used for rendering the AScan. These gates can be used for gate measurements report</param>
        /// <param name="sampleRate"> outputs the sample rate of the AScan Image used for calculating height of the individual gates</param>
        /// <param name="materialVelocity">outputs the material velocity used for the range measurements</param>
        /// <param name="gateMeasurementInfo">outputs the gate measurement mode and AScan Origianl and Offset positions used in gate measurements</param>
        /// <returns></returns>
        public MemoryStream RenderAScan(int width, int height, ref AScanInfo ascanInfo, MeasurementUnit measurementUnit, View view, Scan scan, string ascanPath, IAScanDataReader dataReader, out List<GateInfo> gates, out float sampleRate, out float materialVelocity, out GateMeasurementInfo gateMeasurementInfo)
        {
            var rtBitMap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            RenderOptions.SetBitmapScalingMode(rtBitMap, BitmapScalingMode.HighQuality);
            // Samples are read at the A-scan's position, width and offset; LoadGates then builds
            // the gates from the data header, view and scan and fills the three outputs, and
            // CalculateGates runs against the samples, which it takes by ref.
            var sampleData = dataReader.GetAscanBuffer(ascanPath, ascanInfo.DataPosition, ascanInfo.DataWidth, ascanInfo.DataOffset).GetBuffer();
            gates = GateUtil.LoadGates(dataReader.AScanDataHeader, view, scan, out materialVelocity, out sampleRate, out gateMeasurementInfo);
            GateUtil.CalculateGates(gates, ref sampleData);

            NewAScanXamlContainer renderContainer = new NewAScanXamlContainer()
            {
            };

            // The view model only gathers the values that are copied onto the renderer below; it
            // is not attached to the container.
            NewAScanXamlContainerViewModel model = new NewAScanXamlContainerViewModel()
            {
                AScanData = sampleData,
                FontSize = 13,
                Gates = gates,
                MaterialVelocity = materialVelocity,
                SampleRate = sampleRate,
                RenderCount = 1,
                SelectedGate = null,
            };

            renderContainer.Renderer.SampleData = model.AScanData;
            renderContainer.Renderer.FontSize = model.FontSize;
            // The renderer takes a read-only observable collection, so the gate list is copied
            // into a new ObservableCollection and wrapped.
            ObservableCollection<GateInfo> rendererGates = new ObservableCollection<GateInfo>();
            gates.ForEach(new Action<GateInfo>((g) => rendererGates.Add(g)));
            renderContainer.Renderer.Gates = new ReadOnlyObservableCollection<GateInfo>(rendererGates);
            renderContainer.Renderer.SelectedGate = model.SelectedGate;
            renderContainer.Renderer.SampleRate = model.SampleRate;
            renderContainer.Renderer.MaterialVelocity = model.MaterialVelocity;
            renderContainer.Renderer.MeasurementUnit = measurementUnit;
            // Layout must run at the target size before rendering, since the container has no
            // parent to do it.
            renderContainer.Measure(new Size(width, height));
            renderContainer.Arrange(new Rect(0, 0, width, height));
            renderContainer.InvalidateVisual();
            rtBitMap.Render(renderContainer);
            PngBitmapEncoder pngImage = new PngBitmapEncoder();
            pngImage.Frames.Add(BitmapFrame.Create(rtBitMap));
            MemoryStream stream = new MemoryStream();
            pngImage.Save(stream);
            return stream;
        }

        /// <summary>
        /// Older A-scan path: gates come from the data file header instead of a view, and the
        /// computed gates and the sample rate in Hz are written back into ascanInfo, which is why
        /// it is passed by ref.
        /// </summary>
        public MemoryStream RenderLegacyAScan(int width, int height, ref AScanInfo ascanInfo, string ascanPath, IAScanDataReader dataReader)
        {
            var rtBitMap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            RenderOptions.SetBitmapScalingMode(rtBitMap, BitmapScalingMode.HighQuality);
            AScanXamlContainer renderContainer = new AScanXamlContainer()
            {
            };
            AScanXamlContainerViewModel model = new AScanXamlContainerViewModel()
            {
                AScanInfo = ascanInfo,
                AScanDataReader = dataReader,
                SampleRate = SampleRate.ToHz(dataReader.AScanDataHeader.SampleRate),
                Gates = dataReader.AScanDataHeader.Gates,
                SampleData = dataReader.GetAscanBuffer(ascanPath, ascanInfo.DataPosition, ascanInfo.DataWidth, ascanInfo.DataOffset).GetBuffer(),
            };

            // Peaks and troughs of the samples are found first, with a byte argument of 5, and the
            // calculator uses them with the sample rate to fill in the header gates.
            var buffer = new SignalBuffer1D<byte>(model.SampleData);
            List<DataPoint1D<byte>> localMaximas, localMinimas;
            buffer.PeakDetect((byte)5, false, out localMaximas, out localMinimas);
            ascanGateCalculator.CalculateGates(model.Gates, buffer, localMaximas, localMinimas, model.SampleRate);
            ascanInfo.Gates = model.Gates;
            ascanInfo.SamplingRateHz = model.SampleRate;

            renderContainer.Renderer.AScanInfo = model.AScanInfo;
            renderContainer.Renderer.AScanDataReader = model.AScanDataReader;
            renderContainer.Renderer.SampleRate = model.SampleRate;
            renderContainer.Renderer.AScanGates = model.Gates;
            renderContainer.Renderer.SampleData = model.SampleData;
            renderContainer.Measure(new Size(width, height));
            renderContainer.Arrange(new Rect(0, 0, width, height));
            renderContainer.InvalidateVisual();
            rtBitMap.Render(renderContainer);
            PngBitmapEncoder pngImage = new PngBitmapEncoder();
            pngImage.Frames.Add(BitmapFrame.Create(rtBitMap));
            MemoryStream stream = new MemoryStream();
            pngImage.Save(stream);
            return stream;

        }

        /// <summary>
        /// Draws a ruler across the given bounds along one axis: horizontal runs from Left to
        /// Right, vertical from Top to Bottom with an inverted scale. Both ends are converted from
        /// millimetres with ToLargeUnitFromMM, and ticks use a major interval of 10 and a minor
        /// interval of 1 in the converted unit.
        /// </summary>
        public MemoryStream RenderRuler(int width, int height, Rect bounds, System.Windows.Controls.Orientation orientation, MeasurementUnit measurementUnit, bool invertOrientation, bool invertValues, string units)
        {
            var rtBitMap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);

            Milabex.WPF.Controls.Ruler ruler = new Ruler();
            ruler.NegateValues = invertValues;
            ruler.Orientation = orientation;
            double start = 0;
            double end = 0;
            switch (orientation)
            {
                case System.Windows.Controls.Orientation.Horizontal:
                    start = bounds.Left;
                    end = bounds.Right;
                    break;

                case System.Windows.Controls.Orientation.Vertical:
                    start = bounds.Top;
                    end = bounds.Bottom;
                    ruler.InvertScale = true;
                    break;
            }

            start = measurementUnit.ToLargeUnitFromMM(start, 0);
            end = measurementUnit.ToLargeUnitFromMM(end, 0);
            ruler.Start = start;
            ruler.End = end;
            ruler.MajorInterval = 10.0;
            ruler.MinorInterval = 1.0;
            ruler.Measure(new Size(width, height));
            ruler.Arrange(new Rect(0, 0, width, height));
            ruler.InvalidateVisual();

            rtBitMap.Render(ruler);

            PngBitmapEncoder pngImage = new PngBitmapEncoder();
            pngImage.Frames.Add(BitmapFrame.Create(rtBitMap));
            MemoryStream stream = new MemoryStream();
            pngImage.Save(stream);
            return stream;
        }

        /// <summary>
        /// Draws a gradient ruler and a gradient panel side by side in one DrawingVisual: the ruler
        /// is 25 pixels wide and drawn 5 pixels from the left, and the panel starts at 30 pixels
        /// and fills the rest of the width. Nearest-neighbour scaling and aliased edges keep the
        /// output unsmoothed.
        /// </summary>
        public MemoryStream RenderGradient(ZENRITIX.Core.Controls.GradientData gradientData, int width, int height, MeasurementUnit measurementUnit)
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            var rtBitMap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            RenderOptions.SetBitmapScalingMode(rtBitMap, BitmapScalingMode.NearestNeighbor);
            RenderOptions.SetEdgeMode(rtBitMap, EdgeMode.Aliased);
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                ZENRITIX.Core.Controls.GradientRuler gradientRuler = new ZENRITIX.Core.Controls.GradientRuler();
                gradientRuler.Width = 25.0;
                gradientRuler.Height = height;
                // Bounds are divided by 1000 for the ruler, e.g. 12000 and 15000 give a range from
                // 12 to 15 with a height of 3; the Rect carries that range as its Y and height,
                // with zero width.
                double lowerChainage = gradientData.LowerBound / 1000;
                double upperChainage = gradientData.UpperBound / 1000;
                gradientRuler.DisplayBounds = new Rect(0, lowerChainage, 0, upperChainage - lowerChainage);
                gradientRuler.InvertOrientation = true;
                gradientRuler.Measure(new Size(25.0, height));
                gradientRuler.Arrange(new Rect(0, 0, 25.0, height));
                gradientRuler.MeasurementUnit = measurementUnit;
                // Each PushTransform shifts only the drawing that follows it, and Pop removes the
                // shift before the next control is placed.
                drawingContext.PushTransform(new TranslateTransform(5.0, 0));
                gradientRuler.Draw(drawingContext);
                drawingContext.Pop();
                ZENRITIX.Core.Controls.GradientPanel gradientPanel = new ZENRITIX.Core.Controls.GradientPanel();
                // The panel gets the full height and the width minus 30, leaving room for the
                // ruler and its 5-pixel margin.
                gradientPanel.Width = width - 30;
                gradientPanel.Height = height;
                gradientPanel.Measure(new Size(width - 30, height));
                gradientPanel.Arrange(new Rect(0, 0, width - 30, height));
                gradientPanel.GradientData = gradientData;
                drawingContext.PushTransform(new TranslateTransform(30, 0));
                gradientPanel.Render(drawingContext);
                drawingContext.Pop();
                drawingContext.Close();
            }
            // Rendering happens only after the drawing context has been closed, because a
            // DrawingVisual's content is committed when its context closes.
            rtBitMap.Render(drawingVisual);
            PngBitmapEncoder pngImage = new PngBitmapEncoder();
            pngImage.Frames.Add(BitmapFrame.Create(rtBitMap));
            MemoryStream stream = new MemoryStream();
            pngImage.Save(stream);
            return stream;
        }

    }
}
