using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for ExportInspectionDialogView.xaml
    /// </summary>
    public partial class ExportInspectionDialogView : UserControl
    {
        public ExportInspectionDialogView()
        {
            InitializeComponent();
        }
    }
}
