using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Tools
{
    /// <summary>
    /// Interaction logic for InspectionAreaViewerView.xaml
    /// </summary>
    public partial class InspectionAreaViewerView : UserControl
    {
        public InspectionAreaViewerView()
        {
            InitializeComponent();
        }
    }
}
