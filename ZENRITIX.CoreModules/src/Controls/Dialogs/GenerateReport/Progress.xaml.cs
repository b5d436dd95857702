/*
 * Code-behind for a report dialog page: it loads its XAML and may take a data context in the
 * constructor.
 */
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Controls.Dialogs.GenerateReport
{
    /// <summary>
    /// Interaction logic for Progress.xaml
    /// </summary>
    public partial class Progress : UserControl
    {
        public Progress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs InitializeComponent via this() before DataContext is set.
        /// </summary>
        public Progress(object dataContext)
            : this()
        {
            this.DataContext = dataContext;
        }
    }
}
