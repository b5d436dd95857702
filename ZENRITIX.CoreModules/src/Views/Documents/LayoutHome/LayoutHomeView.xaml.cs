using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Milabex.WPF.XAML;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;

namespace ZENRITIX.CoreModules.Views.Documents.LayoutHome
{
    /// <summary>
    /// The layout document: shows the view model's renderer and hands the mouse and key events
    /// of the surface to the view model's commands.
    /// </summary>
    public partial class LayoutHomeView : UserControl
    {
        public LayoutHomeView()
        {
            InitializeComponent();
            RenderHost.MouseDown += (s, e) => { Focus(); Execute(ViewModel?.MouseDownCommand, e); };
            RenderHost.MouseUp += (s, e) => Execute(ViewModel?.MouseUpCommand, e);
            RenderHost.MouseMove += (s, e) => Execute(ViewModel?.MouseMoveCommand, e);
            RenderHost.MouseLeave += (s, e) => Execute(ViewModel?.MouseLeaveCommand, e);
            RenderHost.MouseWheel += (s, e) => Execute(ViewModel?.MouseWheelCommand, e);
            RenderHost.MouseEnter += (s, e) => Execute(ViewModel?.MouseEnterCommand, e);
            KeyDown += (s, e) => Execute(ViewModel?.KeyStateChangedCommand, new Keystate(e.Key, true));
            KeyUp += (s, e) => Execute(ViewModel?.KeyStateChangedCommand, new Keystate(e.Key, false));
        }

        private LayoutHomeViewModel ViewModel
        {
            get { return DataContext as LayoutHomeViewModel; }
        }

        private static void Execute(ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }
}
