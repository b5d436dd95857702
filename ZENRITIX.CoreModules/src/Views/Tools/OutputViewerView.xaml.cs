using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Tools
{
    /// <summary>
    /// Interaction logic for OutputViewerView.xaml
    /// </summary>
    public partial class OutputViewerView : UserControl
    {
        public OutputViewerView()
        {
            InitializeComponent();
        }
    }
}
