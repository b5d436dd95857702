using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Dialogs.Wizards
{
    /// <summary>
    /// Interaction logic for MoveDatabaseWizardDialogView.xaml
    /// </summary>
    public partial class MoveDatabaseWizardDialogView : Window
    {
        public MoveDatabaseWizardDialogView()
        {
            InitializeComponent();
        }
    }
}
