using System.Windows.Controls;

namespace Milabex.WPF.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for InformationDialogView.xaml (the view of ZENRITIX.Core.ViewModels.Dialogs.InformationDialogViewModel)
    /// </summary>
    public partial class InformationDialogView : UserControl
    {
        public InformationDialogView()
        {
            InitializeComponent();
        }
    }
}
