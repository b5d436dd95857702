/*
 * Declares the modification layout render stage, which reports itself as a data stage.
 */
using System.Windows;
using ZENRITIX.CoreModules.BLL;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.Data.Services;
using ZENRITIX.Framework.Graphics;
using ZENRITIX.Framework.Graphics.Surfaces;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.Graphics.Rendering
{
    /// <summary>
    /// Layout render stage for modifications
    /// </summary>
    public partial class ModificationRenderStage : ILayoutRenderStage
    {
        /// <summary>
        /// Among the stages shown here, only this one returns true.
        /// </summary>
        public bool IsDataStage => true;

        /// <summary>
        /// Render still throws NotSupportedException on each call.
        /// </summary>
        public void Render(LayoutRenderContext context)
        {
            throw new System.NotSupportedException();
        }
    }
}
