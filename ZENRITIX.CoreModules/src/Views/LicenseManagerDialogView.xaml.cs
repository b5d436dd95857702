using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views
{
    /// <summary>
    /// Interaction logic for LicenseManagerDialogView.xaml
    /// </summary>
    public partial class LicenseManagerDialogView : UserControl
    {
        public LicenseManagerDialogView()
        {
            InitializeComponent();
        }
    }
}
