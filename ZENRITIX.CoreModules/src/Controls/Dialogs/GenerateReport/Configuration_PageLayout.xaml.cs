/*
 * Code-behind for a report dialog page: it loads the page's XAML and can take its data context
 * when constructed.
 */
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Controls.Dialogs.GenerateReport
{
    /// <summary>
    /// Interaction logic for Configuration_PageLayout.xaml
    /// </summary>
    public partial class Configuration_PageLayout : UserControl
    {
        public Configuration_PageLayout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to this() so InitializeComponent runs before DataContext is set.
        /// </summary>
        public Configuration_PageLayout(object dataContext)
            : this()
        {
            this.DataContext = dataContext;
        }
    }
}
