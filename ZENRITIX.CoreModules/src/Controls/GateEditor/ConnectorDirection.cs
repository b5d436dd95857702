/*
 * Tells input connectors from outputs; OutputConnectorViewModel always reports Output.
 */
namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    public enum ConnectorDirection
    {
        /// <summary>
        /// Input connector.
        /// </summary>
        Input = 0,

        /// <summary>
        /// Output connector.
        /// </summary>
        Output = 1
    }
}
