using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Tools
{
    /// <summary>
    /// Interaction logic for CompassViewerView.xaml
    /// </summary>
    public partial class CompassViewerView : UserControl
    {
        public CompassViewerView()
        {
            InitializeComponent();
        }
    }
}
