using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Tools
{
    /// <summary>
    /// Interaction logic for LocationExplorerView.xaml
    /// </summary>
    public partial class LocationExplorerView : UserControl
    {
        public LocationExplorerView()
        {
            InitializeComponent();
        }        
    }
}
