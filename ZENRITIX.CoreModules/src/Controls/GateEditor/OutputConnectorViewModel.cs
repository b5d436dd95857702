/*
 * Output end of a connection. Unlike an input, which holds a single Connection, it keeps a list,
 * so one result can feed several inputs. Its Id is the string that the diagram loader passes to
 * GetOutputConnector to find it.
 */
namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    public class OutputConnectorViewModel : ConnectorViewModel
    {
        /// <summary>
        /// Created once and exposed read-only, so callers can add or remove connections but cannot
        /// replace the list.
        /// </summary>
        private readonly BindableCollection<ConnectionViewModel> _connections;

        #region ---===| constructor |===---

        /// <summary>
        /// The name and data type go to the base connector; only the id is kept here.
        /// </summary>
        public OutputConnectorViewModel(ElementViewModel element, string id, string name, ConnectionDataType dataType) : base(element, name, dataType)
        {
            this.Id = id;
            this._connections = new BindableCollection<ConnectionViewModel>();
        }

        #endregion

        #region ---===| properties |===---

        /// <summary>
        /// Gets the connector identifier.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Gets the connector direction.
        /// </summary>
        public override ConnectorDirection ConnectorDirection
        {
            get { return ConnectorDirection.Output; }
        }

        /// <summary>
        /// Gets the connections.
        /// </summary>
        public IObservableCollection<ConnectionViewModel> Connections
        {
            get { return this._connections; }
        }

        #endregion
    }
}
