using System.Windows;

namespace ZENRITIX.Core.Scripting
{
    /// <summary>
    /// Represents a scan group on a layout
    /// </summary>
    public interface IScanGroupScriptFacade
    {
        /// <summary>
        /// The name of the scan group
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Creates a scan on this group
        /// </summary>
        IScanScriptFacade CreateScan(string name, Size actualSize, Size dataSize);

        /// <summary>
        /// Creates a layer on this group
        /// </summary>
        /// <param name="name"></param>
        IScanGroupLayerScriptFacade CreateLayer(string name);
    }
}
