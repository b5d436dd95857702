/*
 * Draws a compass face directly in OnRender. It paints a filled, outlined circle, then vertical
 * and horizontal cross-hairs inset by lineMargin, then an "N" label at the top. NorthAngle is a
 * dependency property registered with AffectsRender, so each change to it asks WPF to redraw the
 * element. The brushes and pens are fixed in the constructor and reused on every render.
 */
using System.Windows;
using System.Windows.Media;

namespace ZENRITIX.Core.WPF
{
    public class Compass : FrameworkElement
    {
        /// <summary>
        /// The default is 0, and AffectsRender makes every new value invalidate the visual so
        /// OnRender runs again.
        /// </summary>
        private static readonly DependencyProperty NorthAngleProperty =
            DependencyProperty.Register(
                "NorthAngle",
                typeof(double),
                typeof(Compass),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Gap in device-independent units between each cross-hair end and the element's edge.
        /// </summary>
        private double lineMargin = 0.1;

        private Brush backgroundBrush;
        private Pen foregroundPen;
        private Pen needlePen;
        private Brush textBrush;

        public double NorthAngle
        {
            get { return (double)GetValue(NorthAngleProperty); }
            set { SetValue(NorthAngleProperty, value); }
        }

        public Compass()
        {
            this.backgroundBrush = Brushes.LightGray;
            this.foregroundPen = new Pen(Brushes.Black, 2);
            this.needlePen = new Pen(Brushes.Red, 2);
            this.textBrush = Brushes.Purple;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Draw the circle.
            drawingContext.DrawEllipse(this.backgroundBrush, this.foregroundPen, new Point(this.ActualWidth / 2, this.ActualHeight / 2), this.ActualWidth / 2, this.ActualHeight / 2);

            // Draw the cross-hairs
            drawingContext.DrawLine(foregroundPen, new Point(this.ActualWidth / 2, lineMargin), new Point(this.ActualWidth / 2, this.ActualHeight - lineMargin));
            // The horizontal cross-hair is drawn at half the height, inset by lineMargin at both
            // ends, just like the vertical one above it.
            drawingContext.DrawLine(foregroundPen, new Point(lineMargin, this.ActualHeight / 2), new Point(this.ActualWidth - lineMargin, this.ActualHeight / 2));
            // The point passed is the text's top-left corner, so the N begins just right of the
            // vertical line at the top edge rather than centred over it.
            drawingContext.DrawText(new FormattedText("N", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 15d, this.textBrush), new Point(this.ActualWidth / 2, 0));
        }
    }
}
