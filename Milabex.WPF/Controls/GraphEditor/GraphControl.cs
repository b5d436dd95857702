using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Milabex.WPF.Controls.GraphEditor
{
    /// <summary>
    /// A node-graph editor: the items (nodes) lie on a canvas at their X, Y and can be selected; the connections
    /// of ConnectionsSource are drawn under them with ConnectionTemplate. Connectors inside the node templates
    /// (<see cref="GraphConnector"/>) start connection drags, which the control reports through its routed events.
    /// </summary>
    public class GraphControl : ListBox
    {
        public static readonly RoutedEvent ConnectionDragStartedEvent = EventManager.RegisterRoutedEvent(
            "ConnectionDragStarted", RoutingStrategy.Bubble, typeof(ConnectionDragStartedEventHandler), typeof(GraphControl));
        public static readonly RoutedEvent ConnectionDraggingEvent = EventManager.RegisterRoutedEvent(
            "ConnectionDragging", RoutingStrategy.Bubble, typeof(ConnectionDraggingEventHandler), typeof(GraphControl));
        public static readonly RoutedEvent ConnectionDragCompletedEvent = EventManager.RegisterRoutedEvent(
            "ConnectionDragCompleted", RoutingStrategy.Bubble, typeof(ConnectionDragCompletedEventHandler), typeof(GraphControl));
        public static readonly RoutedEvent ConnectorClickedEvent = EventManager.RegisterRoutedEvent(
            "ConnectorClicked", RoutingStrategy.Bubble, typeof(ConnectorClickedEventHandler), typeof(GraphControl));

        public static readonly DependencyProperty ConnectionsSourceProperty = DependencyProperty.Register(
            "ConnectionsSource", typeof(IEnumerable), typeof(GraphControl));
        public static readonly DependencyProperty ConnectionTemplateProperty = DependencyProperty.Register(
            "ConnectionTemplate", typeof(DataTemplate), typeof(GraphControl));

        public GraphControl()
        {
            SelectionMode = SelectionMode.Extended;
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Canvas)));

            var itemStyle = new Style(typeof(ListBoxItem));
            itemStyle.Setters.Add(new Setter(Canvas.LeftProperty, new Binding("X")));
            itemStyle.Setters.Add(new Setter(Canvas.TopProperty, new Binding("Y")));
            ItemContainerStyle = itemStyle;

            var connections = new FrameworkElementFactory(typeof(ItemsControl));
            connections.SetValue(ItemsControl.ItemsPanelProperty, new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Canvas))));
            connections.SetValue(ItemsControl.ItemsSourceProperty, new TemplateBindingExtension(ConnectionsSourceProperty));
            connections.SetValue(ItemsControl.ItemTemplateProperty, new TemplateBindingExtension(ConnectionTemplateProperty));
            var layers = new FrameworkElementFactory(typeof(Grid));
            layers.SetValue(Panel.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            layers.AppendChild(connections);
            layers.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            Template = new ControlTemplate(typeof(GraphControl)) { VisualTree = layers };
        }

        public DataTemplate ConnectionTemplate
        {
            get { return (DataTemplate)GetValue(ConnectionTemplateProperty); }
            set { SetValue(ConnectionTemplateProperty, value); }
        }

        public IEnumerable ConnectionsSource
        {
            get { return (IEnumerable)GetValue(ConnectionsSourceProperty); }
            set { SetValue(ConnectionsSourceProperty, value); }
        }

        public event ConnectionDragStartedEventHandler ConnectionDragStarted
        {
            add { AddHandler(ConnectionDragStartedEvent, value); }
            remove { RemoveHandler(ConnectionDragStartedEvent, value); }
        }

        public event ConnectionDraggingEventHandler ConnectionDragging
        {
            add { AddHandler(ConnectionDraggingEvent, value); }
            remove { RemoveHandler(ConnectionDraggingEvent, value); }
        }

        public event ConnectionDragCompletedEventHandler ConnectionDragCompleted
        {
            add { AddHandler(ConnectionDragCompletedEvent, value); }
            remove { RemoveHandler(ConnectionDragCompletedEvent, value); }
        }

        public event ConnectorClickedEventHandler ConnectorClicked
        {
            add { AddHandler(ConnectorClickedEvent, value); }
            remove { RemoveHandler(ConnectorClickedEvent, value); }
        }
    }

    /// <summary>
    /// A connector of a node: clicking raises ConnectorClicked, dragging from it raises the connection drag events.
    /// </summary>
    public class GraphConnector : ContentControl
    {
        private bool dragging;
        private Point mouseDownPoint;
        private object connection;

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            RaiseEvent(new ConnectorClickedEventArgs(GraphControl.ConnectorClickedEvent, this, this));
            mouseDownPoint = e.GetPosition(this);
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!IsMouseCaptured)
                return;

            if (!dragging)
            {
                Vector moved = e.GetPosition(this) - mouseDownPoint;
                if (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                    return;

                var started = new ConnectionDragStartedEventArgs(GraphControl.ConnectionDragStartedEvent, this, this);
                RaiseEvent(started);
                connection = started.Connection;
                dragging = connection != null;
                if (!dragging)
                    ReleaseMouseCapture();
            }
            else
            {
                RaiseEvent(new ConnectionDraggingEventArgs(GraphControl.ConnectionDraggingEvent, this, this, connection));
            }
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (dragging)
            {
                dragging = false;
                RaiseEvent(new ConnectionDragCompletedEventArgs(GraphControl.ConnectionDragCompletedEvent, this, this, connection));
                connection = null;
            }
            if (IsMouseCaptured)
                ReleaseMouseCapture();
            e.Handled = true;
        }
    }
}
