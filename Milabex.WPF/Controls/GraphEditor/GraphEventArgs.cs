using System.Windows;

namespace Milabex.WPF.Controls.GraphEditor
{
    /// <summary>
    /// A connection drag from a connector of the graph: SourceConnector is the connector element,
    /// Connection the object that the handler of ConnectionDragStarted created for the drag.
    /// </summary>
    public class ConnectionDragEventArgs : RoutedEventArgs
    {
        public ConnectionDragEventArgs(RoutedEvent routedEvent, object source, object sourceConnector, object connection)
            : base(routedEvent, source)
        {
            SourceConnector = sourceConnector;
            Connection = connection;
        }

        public object SourceConnector { get; private set; }

        public object Connection { get; protected set; }
    }

    public class ConnectionDragStartedEventArgs : ConnectionDragEventArgs
    {
        public ConnectionDragStartedEventArgs(RoutedEvent routedEvent, object source, object sourceConnector)
            : base(routedEvent, source, sourceConnector, null)
        {
        }

        /// <summary>Set by the handler: the new connection that follows the mouse.</summary>
        public new object Connection
        {
            get { return base.Connection; }
            set { base.Connection = value; }
        }
    }

    public class ConnectionDraggingEventArgs : ConnectionDragEventArgs
    {
        public ConnectionDraggingEventArgs(RoutedEvent routedEvent, object source, object sourceConnector, object connection)
            : base(routedEvent, source, sourceConnector, connection)
        {
        }
    }

    public class ConnectionDragCompletedEventArgs : ConnectionDragEventArgs
    {
        public ConnectionDragCompletedEventArgs(RoutedEvent routedEvent, object source, object sourceConnector, object connection)
            : base(routedEvent, source, sourceConnector, connection)
        {
        }
    }

    public class ConnectorClickedEventArgs : RoutedEventArgs
    {
        public ConnectorClickedEventArgs(RoutedEvent routedEvent, object source, object connector)
            : base(routedEvent, source)
        {
            Connector = connector;
        }

        /// <summary>The connector element that was clicked.</summary>
        public object Connector { get; private set; }
    }

    public delegate void ConnectionDragStartedEventHandler(object sender, ConnectionDragStartedEventArgs e);
    public delegate void ConnectionDraggingEventHandler(object sender, ConnectionDraggingEventArgs e);
    public delegate void ConnectionDragCompletedEventHandler(object sender, ConnectionDragCompletedEventArgs e);
    public delegate void ConnectorClickedEventHandler(object sender, ConnectorClickedEventArgs e);
}
