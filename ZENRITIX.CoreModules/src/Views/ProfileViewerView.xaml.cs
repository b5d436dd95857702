using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views
{
    /// <summary>
    /// Interaction logic for ProfileViewerView.xaml
    /// </summary>
    public partial class ProfileViewerView : UserControl
    {
        public ProfileViewerView()
        {
            InitializeComponent();
        }
    }
}
