/*
 * Code-behind that forwards graph-control events to the GateEditorViewModel held in DataContext.
 * It turns connector controls into their ConnectorViewModel data contexts and reads mouse
 * positions relative to GraphControl. During a connection drag, the connection returned at drag
 * start is stored in the event args. The control then hands it back to the dragging and completed
 * handlers, and the view model tracks the connection through those three calls. The wheel,
 * drag-enter, drop and mouse-down handlers do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Milabex.WPF.Controls.GraphEditor;
using Milabex.WPF.DragDrop;
using Milabex.WPF.Services;
using Milabex.WPF.Core;

namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    /// <summary>
    /// Interaction logic for GateEditor.xaml
    /// </summary>
    public partial class GateEditor : UserControl
    {
        /// <summary>
        /// Casts DataContext on each access, so a DataContext of another type makes every handler
        /// throw.
        /// </summary>
        private GateEditorViewModel ViewModel => (GateEditorViewModel)this.DataContext;

        private Point _originalContentMouseDownPoint;

        public GateEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The preview event runs before the graph's own click handling, so SelectedConnector is
        /// cleared first and OnConnectorClicked can then set it again when an input connector was
        /// clicked. The control also takes keyboard focus.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            ViewModel.SelectedConnector = null;
            this.Focus();
            base.OnPreviewMouseDown(e);
        }

        private void OnConnectorClicked(object sender, ConnectorClickedEventArgs e)
        {
            ViewModel.OnConnectorClicked(e);
        }

        private void OnGraphControlMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        private void OnGraphControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.OnSelectionChanged();
        }

        private void OnGraphControlConnectionDragStarted(object sender, ConnectionDragStartedEventArgs e)
        {
            // Expects the source connector to be a FrameworkElement whose DataContext is a
            // ConnectorViewModel; otherwise the cast throws.
            var sourceElementDataContext = (ConnectorViewModel)((FrameworkElement)(e as ConnectionDragStartedEventArgs).SourceConnector).DataContext;
            var mousePos = Mouse.GetPosition(GraphControl);
            var connection = ViewModel.OnConnectionDragStarted(sourceElementDataContext, mousePos);
            // Stores the view-model connection in the args so later drag events carry it back; it
            // is null when the drag began on an input connector.
            e.Connection = connection;
        }

        private void OnGraphControlConnectionDragging(object sender, ConnectionDraggingEventArgs e)
        {
            var mousePos = Mouse.GetPosition(GraphControl);
            var connection = (ConnectionViewModel)e.Connection;
            ViewModel.OnConnectionDragging(mousePos, connection);
        }

        private void OnGraphControlConnectionDragCompleted(object sender, ConnectionDragCompletedEventArgs e)
        {
            // All three drag handlers measure the mouse against GraphControl, so the view model
            // compares points in one coordinate space.
            var mousePos = Mouse.GetPosition(GraphControl);
            var sourceElementDataContext = (ConnectorViewModel)((FrameworkElement)(e as ConnectionDragEventArgs).SourceConnector).DataContext;
            var connection = (ConnectionViewModel)e.Connection;
            ViewModel.OnConnectionDragCompleted(mousePos, connection, sourceElementDataContext);
        }

        private void OnGraphControlDragEnter(object sender, DragEventArgs e)
        {

        }

        private void OnGraphControlDrop(object sender, DragEventArgs e)
        {
        }

        private void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }
    }
}
