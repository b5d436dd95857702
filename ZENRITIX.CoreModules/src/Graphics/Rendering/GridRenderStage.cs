/*
 * Declares the grid layout render stage, which is not a data stage and whose Render throws
 * NotSupportedException on each call.
 */
using ZENRITIX.CoreModules.Graphics.Overlays;
using ZENRITIX.Data;
using ZENRITIX.Framework.Graphics;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.Graphics.Rendering
{
    /// <summary>
    /// Layout render stage for grid
    /// </summary>
    public partial class GridRenderStage : ILayoutRenderStage
    {
        public bool IsDataStage => false;

        public void Render(LayoutRenderContext context)
        {
            throw new System.NotSupportedException();
        }
    }
}
