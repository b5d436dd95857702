using System.Windows;

namespace ZENRITIX.Core.Scripting
{
    /// <summary>
    /// Represents a modification on a layout
    /// </summary>
    public interface IModificationScriptFacade
    {
        /// <summary>
        /// The name of the instance
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Retrieves the measurements for this instance
        /// </summary>
        /// <returns></returns>
        float[] GetMeasurements();

        void SetMask(float[] maskData);

        Rect Bounds { get; set; }

        ILayoutScriptFacade Layout { get; }
    }
}
