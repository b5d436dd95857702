/*
 * Code-behind for the move-item dialog: builds the XAML content and subscribes
 * MoveItemDialogView_Loaded, whose body is empty, so this code sets no initial focus.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for MoveItemDialogView.xaml
    /// </summary>
    public partial class MoveItemDialogView : UserControl
    {
        public MoveItemDialogView()
        {
            InitializeComponent();
            this.Loaded += MoveItemDialogView_Loaded;
        }

        void MoveItemDialogView_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
