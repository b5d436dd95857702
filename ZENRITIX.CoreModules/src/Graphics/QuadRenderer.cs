using SharpDX.Toolkit.Content;
using SharpDX.Toolkit.Graphics;

namespace ZENRITIX.Core.Graphics.Framework
{
    /// <summary>
    /// Draws a texture over the whole of the current render target, through the quad effect.
    /// </summary>
    public class QuadRenderer
    {
        private readonly GraphicsDevice graphicsDevice;
        private readonly Effect quadEffect;

        public QuadRenderer(GraphicsDevice graphicsDevice, ContentManager contentManager)
        {
            this.graphicsDevice = graphicsDevice;
            quadEffect = contentManager.Load<Effect>(@"Effects\quad");
        }

        public void Draw(Texture2D texture)
        {
            if (texture == null)
                return;
            quadEffect.Parameters["Texture"].SetResource(texture);
            quadEffect.CurrentTechnique.Passes[0].Apply();
            graphicsDevice.Quad.Draw();
        }
    }
}
