using ZENRITIX.Core.ViewModels;
using Milabex.Core;
using System.Windows;
using System.Windows.Controls;

namespace Milabex.WPF.Views
{
    /// <summary>
    /// Interaction logic for DialogHost.xaml
    /// </summary>
    public partial class DialogHost : Window
    {
        Window parentWindow;
        public DialogHost()
        {
            InitializeComponent();
            Loaded += DialogHost_Loaded;
        }

        public bool? ShowDialog(Window parentWindow, DialogViewModel dialogViewModel)
        {
            this.parentWindow = parentWindow;
            this.CenterOnWindow(parentWindow);
            this.ShowDialog();
            return dialogViewModel.DialogResult;
        }

        private void DialogHost_Loaded(object sender, RoutedEventArgs e)
        {
            Left = parentWindow.Left + (parentWindow.Width - ActualWidth) / 2;
            Top = parentWindow.Top + (parentWindow.Height - ActualHeight) / 2;
        }
    }
}
