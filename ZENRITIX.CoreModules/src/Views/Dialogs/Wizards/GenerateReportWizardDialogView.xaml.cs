/*
 * Code-behind for the report-generation wizard, which is a Window rather than a UserControl; its
 * constructor only builds the content defined in XAML.
 */
using System.Windows;

namespace ZENRITIX.CoreModules.Views.Dialogs.Wizards
{
    using Milabex.WPF.Controls;

    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for GenerateReportWizardDialogView.xaml
    /// </summary>
    public partial class GenerateReportWizardDialogView : Window
    {
        public GenerateReportWizardDialogView()
        {
            InitializeComponent();
        }

    }
}
