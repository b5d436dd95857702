using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Tools
{
    /// <summary>
    /// Interaction logic for GradientEditorView.xaml
    /// </summary>
    public partial class GradientEditorView : UserControl
    {
        public GradientEditorView()
        {
            InitializeComponent();
        }
    }
}
