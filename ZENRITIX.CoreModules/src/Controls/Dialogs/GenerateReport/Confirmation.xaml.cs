/*
 * Code-behind for a report dialog page that loads its XAML and optionally receives a data context
 * in the constructor.
 */
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Controls.Dialogs.GenerateReport
{
    /// <summary>
    /// Interaction logic for Confirmation.xaml
    /// </summary>
    public partial class Confirmation : UserControl
    {
        public Confirmation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Calls this() first, so the XAML is loaded before DataContext is set.
        /// </summary>
        public Confirmation(object dataContext)
            : this()
        {
            this.DataContext = dataContext;
        }
    }
}
