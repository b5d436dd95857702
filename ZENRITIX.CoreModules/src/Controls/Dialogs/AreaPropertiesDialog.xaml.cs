/*
 * Modal dialog that collects an area's title and notes, plus minimum and maximum calculation
 * thresholds that the markup can bind to because the window is its own DataContext. Both buttons
 * set DialogResult, so ShowDialog reports the choice, and OK will not close while the title box is
 * empty.
 */
using System.Windows;
using System.Windows.Controls;


namespace ZENRITIX.CoreModules.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for AreaPropertiesDialog.xaml
    /// </summary>
    public partial class AreaPropertiesDialog : Window
    {
        public double MinimumCalculationThreshold { get; set; }
        public double MaximumCalculationThreshold { get; set; }

        public AreaPropertiesDialog()
        {
            InitializeComponent();
            MinimumCalculationThreshold = 0.0;
            MaximumCalculationThreshold = 100.0;
            // Set after the defaults, so the first bindings read 0 and 100; the auto-properties
            // raise no change notification, so later assignments from code do not reach the view.
            this.DataContext = this;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Only null or empty counts as missing, so a title made of spaces is accepted.
            if (string.IsNullOrEmpty(this.titleTextBox.Text))
            {
                MessageBox.Show("No title entered", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Notes and Title read and write the text boxes directly, so a caller can preset them
        /// before ShowDialog and read them after it returns.
        /// </summary>
        public string Notes { get { return this.notesTextBox.Text; } set { this.notesTextBox.Text = value; } }
        public string Title { get { return this.titleTextBox.Text; } set { this.titleTextBox.Text = value; } }
    }
}
