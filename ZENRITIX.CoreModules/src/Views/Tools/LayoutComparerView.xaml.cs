using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Tools
{
    /// <summary>
    /// Interaction logic for LayoutComparerView.xaml
    /// </summary>
    public partial class LayoutComparerView : UserControl
    {
        public LayoutComparerView()
        {
            InitializeComponent();
        }
    }
}
