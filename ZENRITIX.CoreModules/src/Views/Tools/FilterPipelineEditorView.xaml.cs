using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Tools
{
    /// <summary>
    /// Interaction logic for FilterPipelineEditorView.xaml
    /// </summary>
    public partial class FilterPipelineEditorView : UserControl
    {
        public FilterPipelineEditorView()
        {
            InitializeComponent();
        }
    }
}
