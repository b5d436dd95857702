using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Tools
{
    /// <summary>
    /// Interaction logic for NewAScanViewerView.xaml
    /// </summary>
    public partial class NewAScanViewerView : UserControl
    {
        public NewAScanViewerView()
        {
            InitializeComponent();
        }
    }
}
