using ZENRITIX.Core.ViewModels;
using Milabex.Core;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Interop;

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

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(OnWindowMessage);
        }

        /// <summary>
        /// The title bar's close, Alt+F4 and the system menu's Close end as the dialog's own close does: they press
        /// its cancel button (Close, Cancel), and do nothing where that is missing or disabled. So the licence
        /// manager closed without a licence still ends the program.
        /// </summary>
        private IntPtr OnWindowMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_SYSCOMMAND = 0x0112, SC_CLOSE = 0xF060;
            if (msg == WM_SYSCOMMAND && (wParam.ToInt64() & 0xFFF0) == SC_CLOSE)
            {
                handled = true;
                var cancelButton = this.GetVisualDescendents<Button>().FirstOrDefault(button => button.IsCancel);
                if (cancelButton != null && cancelButton.IsEnabled)
                    ((IInvokeProvider)new ButtonAutomationPeer(cancelButton)).Invoke();
            }
            return IntPtr.Zero;
        }
    }
}
