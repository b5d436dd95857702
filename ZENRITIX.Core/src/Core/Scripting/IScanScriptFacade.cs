using System.Windows;

namespace ZENRITIX.Core.Scripting
{
    /// <summary>
    /// Represents a scan on a scan group
    /// </summary>
    public interface IScanScriptFacade
    {
        /// <summary>
        /// Gets or sets the name of the instance
        /// </summary>
        string Name { get; set; }

        void SetData(IScanGroupLayerScriptFacade scanGroupLayerScriptFacade, float[] data);

        /// <summary>
        /// Gets the bounds of this instance
        /// </summary>
        Rect Bounds { get; }

        /// <summary>
        /// Gets the real size of this instance
        /// </summary>
        Size Size { get; }

        /// <summary>
        /// Gets the size of the measurement data contained in this instance
        /// </summary>
        Size DataSize { get; }

        /// <summary>
        /// Gets or sets the position on the layout of the center of this instance
        /// </summary>
        Point Position { get; set; }

        /// <summary>
        /// CAUTION: Setting this value will change all other properties on this interface to ensure consistant values
        /// Gets or sets the rotation of this instance
        /// </summary>
        double Rotation { get; set; }
    }
}
