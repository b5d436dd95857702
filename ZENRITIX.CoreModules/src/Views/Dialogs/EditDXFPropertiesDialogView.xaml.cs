using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for EditDXFPropertiesDialogView.xaml
    /// </summary>
    public partial class EditDXFPropertiesDialogView : UserControl
    {
        public EditDXFPropertiesDialogView()
        {
            InitializeComponent();
        }
    }
}
