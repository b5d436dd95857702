using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Tools
{
    /// <summary>
    /// Interaction logic for ItemPropertiesView.xaml
    /// </summary>
    public partial class ItemPropertiesView : UserControl
    {
        public ItemPropertiesView()
        {
            InitializeComponent();
        }
    }
}
