using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.Reporting.Views
{
    /// <summary>
    /// Interaction logic for BootstrapView.xaml
    /// </summary>
    public partial class BootstrapView : Window
    {
        public BootstrapView()
        {
            InitializeComponent();
        }
    }
}
