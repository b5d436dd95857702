/*
 * Code-behind for a report dialog page that loads its XAML and can be handed a data context on
 * creation.
 */
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Controls.Dialogs.GenerateReport
{
    /// <summary>
    /// Interaction logic for Results.xaml
    /// </summary>
    public partial class Results : UserControl
    {
        public Results()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to this() so the XAML loads before DataContext is assigned.
        /// </summary>
        public Results(object dataContext)
            : this()
        {
            this.DataContext = dataContext;
        }
    }
}
