/*
 * Base for interaction modes on the scan view. Every mouse and key hook, and Start, Finish and
 * Cancel, is an empty virtual, so a subclass overrides only the events it handles. The class keeps
 * the view model and offers helpers that capture or release the mouse on the event source.
 */
using ZENRITIX.CoreModules.ViewModels.Documents.ScanHome.UserActions;
using Milabex.WPF.Core;
using Milabex.WPF.XAML;
using System.Windows.Input;


namespace ZENRITIX.CoreModules.ViewModels.Documents.ScanHome.UserActions
{
    public class BaseScanUserAction : IUserAction
    {
        protected ScanHomeViewModel ViewModel { get; private set; }

        public BaseScanUserAction(ScanHomeViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public virtual void MouseDown(MouseButtonEventArgs args)
        {

        }

        public virtual void MouseUp(MouseButtonEventArgs args)
        {

        }

        public virtual void MouseWheel(MouseWheelEventArgs args)
        {

        }

        public virtual void MouseLeave(MouseEventArgs args)
        {

        }

        public virtual void MouseMove(MouseEventArgs args)
        {

        }

        public virtual void KeyStateChanged(Keystate keystate)
        {

        }

        public virtual void Start()
        {

        }

        public virtual void Finish()
        {

        }

        public virtual void Cancel()
        {

        }

        /// <summary>
        /// Sources that are not a UIElement are skipped. Capture keeps mouse events going to the
        /// element while the pointer is outside it.
        /// </summary>
        protected void CaptureMouse(object source)
        {
            var element = source as System.Windows.UIElement;

            if (element != null)
            {
                element.CaptureMouse();
            }
        }

        protected void ReleaseMouse(object source)
        {
            var element = source as System.Windows.UIElement;

            if (element != null)
            {
                element.ReleaseMouseCapture();
            }
        }
    }
}
