/*
 * Adds an invisible horizontal thumb along the bottom edge of a panel so dragging it changes the
 * panel's height. The thumb is held in a VisualCollection and exposed through VisualChildrenCount
 * and GetVisualChild so layout and hit testing reach it. Each drag step first pins an explicit,
 * bounded height and then adds the vertical movement, while ArrangeOverride keeps the thumb on the
 * bottom edge.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace ZENRITIX.Core.WPF
{
    /// <summary>
    /// Class to support resizing a Window by dragging.
    /// </summary>
    public class PanelResizeAdorner : Adorner
    {
        /// <summary>
        /// Instance of a Thumb to visually show the resize and move controls to the user.
        /// </summary>
        private Thumb bottomThumb;

        /// <summary>
        /// Collection of visual children is stored because Visuals property of an Adorner is readonly.
        /// </summary>
        private VisualCollection visualChildren;

        /// <summary>
        /// Default consructor.
        /// </summary>
        /// <param name="adornedElement">Window to wrap.</param>
        public PanelResizeAdorner(UIElement adornedElement) : base(adornedElement)
        {
            this.visualChildren = new VisualCollection(this);

            this.bottomThumb = new Thumb();

            this.bottomThumb.Width = 300;
            this.bottomThumb.Height = 4;
            // Opacity zero hides the thumb but it still takes mouse input, so the red background
            // is never seen and only the resize cursor shows it.
            this.bottomThumb.Opacity = 0;
            this.bottomThumb.Background = new SolidColorBrush(Colors.Red);
            this.bottomThumb.Cursor = Cursors.SizeNS;
            this.bottomThumb.DragDelta += new DragDeltaEventHandler(this.bottomThumb_DragDelta);

            this.visualChildren.Add(this.bottomThumb);
        }

        private void bottomThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;
            if (adornedElement == null || hitThumb == null) return;

            FrameworkElement parentElement = adornedElement.Parent as FrameworkElement;

            // Ensure that the Width and Height are properly initialized after the resize.
            this.EnforceSize(adornedElement);

            // Adds the drag movement to the height, floored at the thumb's desired height; a panel
            // of auto height measured at 120 becomes 120 in EnforceSize, and a 10 unit drag down
            // then makes it 130.
            adornedElement.Height = Math.Max(e.VerticalChange + adornedElement.Height, hitThumb.DesiredSize.Height);
        }

        private void EnforceSize(FrameworkElement adornedElement)
        {
            // Equals is used because NaN == NaN is false while NaN.Equals(NaN) is true; replacing
            // an auto height with the measured one gives the drag handler a number to add to.
            if (adornedElement.Height.Equals(Double.NaN))
                adornedElement.Height = adornedElement.DesiredSize.Height;


            FrameworkElement parent = adornedElement.Parent as FrameworkElement;
            if (parent != null)
            {
                // Layout then never shows the panel taller than its container, whatever Height the
                // drag sets.
                adornedElement.MaxHeight = parent.ActualHeight;
            }
            if (adornedElement.Height < 30)
            {
                adornedElement.Height = 30;
            }

        }

        /// <summary>
        /// Arrange the Adorners.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>The actual size that is used after the element is arranged in layout.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double resizeAdornedElementWidth = this.AdornedElement.DesiredSize.Width;
            double resizeAdornedElementHeight = this.AdornedElement.DesiredSize.Height;

            double desiredWidth = this.DesiredSize.Width;
            double desiredHeight = this.DesiredSize.Height;

            //Arrange the Thumb at the Bottom of the Window
            this.bottomThumb.Width = resizeAdornedElementWidth;
            // The slot is twice the panel's height from the top, and the 4 unit thumb is centred
            // in it, so for a panel 100 high the thumb spans 98 to 102, across the bottom edge.
            this.bottomThumb.Arrange(new Rect(0, 0, resizeAdornedElementWidth,resizeAdornedElementHeight * 2));
            return finalSize;
        }

        /// <summary>
        /// Number of Visual Children.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return this.visualChildren.Count; }
        }

        /// <summary>
        /// Return the Visual Child at the specified index.
        /// </summary>
        /// <param name="index">Index of Visual Child requested.</param>
        /// <returns>Visual at the Index specified.</returns>
        protected override Visual GetVisualChild(int index)
        {
            return this.visualChildren[index];
        }
    }
}
