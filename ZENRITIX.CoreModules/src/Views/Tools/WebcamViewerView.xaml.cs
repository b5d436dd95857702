using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Tools
{
    /// <summary>
    /// Interaction logic for WebcamViewerView.xaml
    /// </summary>
    public partial class WebcamViewerView : UserControl
    {
        public WebcamViewerView()
        {
            InitializeComponent();
        }
    }
}
