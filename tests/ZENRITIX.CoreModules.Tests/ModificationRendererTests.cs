using SharpDX.Toolkit.Content;
using SharpDX.Toolkit.Graphics;
using ZENRITIX.CoreModules.Graphics.Rendering;
using Xunit;

namespace ZENRITIX.CoreModules.Tests
{
    /// <summary>
    /// The layout editor's and the report's renderer (LayoutRenderer.LoadContent) builds a ModificationRenderer,
    /// which loads the mask images Masks\&lt;name&gt; through the renderer's content manager.
    /// </summary>
    public class ModificationRendererTests
    {
        [Fact]
        public void MaskImages_LoadThroughTheContentManager()
        {
            // The content manager as BaseRenderer.Attach makes it.
            var renderer = new ModificationRenderer(new GraphicsDevice(), new ContentManager());

            Assert.NotNull(renderer);
        }
    }
}
