using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.Views.Tools
{
    /// <summary>
    /// Interaction logic for LocationExplorerView.xaml
    /// </summary>
    public partial class LocationExplorerView : UserControl
    {
        public LocationExplorerView()
        {
            InitializeComponent();
        }        

        /// <summary>
        /// A double click opens the node: it runs the node's View...Command (view a layout, scan, inspection or location)
        /// or, for a document, its OpenDocumentCommand.
        /// </summary>
        private void OnTreeDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            object node = ExplorerTree.SelectedItem;
            if (node == null)
                return;
            var property = node.GetType().GetProperties().FirstOrDefault(p => typeof(System.Windows.Input.ICommand).IsAssignableFrom(p.PropertyType)
                && ((p.Name.StartsWith("View") && p.Name.EndsWith("Command")) || p.Name == "OpenDocumentCommand"));
            var command = property?.GetValue(node) as System.Windows.Input.ICommand;
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
                e.Handled = true;
            }
        }
    }
}
