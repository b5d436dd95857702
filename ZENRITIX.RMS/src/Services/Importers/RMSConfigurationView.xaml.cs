/*
 * Code-behind for the RMS import options panel; it does nothing except load its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.RMS.Services.Importers
{
    /// <summary>
    /// Interaction logic for RMSConfigurationView.xaml
    /// </summary>
    public partial class RMSConfigurationView : UserControl
    {
        public RMSConfigurationView()
        {
            InitializeComponent();
        }
    }
}
