using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.PropertyGrid;
using ZENRITIX.CoreModules.ViewModels.Tools;

namespace ZENRITIX.CoreModules.Views.Tools
{
    /// <summary>
    /// Shows the selection's properties; each edit goes to the view model's PropertyChangedCommand.
    /// </summary>
    public partial class PropertyEditorView : UserControl
    {
        public PropertyEditorView()
        {
            InitializeComponent();
        }

        private void OnPropertyValueChanged(object sender, PropertyDataAccessorChangedRoutedEventArgs e)
        {
            var command = (DataContext as PropertyEditorViewModel)?.PropertyChangedCommand;
            if (command != null && command.CanExecute(e))
                command.Execute(e);
        }
    }
}
