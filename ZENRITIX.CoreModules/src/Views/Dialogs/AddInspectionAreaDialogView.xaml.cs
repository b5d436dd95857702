/*
 * Code-behind for the add-inspection-area dialog: builds the XAML content and, once the control
 * has loaded into the visual tree and can accept focus, moves keyboard focus to txtName.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for AddInspectionAreaDialogView.xaml
    /// </summary>
    public partial class AddInspectionAreaDialogView : UserControl
    {
        public AddInspectionAreaDialogView()
        {
            InitializeComponent();
            Loaded += AddInspectionAreaDialogView_Loaded;
        }

        void AddInspectionAreaDialogView_Loaded(object sender, RoutedEventArgs e)
        {
            txtName.Focus();
        }
    }
}
