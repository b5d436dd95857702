/*
 * Dialog for editing a DXF drawing's scale and X/Y offsets as free text. The property setters
 * write numbers into the text boxes, while the getters return fields that are filled only when
 * Validate parses the boxes on OK. Boxes that fail to parse turn red and keep the dialog open.
 * Both buttons close through the window-manager service, which only the constructor taking an
 * owner fetches, so callers should use that constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZENRITIX.Core.Services;
using Milabex.WPF.Services;
using ZENRITIX.CoreModules.Views.Documents;


namespace ZENRITIX.CoreModules.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for DXFPropertiesDialog.xaml
    /// </summary>
    public partial class DXFPropertiesDialog : Window
    {
        /// <summary>
        /// Written by Validate; a box that fails to parse leaves its field at 0, since TryParse
        /// zeroes its out argument on failure.
        /// </summary>
        private double scale;
        private double xOffset;
        private double yOffset;

        IWindowManagerService windowManager;
        private object owner;

        public DXFPropertiesDialog()
        {
            InitializeComponent();
        }

        public double Scale
        {
            get { return scale; }
            // Writes only the text box, so the getter reflects the new value only after Validate
            // runs; ToString and double.TryParse both use the current culture, so the text
            // round-trips.
            set { txtScale.Text = value.ToString(); }
        }

        public double XOffset
        {
            get { return xOffset; }
            set { txtXOffset.Text = value.ToString(); }
        }

        public double YOfsset
        {
            get { return yOffset; }
            set { txtYOffset.Text = value.ToString(); }
        }

        public DXFPropertiesDialog(object owner) : this()
        {
            this.owner = owner;
            windowManager = ServiceManager.GetService<IWindowManagerService>();
        }


        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {

            windowManager.CloseDialog();
        }

        /// <summary>
        /// Paints the box red for a failed parse and white otherwise, and returns the flag
        /// unchanged so Validate can fold it into its result.
        /// </summary>
        private bool SetBackground(TextBox textbox, bool success)
        {
            if (!success)
            {
                textbox.Background = Brushes.Red;
            }
            else
            {
                textbox.Background = Brushes.White;
            }

            return success;
        }

        bool Validate()
        {
            bool success = true;

            // Uses &= rather than && so every box is still parsed and coloured after an earlier
            // failure; for example, a bad scale with good offsets gives a red scale box, two white
            // offset boxes and a result of false.
            success &= SetBackground(txtScale, double.TryParse(this.txtScale.Text, out scale));
            success &= SetBackground(txtXOffset, double.TryParse(this.txtXOffset.Text, out xOffset));
            success &= SetBackground(txtYOffset, double.TryParse(this.txtYOffset.Text, out yOffset));

            if (success)
                return true;
            else
                return false;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // On failure the dialog stays open, and the red boxes show which values to correct.
            if (!Validate())
            {
                MessageBox.Show("Invalid settings entered", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
          

            windowManager.CloseDialog();
        }

    }
}
