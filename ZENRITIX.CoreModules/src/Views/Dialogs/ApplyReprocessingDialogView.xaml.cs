using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for ApplyReprocessingDialogView.xaml
    /// </summary>
    public partial class ApplyReprocessingDialogView : UserControl
    {
        public ApplyReprocessingDialogView()
        {
            InitializeComponent();
        }
    }
}
