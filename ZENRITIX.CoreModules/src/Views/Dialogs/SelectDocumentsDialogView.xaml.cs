/*
 * Code-behind for the select-documents dialog view; it only builds the content defined in its
 * XAML.
 */
namespace ZENRITIX.CoreModules.Views.Dialogs
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SelectDocumentsDialogView.xaml
    /// </summary>
    public partial class SelectDocumentsDialogView : UserControl
    {
        public SelectDocumentsDialogView()
        {
            this.InitializeComponent();
        }
    }
}
