/*
 * Window code-behind that only loads its XAML; the report dialog has no logic of its own here.
 */
using System.Windows;
using System.Windows.Controls;


namespace ZENRITIX.CoreModules.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for GenerateReportDialog.xaml
    /// </summary>
    public partial class GenerateReportDialog : Window
    {
        public GenerateReportDialog()
        {
            InitializeComponent();
        }

    }
}
