/*
 * Code-behind for a dialog view that moves keyboard focus into the txtNotes control once the view
 * has loaded.
 */
using System.Windows;
using System.Windows.Controls;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.ViewModels.Dialogs;
using Milabex.Core.Common;
using Milabex.WPF.Common;
using Milabex.WPF.Theming;
using System.Windows.Threading;

namespace ZENRITIX.CoreModules.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for AddAScanMarkerDialogView.xaml
    /// </summary>
    public partial class AddAScanMarkerDialogView : UserControl
    {
        public AddAScanMarkerDialogView()
        {
            InitializeComponent();

            Loaded += AddAScanMarkerDialogView_Loaded;
        }

        /// <summary>
        /// Focus is set here rather than in the constructor because the control is not yet part of
        /// a visual tree when the constructor runs.
        /// </summary>
        private void AddAScanMarkerDialogView_Loaded(object sender, RoutedEventArgs e)
        {
            txtNotes.Focus();
        }
    }
}
