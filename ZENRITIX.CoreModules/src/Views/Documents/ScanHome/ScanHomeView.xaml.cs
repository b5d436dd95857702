using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Milabex.WPF.XAML;
using ZENRITIX.CoreModules.ViewModels.Documents.ScanHome;

namespace ZENRITIX.CoreModules.Views.Documents.ScanHome
{
    /// <summary>
    /// The scan document: shows the view model's renderer and hands the mouse and key events
    /// of the surface to the view model's commands.
    /// </summary>
    public partial class ScanHomeView : UserControl
    {
        public ScanHomeView()
        {
            InitializeComponent();
            RenderHost.MouseDown += (s, e) => { Focus(); Execute(ViewModel?.MouseDownCommand, e); };
            RenderHost.MouseUp += (s, e) => Execute(ViewModel?.MouseUpCommand, e);
            RenderHost.MouseMove += (s, e) => Execute(ViewModel?.MouseMoveCommand, e);
            RenderHost.MouseLeave += (s, e) => Execute(ViewModel?.MouseLeaveCommand, e);
            RenderHost.MouseWheel += (s, e) => Execute(ViewModel?.MouseWheelCommand, e);
        }

        private ScanHomeViewModel ViewModel
        {
            get { return DataContext as ScanHomeViewModel; }
        }

        private static void Execute(ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }
}
