using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Documents
{
    /// <summary>
    /// Interaction logic for DataRendererView.xaml
    /// </summary>
    public partial class DataRendererView : UserControl
    {
        public DataRendererView()
        {
            InitializeComponent();
        }
    }
}
