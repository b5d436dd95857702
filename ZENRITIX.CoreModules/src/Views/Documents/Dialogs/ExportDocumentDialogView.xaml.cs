using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Documents.Dialogs
{
    /// <summary>
    /// Interaction logic for ExportDocumentDialogView.xaml
    /// </summary>
    public partial class ExportDocumentDialogView : UserControl
    {
        public ExportDocumentDialogView()
        {
            InitializeComponent();
        }
    }
}
