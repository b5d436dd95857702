using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Documents
{
    /// <summary>
    /// Interaction logic for HomePageView.xaml
    /// </summary>
    public partial class HomePageView : UserControl
    {
        public HomePageView()
        {
            InitializeComponent();
        }
    }
}
