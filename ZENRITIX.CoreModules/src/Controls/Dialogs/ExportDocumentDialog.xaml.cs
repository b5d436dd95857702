/*
 * Hosts an export dialog whose behaviour lives in an ExportDocumentDialogViewModel, which is
 * supplied as DataContext by the second constructor.
 */
using System.Windows;
using ZENRITIX.CoreModules.ViewModels.Documents.Dialogs;

namespace ZENRITIX.CoreModules.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for ExportDocumentDialog.xaml
    /// </summary>
    public partial class ExportDocumentDialog : Window
    {
        public ExportDocumentDialog()
        {
            InitializeComponent();
        }

        public ExportDocumentDialog(ExportDocumentDialogViewModel exportDocumentViewModel)
        {
            // Assigned before InitializeComponent, so bindings can resolve against the view model
            // as soon as the XAML loads.
            DataContext = exportDocumentViewModel;
            InitializeComponent();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }
    }
}
