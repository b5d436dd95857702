/*
 * Code-behind for the rename-item dialog: builds the XAML content and, after the control has
 * loaded, focuses txtName so the new name can be typed straight away.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for RenameItemDialogView.xaml
    /// </summary>
    public partial class RenameItemDialogView : UserControl
    {
        public RenameItemDialogView()
        {
            InitializeComponent();
            Loaded += RenameItemDialogView_Loaded;
        }

        void RenameItemDialogView_Loaded(object sender, RoutedEventArgs e)
        {
            txtName.Focus();
        }
    }
}
