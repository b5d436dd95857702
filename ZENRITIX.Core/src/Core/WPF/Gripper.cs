/*
 * Draws the selection adornment for layout items. It draws a dashed rectangle around the union of
 * the selected items' world bounds, a rotate grip at the rectangle's top-left corner, and a resize
 * grip at its bottom-right when the selection is a single IMAGE item. Assigning Selection clears
 * Selected on the old items and sets it on the new ones. Render turns world coordinates into
 * display coordinates using DisplayBounds and DisplayZoom, which the caller sets beforehand.
 * Render then stores the drawn rectangle in RenderBounds for callers to read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ZENRITIX.Core.WPF
{
    public class Gripper
    {
        /// <summary>
        /// Kept as a list copy so that Render can use Count and index the first item.
        /// </summary>
        IList<ILayoutItem> _selection;
        Rect _viewBounds;
        Pen solidWhitePen, solidBlackPen, dashPen, invertedDashPen;
        ImageSource rotateGripImage, resizeGripImage;
        Rect renderBounds;

        public IEnumerable<ILayoutItem> Selection
        {
            get
            {
                return _selection;
            }
            // The old items are deselected before the new sequence is copied, so an item present
            // in both ends up selected; assigning null leaves nothing selected.
            set
            {
                //Clear current selection status
                if (_selection != null)
                {
                    ClearSelected();
                }

                if (value != null)
                {
                    //Set selection
                    _selection = value.ToList();

                    //Set selection status
                    if (_selection != null)
                    {
                        SetSelected();
                    }
                }
                else
                {
                    _selection = null;
                }
            }
        }

        /// <summary>
        /// World distances are divided by this value when drawn, so a zoom of 2 halves the drawn
        /// size.
        /// </summary>
        double displayZoom = 1.0f;

        public double DisplayZoom
        {
            get { return displayZoom; }
            set { displayZoom = value; }
        }

        /// <summary>
        /// The world-space rectangle of the visible area; its Left and Top map to display point
        /// (0,0).
        /// </summary>
        public Rect DisplayBounds
        {
            get { return _viewBounds; }
            set { _viewBounds = value; }
        }

        public const int ROTATOR_RADIUS = 5;
        /// <summary>
        /// Rotation is refused only when the displayed selection is smaller than this in both width
        /// and height.
        /// </summary>
        public const int MIN_ROTATE_SIZE = 30;

        /// <summary>
        /// The pens and grip bitmaps are created once here and shared by every Render call.
        /// </summary>
        public Gripper()
        {
            //Create shared pens
            solidWhitePen = new Pen(Brushes.White, 1) { DashStyle = DashStyles.Solid };
            solidBlackPen = new Pen(Brushes.Black, 1) { DashStyle = DashStyles.Solid };
            dashPen = new Pen(Brushes.White, 1);
            dashPen.DashStyle = DashStyles.Dash;
            invertedDashPen = new Pen(Brushes.Black, 1);
            invertedDashPen.DashStyle = DashStyles.Dash;

            //Retrieve/cache any necessary images
            rotateGripImage = new BitmapImage(new Uri("pack://application:,,,/ZENRITIX.Core;component/Content/Images/rotategrip.png"));
            resizeGripImage = new BitmapImage(new Uri("pack://application:,,,/ZENRITIX.Core;component/Content/Images/resizegrip.png"));
        }

        private void ClearSelected()
        {
            foreach (ILayoutItem item in _selection)
            {
                item.Selected = false;
            }
        }

        private void SetSelected()
        {
            foreach (ILayoutItem item in _selection)
            {
                item.Selected = true;
            }
        }

        public Rect RenderBounds
        {
            get { return renderBounds; }
        }

        public void Render(bool invertTools, DrawingContext drawingContext)
        {
            // With no selection nothing is drawn, and RenderBounds keeps whatever value it had
            // before.
            if (_selection != null && _selection.Count > 0)
            {
                //Get union of selected item(s)
                Point unionMin = new Point(double.MaxValue, double.MaxValue);
                // Starting from the extreme values lets the first item set both corners.
                Point unionMax = new Point(double.MinValue, double.MinValue);
                foreach (ILayoutItem item in _selection)
                {
                    // For example, items at (10,10) size 20x20 and (50,5) size 10x10 give a union
                    // from (10,5) to (60,30).
                    unionMin = new Point(Math.Min(item.WorldBounds.X, unionMin.X), Math.Min(item.WorldBounds.Y, unionMin.Y));
                    unionMax = new Point(Math.Max(item.WorldBounds.X + item.WorldBounds.Width, unionMax.X), Math.Max(item.WorldBounds.Y + item.WorldBounds.Height, unionMax.Y));
                }

                // Subtract the view's top-left, then divide by zoom; for example, world X 150 with
                // Left 100 and zoom 2 gives display X 25.
                Point displayMin = new Point((unionMin.X - DisplayBounds.Left) / DisplayZoom, (unionMin.Y - DisplayBounds.Top) / DisplayZoom);
                Point displayMax = new Point((unionMax.X - DisplayBounds.Left) / DisplayZoom, (unionMax.Y - DisplayBounds.Top) / DisplayZoom);

                //Draw dashed outline
                if (invertTools)
                {
                    // When invertTools is set, black dashes are drawn instead of white ones.
                    drawingContext.DrawRectangle(null, invertedDashPen, new Rect(displayMin, displayMax));
                }
                else
                {
                    drawingContext.DrawRectangle(null, dashPen, new Rect(displayMin, displayMax));
                }

                //Draw rotation widget
                if (AllowRotate(displayMin, displayMax))
                {
                    // The 19 by 17 rotate image is placed 10 left and 9 up from the top-left
                    // corner, so it sits roughly centred on that corner.
                    Rect rect = new Rect(new Point(displayMin.X - 10, displayMin.Y - 9), new Size(19, 17));
                    drawingContext.DrawImage(rotateGripImage, rect);
                }

                //Draw resize widget
                if (_selection.Count == 1 && _selection[0].SourceType == "IMAGE")
                {
                    // The 16 by 16 resize image is centred on the bottom-right corner.
                    Rect rect = new Rect(new Point(displayMax.X - 8, displayMax.Y - 8), new Size(16, 16));
                    drawingContext.DrawImage(resizeGripImage, rect);
                }

                renderBounds = new Rect(displayMin, displayMax);
            }
        }

        /// <summary>
        /// Takes two display-space corners and needs a non-null selection. A 100 by 10 selection
        /// still passes the size test because only one side has to reach MIN_ROTATE_SIZE. After
        /// that, a single rotatable item is enough to allow rotation.
        /// </summary>
        public bool AllowRotate(Point p1, Point p2)
        {
            //Cannot rotate if the selection is too small
            if (Math.Abs(p2.X - p1.X) < MIN_ROTATE_SIZE && Math.Abs(p2.Y - p1.Y) < MIN_ROTATE_SIZE)
            {
                return false;
            }

            //Allow rotation if any selected item can rotate
            foreach (ILayoutItem item in _selection)
            {
                if (item.CanRotate)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
