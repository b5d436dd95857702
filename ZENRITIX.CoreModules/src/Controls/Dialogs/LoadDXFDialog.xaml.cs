/*
 * Dialog for choosing a CAD diagram to import, backed by a new LoadDXFDialogViewModel. Import
 * proceeds only when the filename box holds non-blank text. Both buttons set DialogResult, tell
 * the window-manager service the dialog is closing, then close the window.
 */
using System.Windows;
using System.Windows.Controls;
using Milabex.WPF.Services;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.ViewModels.Dialogs;


namespace ZENRITIX.CoreModules.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for LoadDXFDialog.xaml
    /// </summary>
    public partial class LoadDXFDialog : Window
    {
        IWindowManagerService windowManager;

        public LoadDXFDialog()
        {
            InitializeComponent();
            this.DataContext = new LoadDXFDialogViewModel();
            windowManager = ServiceManager.GetService<IWindowManagerService>();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            windowManager.CloseDialog();
            this.Close();
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            // Whitespace-only names count as missing, so a name of "   " shows the warning and
            // leaves the dialog open.
            if(string.IsNullOrWhiteSpace(this.cadFilename.Text))
            {
                MessageBox.Show("No diagram selected", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            this.DialogResult = true;
            windowManager.CloseDialog();
            this.Close();
        }

    }
}
