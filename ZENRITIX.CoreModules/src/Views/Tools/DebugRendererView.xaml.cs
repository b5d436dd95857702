using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Tools
{
    /// <summary>
    /// Interaction logic for DebugRendererView.xaml
    /// </summary>
    public partial class DebugRendererView : UserControl
    {
        public DebugRendererView()
        {
            InitializeComponent();
        }
    }
}
