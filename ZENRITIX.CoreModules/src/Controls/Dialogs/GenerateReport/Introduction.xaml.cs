/*
 * Code-behind for a report dialog page that loads its XAML and optionally takes a data context at
 * construction.
 */
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Controls.Dialogs.GenerateReport
{
    /// <summary>
    /// Interaction logic for Introduction.xaml
    /// </summary>
    public partial class Introduction : UserControl
    {
        public Introduction()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to this(), so the XAML is loaded before DataContext is assigned.
        /// </summary>
        public Introduction(object dataContext)
            : this()
        {
            this.DataContext = dataContext;
        }
    }
}
