using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for AddPackageScriptFileDialogView.xaml
    /// </summary>
    public partial class AddPackageScriptFileDialogView : UserControl
    {
        public AddPackageScriptFileDialogView()
        {
            InitializeComponent();
        }
    }
}
