using System.Windows.Input;
using Milabex.WPF.XAML;

namespace Milabex.WPF.Core
{
    /// <summary>
    /// An interactive tool of a document (select, drag, draw...) that receives the document's mouse and key input.
    /// </summary>
    public interface IUserAction
    {
        void Start();
        void Cancel();
        void MouseDown(MouseButtonEventArgs args);
        void MouseUp(MouseButtonEventArgs args);
        void MouseMove(MouseEventArgs args);
        void MouseLeave(MouseEventArgs args);
        void MouseWheel(MouseWheelEventArgs args);
        void KeyStateChanged(Keystate keystate);
    }
}
