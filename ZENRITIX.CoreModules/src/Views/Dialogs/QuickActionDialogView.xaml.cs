/*
 * Code-behind for the quick-action dialog: focuses CommandText on load and watches its keys so
 * that Return commits the typed text to the bound source and Escape clears it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ZENRITIX.CoreModules.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for QuickActionDialogView.xaml
    /// </summary>
    public partial class QuickActionDialogView : UserControl
    {
        public QuickActionDialogView()
        {
            InitializeComponent();
            this.Loaded += QuickActionDialogView_Loaded;
            // PreviewKeyDown is a tunnelling event, so this handler runs before the TextBox itself
            // handles the key.
            CommandText.PreviewKeyDown += CommandText_PreviewKeyDown;
        }
        /// <summary>
        /// A TextBox.Text binding updates its source on focus loss by default, so Return forces an
        /// immediate UpdateSource. Escape empties the box and pushes the empty string. e.Handled is
        /// not set, so the key still reaches later handlers.
        /// </summary>
        void CommandText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //added this so the ENTER key updates the ViewModel.

            if (e.Key == Key.Return)
            {
                TextBox txtBox = (TextBox)sender;
                BindingExpression bindingExpr = txtBox.GetBindingExpression(TextBox.TextProperty);
                if (bindingExpr != null)
                {
                    bindingExpr.UpdateSource();
                }
            }

            if (e.Key == Key.Escape)
            {
                TextBox txtBox = (TextBox)sender;
                txtBox.Text = "";
                BindingExpression bindingExpr = txtBox.GetBindingExpression(TextBox.TextProperty);
                if (bindingExpr != null)
                {
                    bindingExpr.UpdateSource();
                }
            }

        }
        void QuickActionDialogView_Loaded(object sender, RoutedEventArgs e)
        {
            CommandText.Focus();
        }
    }
}
