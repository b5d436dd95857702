/*
 * Input end of a connection: it holds at most one Connection, and raises SourceChanged when that
 * connection is set or cleared, so its element can recompute its types and output.
 */
using System;

namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    public class InputConnectorViewModel : ConnectorViewModel
    {
        private ConnectionViewModel connection;

        public InputConnectorViewModel(ElementViewModel element, string id, string name, ConnectionDataType dataType, bool affectsOutput, bool lockType)
            : base(element, name, dataType)
        {
            this.Id = id;
            this.AffectsOutput = affectsOutput;
            this.LockType = lockType;
        }

        /// <summary>
        /// Raised when the connection into this input changes.
        /// </summary>
        public event EventHandler SourceChanged;

        /// <summary>
        /// Gets the connector identifier.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Whether a change of this input changes the element's output.
        /// </summary>
        public bool AffectsOutput { get; private set; }

        /// <summary>
        /// Whether the data type is fixed: a connection of another type is refused.
        /// </summary>
        public bool LockType { get; private set; }

        public override ConnectorDirection ConnectorDirection
        {
            get { return ConnectorDirection.Input; }
        }

        /// <summary>
        /// Gets or sets the connection into this input.
        /// </summary>
        public ConnectionViewModel Connection
        {
            get { return connection; }
            set
            {
                if (Set(() => Connection, ref connection, value))
                    SourceChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
