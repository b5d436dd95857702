using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Milabex.DSP.UT;
using Milabex.IO.AScan;

namespace Milabex.WPF.Controls
{
    /// <summary>
    /// Draws an A-scan: the samples (amplitude 0..255) across the control, and its gates as coloured bars.
    /// </summary>
    public class AScanRenderer : FrameworkElement
    {
        private byte[] sampleData;
        private List<AScanGateInfo> aScanGates;

        public AScanInfo AScanInfo { get; set; }

        public IAScanDataReader AScanDataReader { get; set; }

        public double SampleRate { get; set; }

        public List<AScanGateInfo> AScanGates
        {
            get { return aScanGates; }
            set { aScanGates = value; InvalidateVisual(); }
        }

        public byte[] SampleData
        {
            get { return sampleData; }
            set { sampleData = value; InvalidateVisual(); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.Black, null, new Rect(0, 0, ActualWidth, ActualHeight));
            if (sampleData == null || sampleData.Length < 2)
                return;

            double dx = ActualWidth / (sampleData.Length - 1);
            double dy = ActualHeight / GateCalculator.MAXY_DATA;

            var trace = new StreamGeometry();
            using (var context = trace.Open())
            {
                context.BeginFigure(new Point(0, ActualHeight - sampleData[0] * dy), false, false);
                for (int i = 1; i < sampleData.Length; i++)
                    context.LineTo(new Point(i * dx, ActualHeight - sampleData[i] * dy), true, false);
            }
            trace.Freeze();
            drawingContext.DrawGeometry(null, new Pen(Brushes.LimeGreen, 1), trace);

            if (aScanGates == null)
                return;
            foreach (var gate in aScanGates)
            {
                if (!gate.IsActive)
                    continue;
                bool calculated = gate.CalculatedGateEndX > gate.CalculatedGateStartX;
                double start = calculated ? gate.CalculatedGateStartX : gate.GateStartX;
                double end = calculated ? gate.CalculatedGateEndX : gate.GateEndX;
                // Set-up levels count from the top, calculated levels from the bottom.
                double y = calculated ? ActualHeight - gate.CalculatedGateStartY * dy : gate.GateStartY * dy;
                drawingContext.DrawLine(new Pen(GetBrush(gate.Color), 2), new Point(start * dx, y), new Point(end * dx, y));
            }
        }

        private static Brush GetBrush(string color)
        {
            try
            {
                return string.IsNullOrEmpty(color) ? Brushes.Yellow : new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
            }
            catch (System.FormatException)
            {
                return Brushes.Yellow;
            }
        }
    }
}
