using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Documents
{
    /// <summary>
    /// Interaction logic for ReportHomeViewToolbar.xaml
    /// </summary>
    public partial class ReportHomeViewToolbar : UserControl
    {
        public ReportHomeViewToolbar()
        {
            InitializeComponent();
        }
    }
}
