/*
 * Forwards mouse down, up and move events from AScanRenderer to the matching commands on the
 * NewAScanViewerViewModel, passing the mouse event args as the command parameter. An event is
 * ignored when the DataContext is not that view model, or when the command is null or cannot
 * execute.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Tools
{
    /// <summary>
    /// Interaction logic for NewAScanViewerView.xaml
    /// </summary>
    public partial class NewAScanViewerView : UserControl
    {
        public NewAScanViewerView()
        {
            InitializeComponent();
            AScanRenderer.MouseDown += (s, e) => Execute(ViewModel?.MouseDownCommand, e);
            AScanRenderer.MouseUp += (s, e) => Execute(ViewModel?.MouseUpCommand, e);
            AScanRenderer.MouseMove += (s, e) => Execute(ViewModel?.MouseMoveCommand, e);
        }

        /// <summary>
        /// Read fresh on every event, so a DataContext change takes effect without re-subscribing
        /// the handlers.
        /// </summary>
        private ZENRITIX.CoreModules.ViewModels.Tools.NewAScanViewerViewModel ViewModel
        {
            get { return DataContext as ZENRITIX.CoreModules.ViewModels.Tools.NewAScanViewerViewModel; }
        }

        private static void Execute(System.Windows.Input.ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }
}
