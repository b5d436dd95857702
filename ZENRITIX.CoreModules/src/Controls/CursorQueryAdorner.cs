/*
 * Draws a red circle with a black outline over an element at a point the caller sets. The
 * constructor keeps the element's adorner layer. Setting MousePosition stores the point and asks
 * that layer to update, which leads WPF to render the circle again at the new place. Detach
 * removes the adorner from the same layer.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace ZENRITIX.CoreModules.Controls
{
    public class CursorQueryAdorner : Adorner
    {
        private AdornerLayer adornerLayer;
        private Point mousePosition;

        public CursorQueryAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            // Fetched once so that the setter and Detach both act on the same layer;
            // GetAdornerLayer returns null when the element has no adorner layer above it.
            adornerLayer = AdornerLayer.GetAdornerLayer(adornedElement);
        }

        public Point MousePosition
        {
            get { return mousePosition; }
            set
            {
                mousePosition = value;
                //re-render adorner at new location
                adornerLayer.Update(AdornedElement);
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {

            base.OnRender(drawingContext);

            //construct brush and pen
            SolidColorBrush brush = new SolidColorBrush(Colors.Red);
            // A 10-wide stroke is centred on the radius-10 edge, so the mark reaches 15 units from
            // its centre and spans about 30 units.
            Pen pen = new Pen(Brushes.Black, 10);

            //draw a circle at our current mouse position
            drawingContext.DrawEllipse(brush, pen, this.mousePosition, 10, 10);

        }

        public void Detach()
        {
            adornerLayer.Remove(this);
        }
    }
}
