/*
 * Code-behind for the gradient-name dialog: InitializeComponent builds the XAML content, then the
 * Loaded handler focuses txtName so the name can be typed without clicking first.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for GradientNameDialogView.xaml
    /// </summary>
    public partial class GradientNameDialogView : UserControl
    {
        public GradientNameDialogView()
        {
            InitializeComponent();
            Loaded += GradientNameDialogView_Loaded;
        }

        void GradientNameDialogView_Loaded(object sender, RoutedEventArgs e)
        {
            txtName.Focus();
        }
    }
}
