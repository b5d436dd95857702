using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Milabex.WPF.Core
{
    public static class MouseUtils
    {
        private static bool isBusy;

        /// <summary>
        /// Shows the wait cursor until the application is idle again.
        /// </summary>
        public static void SetBusyState()
        {
            if (isBusy)
                return;
            isBusy = true;
            Mouse.OverrideCursor = Cursors.Wait;
            var timer = new DispatcherTimer(TimeSpan.Zero, DispatcherPriority.ApplicationIdle, OnIdle, Dispatcher.CurrentDispatcher);
            timer.Start();
        }

        private static void OnIdle(object sender, EventArgs e)
        {
            ((DispatcherTimer)sender).Stop();
            isBusy = false;
            Mouse.OverrideCursor = null;
        }
    }
}
