using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views
{
    /// <summary>
    /// Interaction logic for BScanViewerView.xaml
    /// </summary>
    public partial class BScanViewerView : UserControl
    {
        public BScanViewerView()
        {
            InitializeComponent();
        }
    }
}
