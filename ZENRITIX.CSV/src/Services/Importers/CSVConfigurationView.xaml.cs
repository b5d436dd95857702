/*
 * Code-behind for the CSV configuration control; it only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CSV.Services.Importers
{
    /// <summary>
    /// Interaction logic for CSVConfigurationView.xaml
    /// </summary>
    public partial class CSVConfigurationView : UserControl
    {
        public CSVConfigurationView()
        {
            InitializeComponent();
        }
    }
}
