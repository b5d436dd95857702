/*
 * Draws a vertical measurement ruler. OnRender clips drawing to the control's size and calls Draw.
 * Draw scales DisplayBounds into ruler units and picks a power-of-ten spacing so that major ticks
 * sit at least 20 pixels apart. It then draws labelled black ticks, followed by shorter grey
 * sub-ticks at a tenth of that spacing. Values rise toward the top unless InvertOrientation is
 * set. Changing DisplayZoom, DisplayBounds or MeasurementUnit re-renders the control, and the two
 * pens are built once in the constructor and shared by every draw.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Milabex.Core;
using Milabex.Maths;

using Orientation = System.Windows.Controls.Orientation;

namespace ZENRITIX.Core.Controls
{
    public class GradientRuler : FrameworkElement
    {
        /// <summary>
        /// Labels are rounded to this many decimals, which hides the drift that repeated addition
        /// of the increment builds up, e.g. 0.30000000000000004 is shown as 0.3.
        /// </summary>
        private const int DECIMALPLACES = 3;

        public double DisplayZoom
        {
            get { return (double)GetValue(DisplayZoomProperty); }
            set { SetValue(DisplayZoomProperty, value); }
        }

        public Rect DisplayBounds
        {
            get { return (Rect)GetValue(DisplayBoundsProperty); }
            set { SetValue(DisplayBoundsProperty, value); }
        }

        private double GetScale()
        {
            return 1 / DisplayZoom;
        }

        public MeasurementUnit MeasurementUnit
        {
            get { return (MeasurementUnit)GetValue(MeasurementUnitProperty); }
            set { SetValue(MeasurementUnitProperty, value); }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public bool InvertOrientation
        {
            get { return (bool)GetValue(InvertOrientationProperty); }
            set { SetValue(InvertOrientationProperty, value); }
        }

        /// <summary>
        /// Created once in the constructor and reused for every line: black for the border and
        /// major ticks, grey for the sub-ticks.
        /// </summary>
        private Pen blackPen;
        private Pen greyPen;

        private static readonly DependencyProperty DisplayZoomProperty =
            DependencyProperty.Register("DisplayZoom", typeof(double), typeof(GradientRuler),
                new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Defaults to a rectangle 100 units tall at the origin; only its vertical extent (Top,
        /// Bottom, Height) decides which ticks Draw produces.
        /// </summary>
        private static readonly DependencyProperty DisplayBoundsProperty =
            DependencyProperty.Register("DisplayBounds", typeof(Rect), typeof(GradientRuler),
                new FrameworkPropertyMetadata(new Rect(0, 0, 0, 100), FrameworkPropertyMetadataOptions.AffectsRender));

        private static readonly DependencyProperty MeasurementUnitProperty =
            DependencyProperty.Register("MeasurementUnit", typeof(MeasurementUnit), typeof(GradientRuler),
                new FrameworkPropertyMetadata(MeasurementUnit.Metric, FrameworkPropertyMetadataOptions.AffectsRender));

        public GradientRuler()
        {
            blackPen = new Pen(Brushes.Black, 1);
            greyPen = new Pen(Brushes.Gray, 1);
        }

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(GradientRuler),
                new UIPropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// Registered without AffectsRender, so setting it does not by itself redraw the ruler;
        /// Draw reads it on the next render to mirror tick and label positions.
        /// </summary>
        public static readonly DependencyProperty InvertOrientationProperty =
            DependencyProperty.Register("InvertOrientation", typeof(bool), typeof(GradientRuler),
                new UIPropertyMetadata(false));

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Clipping to the control's own size stops ticks and labels that fall partly outside
            // from painting beyond it; the Pop after Draw must match this PushClip.
            var actualArea = new Rect(0, 0, ActualWidth, ActualHeight);
            drawingContext.PushClip(new RectangleGeometry(actualArea));
            this.Draw(drawingContext);
            drawingContext.Pop();
        }

        public void Draw(DrawingContext drawingContext)
        {
            // With no unit set, nothing is drawn at all, not even the border line.
            if (MeasurementUnit == null) return;
            drawingContext.DrawLine(blackPen, new Point(ActualWidth-1, 0), new Point(ActualWidth-1, ActualHeight));

            // Every DisplayBounds coordinate is multiplied by 1000, or by 39.37 in total when the
            // unit's Name equals "Imperial" exactly (case-sensitive); e.g. a height of 0.1 becomes
            // 100 metric or 3.937 Imperial.
            double conversionFactor = (MeasurementUnit.Name == "Imperial" ? 39.37 / 1000.0 : 1);
            Rect actualDisplayBounds = new Rect(new Point(DisplayBounds.TopLeft.X * 1000 * conversionFactor, DisplayBounds.TopLeft.Y * 1000 * conversionFactor), new System.Windows.Size(DisplayBounds.Width * 1000 * conversionFactor, DisplayBounds.Height * 1000 * conversionFactor));
            var displayHeight = actualDisplayBounds.Height;
            double increment = 0.01;
            // Pixels per ruler unit; e.g. ActualHeight 400 over displayHeight 100 gives 4.
            var tickScale = ActualHeight / displayHeight;

            // Grows the major spacing by powers of ten from 0.01 until adjacent ticks are at least
            // 20 pixels apart; with tickScale 4 it goes 0.01, 0.1, 1, 10 and stops at 10, because
            // 10 * 4 = 40.
            while (increment * tickScale < 20)
            {
                increment *= 10;
            }

            // Sub-ticks use a tenth of the major spacing: in the example, 1 unit, or 4 pixels.
            double subsIncrement = increment / 10;

            double max = actualDisplayBounds.Bottom;

            // Major marks start at MathUtil.RoundToNearest of Top and step by increment up to and
            // including Bottom.
            double markP = MathUtil.RoundToNearest(actualDisplayBounds.Top, increment);
            while (markP <= max)
            {
                // Fraction of the way from Top to the mark, flipped so that Top sits at the bottom
                // edge; e.g. Top 0, height 100, ActualHeight 400 and mark 10 give 0.1 and y = 360.
                double rulerX = (Math.Abs(markP - actualDisplayBounds.Top) / displayHeight);
                double xPos = ActualHeight - ((ActualHeight) * rulerX);

                // InvertOrientation mirrors the position to ActualHeight - xPos, which puts Top at
                // the top edge; the example mark then lands at y = 40.
                if (InvertOrientation)
                {
                    drawingContext.DrawLine(blackPen, new Point(ActualWidth - 15, ActualHeight - xPos), new Point(ActualWidth, ActualHeight - xPos));
                }
                else
                {
                    drawingContext.DrawLine(blackPen, new Point(ActualWidth - 15, xPos), new Point(ActualWidth, xPos));
                }

                // The label uses the current culture's number format, size 8 Arial, and sits at
                // the left edge one pixel below its 15-pixel tick.
                double roundedMark = Math.Round(markP, DECIMALPLACES);
                if (InvertOrientation)
                {
                    drawingContext.DrawText(new FormattedText(roundedMark.ToString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 8, Brushes.Black), new Point(0, ActualHeight - xPos + 1));
                }
                else
                {
                    drawingContext.DrawText(new FormattedText(roundedMark.ToString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 8, Brushes.Black), new Point(0, xPos + 1));
                }


                markP += increment;
            }

            // Sub-ticks are skipped when they would be 2 pixels or less apart; otherwise they are
            // drawn in a second pass with their own rounded start.
            if (subsIncrement * tickScale > 2)
            {
                markP = MathUtil.RoundToNearest(actualDisplayBounds.Top, subsIncrement);
                while (markP <= max)
                {
                    double rulerX = (Math.Abs(markP - actualDisplayBounds.Top) / displayHeight);
                    double xPos = ActualHeight - ((ActualHeight) * rulerX);

                    if (InvertOrientation)
                    {
                        // Sub-ticks are 6-pixel grey lines, mirrored the same way as the major
                        // ticks.
                        drawingContext.DrawLine(greyPen, new Point(ActualWidth - 6, ActualHeight - xPos), new Point(ActualWidth, ActualHeight - xPos));
                    }
                    else
                    {
                        drawingContext.DrawLine(greyPen, new Point(ActualWidth - 6, xPos), new Point(ActualWidth, xPos));
                    }

                    markP += subsIncrement;
                }
            }

        }

        private void DrawBounds(DrawingContext drawingContext)
        {

            drawingContext.DrawText(new FormattedText(string.Format("{0},{1}", DisplayBounds.Left, DisplayBounds.Top), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 10, Brushes.Black), new Point(0, 0));
            drawingContext.DrawText(new FormattedText(string.Format("{0},{1}", DisplayBounds.Width, DisplayBounds.Height), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 10, Brushes.Black), new Point(0, 10));
        }
    }
}
