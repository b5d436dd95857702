/*
 * Declares the image layout render stage, which reports false for IsDataStage and throws
 * NotSupportedException from Render.
 */
using System.Windows;
using ZENRITIX.CoreModules.BLL;
using ZENRITIX.CoreModules.Graphics.DXF;
using ZENRITIX.CoreModules.Graphics.Scans;
using ZENRITIX.Core.Controls;
using ZENRITIX.Core.Data;
using ZENRITIX.Core.Graphics.Framework;
using ZENRITIX.Core.Services;
using ZENRITIX.Data;
using ZENRITIX.Data.EF;
using ZENRITIX.Framework.Graphics;
using ZENRITIX.Framework.Graphics.Surfaces;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.Graphics.Rendering
{
    /// <summary>
    /// Layout render stage for images
    /// </summary>
    public partial class ImageRenderStage : ILayoutRenderStage
    {
        public bool IsDataStage => false;

        /// <summary>
        /// The context, including its scans, shapes and view, is ignored, because the call throws
        /// before touching it.
        /// </summary>
        public void Render(LayoutRenderContext context)
        {
            throw new System.NotSupportedException();
        }
    }
}
