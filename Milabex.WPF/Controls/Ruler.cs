using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Milabex.WPF.Controls
{
    /// <summary>
    /// A scale from Start to End along the control, with labelled major ticks and minor ticks.
    /// </summary>
    public class Ruler : FrameworkElement
    {
        public static readonly DependencyProperty StartProperty = Register("Start", 0.0);
        public static readonly DependencyProperty EndProperty = Register("End", 100.0);
        public static readonly DependencyProperty MajorIntervalProperty = Register("MajorInterval", 10.0);
        public static readonly DependencyProperty MinorIntervalProperty = Register("MinorInterval", 1.0);
        public static readonly DependencyProperty OrientationProperty = Register("Orientation", System.Windows.Controls.Orientation.Horizontal);
        public static readonly DependencyProperty InvertScaleProperty = Register("InvertScale", false);
        public static readonly DependencyProperty NegateValuesProperty = Register("NegateValues", false);

        private static DependencyProperty Register(string name, object defaultValue)
        {
            return DependencyProperty.Register(name, defaultValue.GetType(), typeof(Ruler),
                new FrameworkPropertyMetadata(defaultValue, FrameworkPropertyMetadataOptions.AffectsRender));
        }

        public double Start { get { return (double)GetValue(StartProperty); } set { SetValue(StartProperty, value); } }
        public double End { get { return (double)GetValue(EndProperty); } set { SetValue(EndProperty, value); } }
        public double MajorInterval { get { return (double)GetValue(MajorIntervalProperty); } set { SetValue(MajorIntervalProperty, value); } }
        public double MinorInterval { get { return (double)GetValue(MinorIntervalProperty); } set { SetValue(MinorIntervalProperty, value); } }
        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }

        /// <summary>Start at the far end (bottom or right) instead of the near end.</summary>
        public bool InvertScale { get { return (bool)GetValue(InvertScaleProperty); } set { SetValue(InvertScaleProperty, value); } }

        /// <summary>Label the values with the opposite sign.</summary>
        public bool NegateValues { get { return (bool)GetValue(NegateValuesProperty); } set { SetValue(NegateValuesProperty, value); } }

        protected override void OnRender(DrawingContext drawingContext)
        {
            bool horizontal = Orientation == Orientation.Horizontal;
            double length = horizontal ? ActualWidth : ActualHeight;
            double depth = horizontal ? ActualHeight : ActualWidth;
            double range = End - Start;
            drawingContext.DrawRectangle(Brushes.White, null, new Rect(0, 0, ActualWidth, ActualHeight));
            if (length <= 0 || range == 0 || MinorInterval <= 0 || MajorInterval <= 0)
                return;

            var pen = new Pen(Brushes.Black, 1);
            double low = System.Math.Min(Start, End), high = System.Math.Max(Start, End);
            double first = System.Math.Ceiling(low / MinorInterval) * MinorInterval;
            var typeface = new Typeface("Segoe UI");
            for (int i = 0; first + i * MinorInterval <= high + MinorInterval * 1e-6; i++)
            {
                double value = first + i * MinorInterval;
                double offset = (value - Start) / range * length;
                if (InvertScale)
                    offset = length - offset;

                double ratio = value / MajorInterval;
                bool major = System.Math.Abs(ratio - System.Math.Round(ratio)) < 1e-6;
                double tick = depth * (major ? 0.5 : 0.25);
                if (horizontal)
                    drawingContext.DrawLine(pen, new Point(offset, depth - tick), new Point(offset, depth));
                else
                    drawingContext.DrawLine(pen, new Point(depth - tick, offset), new Point(depth, offset));

                if (major)
                {
                    string label = (NegateValues ? -value : value).ToString("0.##", CultureInfo.CurrentCulture);
                    var text = new FormattedText(label, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 10, Brushes.Black);
                    if (horizontal)
                        drawingContext.DrawText(text, new Point(offset + 2, 0));
                    else
                        drawingContext.DrawText(text, new Point(0, offset + 1));
                }
            }
        }
    }
}
