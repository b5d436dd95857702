/*
 * Code-behind for a gradient editing window that only loads its XAML layout; any behaviour comes
 * from the markup and whatever DataContext a caller supplies.
 */
using System.Windows;
using System.Windows.Controls;
using ZENRITIX.CoreModules.ViewModels.Documents;
using ZENRITIX.Data.Model;

namespace ZENRITIX.CoreModules.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for EditGradientDialog.xaml
    /// </summary>
    public partial class EditGradientDialog : Window
    {

        public EditGradientDialog()
        {
            InitializeComponent();
        }

    }
}
