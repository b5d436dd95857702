/*
 * Code-behind for the add-location dialog: builds the XAML content and, once the control is
 * loaded, puts keyboard focus in txtLocationName so the user can type at once.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for AddLocationDialogView.xaml
    /// </summary>
    public partial class AddLocationDialogView : UserControl
    {
        public AddLocationDialogView()
        {
            InitializeComponent();
            Loaded += AddLocationDialogView_Loaded;
        }

        void AddLocationDialogView_Loaded(object sender, RoutedEventArgs e)
        {
            txtLocationName.Focus();
        }
    }
}
