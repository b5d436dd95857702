/*
 * One step of a layout render pass. IsDataStage marks stages that draw scan data, and Render draws
 * into the shared context.
 */
namespace ZENRITIX.CoreModules.Graphics.Rendering
{
    /// <summary>
    /// Defines a crscan rendering stage
    /// </summary>
    public interface ILayoutRenderStage
    {
        /// <summary>
        /// Gets a value indicating whether this instance is data stage.
        /// </summary>
        bool IsDataStage { get; }

        void Render(LayoutRenderContext context);
    }
}
