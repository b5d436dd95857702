using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Documents
{
    /// <summary>
    /// Interaction logic for AssetHomeView.xaml
    /// </summary>
    public partial class AssetHomeView : UserControl
    {
        public AssetHomeView()
        {
            InitializeComponent();
        }
    }
}
