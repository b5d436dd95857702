using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Documents
{
    /// <summary>
    /// Interaction logic for ScanHomeViewToolbar.xaml
    /// </summary>
    public partial class ScanHomeViewToolbar : UserControl
    {
        public ScanHomeViewToolbar()
        {
            InitializeComponent();
        }
    }
}
