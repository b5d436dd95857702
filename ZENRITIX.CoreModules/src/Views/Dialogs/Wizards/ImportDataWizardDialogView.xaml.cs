/*
 * Code-behind for the import-data wizard Window: besides building its XAML content, it passes the
 * import-finished event on to the view model in its DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Exception = System.Exception;

namespace ZENRITIX.CoreModules.Views.Dialogs.Wizards
{
    /// <summary>
    /// Interaction logic for ImportDataWizardDialogView.xaml
    /// </summary>
    public partial class ImportDataWizardDialogView : Window
    {
        public ImportDataWizardDialogView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContext must hold an ImportDataWizardDialogViewModel; the view model receives null
        /// as its argument.
        /// </summary>
        private void DoImportFinished(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as ViewModels.Dialogs.Wizards.ImportDataWizardDialogViewModel;
            vm.DoImportFinished(null);
        }
    }
}
