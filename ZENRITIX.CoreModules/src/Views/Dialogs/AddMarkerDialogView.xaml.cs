/*
 * Code-behind for the add-marker dialog: builds its XAML content and waits for the Loaded event,
 * when the control is in the visual tree, to focus txtNotes.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for AddMarkerDialogView.xaml
    /// </summary>
    public partial class AddMarkerDialogView : UserControl
    {
        public AddMarkerDialogView()
        {
            InitializeComponent();
            this.Loaded += AddMarkerDialogView_Loaded;
        }

        void AddMarkerDialogView_Loaded(object sender, RoutedEventArgs e)
        {
            txtNotes.Focus();
        }
    }
}
