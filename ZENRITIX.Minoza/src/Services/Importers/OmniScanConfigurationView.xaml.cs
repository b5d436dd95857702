/*
 * Code-behind for the OmniScan configuration user control; it only loads the layout defined in
 * XAML.
 */
using System.Windows.Controls;

namespace ZENRITIX.Minoza.Services.Importers
{
    /// <summary>
    /// Interaction logic for OmniScanConfigurationView.xaml
    /// </summary>
    public partial class OmniScanConfigurationView : UserControl
    {
        public OmniScanConfigurationView()
        {
            InitializeComponent();
        }
    }
}
