/*
 * Shows a title row above a content area, and clicking the header image hides the content so the
 * panel shrinks to a 30-unit strip. Clicking again shows the content and restores the height the
 * panel had before. ToggleState is wired to the image's MouseUp and switches between Collapse and
 * Expand. Those two methods share the expanded flag and the saved collapseHeight. Only the
 * two-argument constructor sets the title, loads the toggle images and places the content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace ZENRITIX.Core.WPF
{
    public partial class CollapsiblePanel : UserControl
    {
        private bool expanded = true;
        private BitmapImage expandImage;
        private BitmapImage collapseImage;
        private double collapseHeight;

        public CollapsiblePanel()
        {
            InitializeComponent();
        }

        public CollapsiblePanel(string title, Control content)
        {
            InitializeComponent();
            titleText.Text = title;
            expandImage = new BitmapImage(new System.Uri("pack://application:,,,/Images/expand.png"));
            collapseImage = new BitmapImage(new System.Uri("pack://application:,,,/Images/collapse.png"));
            contentContainer.Content = content;
        }

        /// <summary>
        /// Since expanded starts true, the first click always collapses, so collapseHeight is saved
        /// before Expand ever reads it.
        /// </summary>
        private void ToggleState(object sender, MouseButtonEventArgs e)
        {
            if (expanded)
            {
                Collapse();
            }
            else
            {
                Expand();
            }
        }

        private void Collapse()
        {
            // The current height is saved before the fixed 30 is applied; for example, a panel 200
            // high collapses to 30 and later returns to 200.
            collapseHeight = this.ActualHeight;
            this.Height = 30;
            contentArea.Visibility = Visibility.Collapsed;
            expanded = false;
            toggleImage.Source = expandImage;
        }

        private void Expand()
        {
            contentArea.Visibility = Visibility.Visible;
            expanded = true;
            toggleImage.Source = collapseImage;
            this.Height = collapseHeight;
        }
    }
}
