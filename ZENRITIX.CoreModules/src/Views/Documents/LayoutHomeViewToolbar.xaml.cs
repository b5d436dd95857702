using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Documents
{
    /// <summary>
    /// Interaction logic for LayoutHomeViewToolbar.xaml
    /// </summary>
    public partial class LayoutHomeViewToolbar : UserControl
    {
        public LayoutHomeViewToolbar()
        {
            InitializeComponent();
        }
    }
}
