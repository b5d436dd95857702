/*
 * Lets the user pick one of four marker pin colours and add notes for a named scan. Each combo
 * entry wraps a MarkerType, so the list shows the enum name while keeping the value. OK copies the
 * chosen value into a field that the MarkerType property exposes, and refuses to close while
 * nothing is selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZENRITIX.Data.Model;

namespace ZENRITIX.CoreModules.Controls.Dialogs
{
    /// <summary>
    /// Its ToString supplies the combo's display text; for example, MarkerType.RedPin shows as
    /// "RedPin".
    /// </summary>
    public class MarkerPinComboItem
    {
        MarkerType color;

        public MarkerPinComboItem(MarkerType color)
        {
            this.color = color;
        }

        public MarkerType Color
        {
            get { return color; }
        }

        public override string ToString()
        {
            return color.ToString();
        }
    }

    /// <summary>
    /// Interaction logic for MarkerPinDialog.xaml
    /// </summary>
    public partial class MarkerPinDialog : Window
    {
        MarkerType color;

        public MarkerPinDialog()
        {
            InitializeComponent();
            // Entries appear in this fixed order: red, yellow, green, blue.
            colourCombo.Items.Add(new MarkerPinComboItem(MarkerType.RedPin));
            colourCombo.Items.Add(new MarkerPinComboItem(MarkerType.YellowPin));
            colourCombo.Items.Add(new MarkerPinComboItem(MarkerType.GreenPin));
            colourCombo.Items.Add(new MarkerPinComboItem(MarkerType.BluePin));
        }

        /// <summary>
        /// Returns the default MarkerType until OK succeeds, so the value is meaningful only after
        /// ShowDialog has returned true.
        /// </summary>
        public MarkerType MarkerType
        {
            get { return color; }
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // The cast below expects SelectedValue to be the wrapper item itself, which is the
            // case when the combo sets no SelectedValuePath.
            if (colourCombo.SelectedValue == null)
            {
                MessageBox.Show("No pin type selected", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            else
            {
                this.DialogResult = true;
                color = ((MarkerPinComboItem)colourCombo.SelectedValue).Color;
            }

            this.Close();
        }

        public string Notes { get { return this.notesTextBox.Text; } set { this.notesTextBox.Text = value; } }
        /// <summary>
        /// The label content is cast to string, so it must hold text or null.
        /// </summary>
        public string ScanName { get { return (string)this.lblScanName.Content; } set { this.lblScanName.Content = value; } }
    }
}
