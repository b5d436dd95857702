using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for ConfigurationDialogView.xaml
    /// </summary>
    public partial class ConfigurationDialogView : UserControl
    {
        public ConfigurationDialogView()
        {
            InitializeComponent();
        }
    }
}
