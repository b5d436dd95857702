using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for EditLayoutViewDialogView.xaml
    /// </summary>
    public partial class EditLayoutViewDialogView : UserControl
    {
        public EditLayoutViewDialogView()
        {
            InitializeComponent();
        }
    }
}
