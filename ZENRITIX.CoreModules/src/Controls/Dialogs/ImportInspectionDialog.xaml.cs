/*
 * Hosts an inspection import dialog whose behaviour lives in an ImportInspectionDialogViewModel.
 * The second constructor sets that view model as DataContext before loading the XAML, while the
 * parameterless constructor leaves DataContext to the caller.
 */
using System.Windows;
using ZENRITIX.CoreModules.ViewModels.Documents.Dialogs;

namespace ZENRITIX.CoreModules.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for ImportInspectionDialog.xaml
    /// </summary>
    public partial class ImportInspectionDialog : Window
    {
        public ImportInspectionDialog()
        {
            InitializeComponent();
        }

        public ImportInspectionDialog(ImportInspectionDialogViewModel importInspectionViewModel)
        {
            DataContext = importInspectionViewModel;
            InitializeComponent();
        }
    }
}
