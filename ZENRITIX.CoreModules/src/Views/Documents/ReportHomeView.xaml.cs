using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Documents
{
    /// <summary>
    /// Interaction logic for ReportHomeView.xaml
    /// </summary>
    public partial class ReportHomeView : UserControl
    {
        public ReportHomeView()
        {
            InitializeComponent();
        }
    }
}
