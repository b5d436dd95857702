using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Documents.Dialogs
{
    /// <summary>
    /// Interaction logic for ImportInspectionDialogView.xaml
    /// </summary>
    public partial class ImportInspectionDialogView : UserControl
    {
        public ImportInspectionDialogView()
        {
            InitializeComponent();
        }
    }
}
