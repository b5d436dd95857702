/*
 * Code-behind for a dialog view that only builds its XAML-defined content and has no logic of its
 * own.
 */
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for AddAttachmentDialogView.xaml
    /// </summary>
    public partial class AddAttachmentDialogView : UserControl
    {
        public AddAttachmentDialogView()
        {
            InitializeComponent();
        }
    }
}
