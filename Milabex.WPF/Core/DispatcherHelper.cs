using System.Windows.Threading;

namespace Milabex.WPF.Core
{
    public static class DispatcherHelper
    {
        /// <summary>
        /// Processes the pending work of the current dispatcher (down to background priority) before returning.
        /// </summary>
        public static void DoEvents()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(f =>
            {
                ((DispatcherFrame)f).Continue = false;
                return null;
            }), frame);
            Dispatcher.PushFrame(frame);
        }
    }
}
