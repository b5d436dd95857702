using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for ImportDocumentDialogView.xaml
    /// </summary>
    public partial class ImportDocumentDialogView : UserControl
    {
        public ImportDocumentDialogView()
        {
            InitializeComponent();
        }
    }
}
