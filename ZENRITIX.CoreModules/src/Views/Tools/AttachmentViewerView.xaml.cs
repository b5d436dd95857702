using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Tools
{
    /// <summary>
    /// Interaction logic for AttachmentViewerView.xaml
    /// </summary>
    public partial class AttachmentViewerView : UserControl
    {
        public AttachmentViewerView()
        {
            InitializeComponent();
        }
    }
}
