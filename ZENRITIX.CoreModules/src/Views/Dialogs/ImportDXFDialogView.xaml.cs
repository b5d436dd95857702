using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for ImportDXFDialogView.xaml
    /// </summary>
    public partial class ImportDXFDialogView : UserControl
    {
        public ImportDXFDialogView()
        {
            InitializeComponent();
        }
    }
}
