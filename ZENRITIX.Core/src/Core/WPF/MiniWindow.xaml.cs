/*
 * A small panel that the user drags by its title strip. Dragging moves a TranslateTransform on the
 * root border, and the panel is kept inside its parent's area. Pressing the title starts a drag
 * and captures the mouse, so move events keep arriving when the pointer leaves the strip. Each
 * move adds the pointer's change since the press to the transform, and release ends the capture.
 * ClampTransform runs after every move and every layout update, so resizing the parent also pulls
 * the window back inside.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZENRITIX.Core.WPF
{
    /// <summary>
    /// Interaction logic for MiniWindow.xaml
    /// </summary>
    public partial class MiniWindow : UserControl
    {
        private bool dragging;
        private Point dragPosition;

        public MiniWindow()
        {
            InitializeComponent();
            this.LayoutUpdated += MiniWindow_LayoutUpdated;
        }

        private void MiniWindow_LayoutUpdated(object sender, EventArgs e)
        {
            ClampTransform();
        }

        private void TitleClicked(object sender, MouseButtonEventArgs e)
        {
            dragging = true;
            // The position is relative to layoutRoot, which carries the transform, so once the
            // window follows, the press point is back under the pointer.
            dragPosition = e.GetPosition(layoutRoot);
            dragTitle.CaptureMouse();
        }

        private void TitleReleased(object sender, MouseButtonEventArgs e)
        {
            dragging = false;
            dragTitle.ReleaseMouseCapture();
        }

        private void TitleMove(object sender, MouseEventArgs e)
        {
            if (dragging)
            {
                Point mousePosition = e.GetPosition(layoutRoot);

                // Because layoutRoot has already moved, the difference is only the movement since
                // the last event; for example, X 40, a press at 10 and the pointer now at 15 give
                // 45.
                double xPos = LocalTranslateTransform.X + (mousePosition.X - dragPosition.X);
                double yPos = LocalTranslateTransform.Y + (mousePosition.Y - dragPosition.Y);

                LocalTranslateTransform.X = xPos;
                LocalTranslateTransform.Y = yPos;

                ClampTransform();
            }
        }

        private void ClampTransform()
        {
            double newX = LocalTranslateTransform.X;
            double newY = LocalTranslateTransform.Y;
            if (newX < 0)
            {
                newX = 0;
            }
            if (newY < 0)
            {
                newY = 0;
            }

            // The parent must be a FrameworkElement. The limit is the parent's size minus the
            // window's; for example, 500 wide minus 200 gives 300. If the window is larger than
            // its parent this limit is negative, and it is applied after the zero clamp, so it
            // wins.
            double maxX = (this.Parent as FrameworkElement).ActualWidth - this.ActualWidth;
            double maxY = (this.Parent as FrameworkElement).ActualHeight - this.ActualHeight;

            if (newX > maxX)
            {
                newX = maxX;
            }

            if (newY > maxY)
            {
                newY = maxY;
            }

            LocalTranslateTransform.X = newX;
            LocalTranslateTransform.Y = newY;
        }
    }
}
