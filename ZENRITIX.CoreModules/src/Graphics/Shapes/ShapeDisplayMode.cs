/*
 * Two display modes for shapes: per view or global.
 */
namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    /// <summary>
    /// Defines the display mode
    /// </summary>
    public enum ShapeDisplayMode
    {
        View = 0,

        Global = 1
    }
}
