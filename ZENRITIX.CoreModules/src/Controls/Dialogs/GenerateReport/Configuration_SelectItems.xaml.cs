/*
 * Code-behind for the report dialog's item-selection page: it loads the XAML and can receive a
 * data context when built.
 */
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Controls.Dialogs.GenerateReport
{
    /// <summary>
    /// Interaction logic for Configuration_SelectItems.xaml
    /// </summary>
    public partial class Configuration_SelectItems : UserControl
    {
        public Configuration_SelectItems()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent runs first through this(), and only then is DataContext assigned.
        /// </summary>
        public Configuration_SelectItems(object dataContext)
            : this()
        {
            this.DataContext = dataContext;
        }
    }
}
