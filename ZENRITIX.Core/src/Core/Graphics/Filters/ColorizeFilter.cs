/*
 * Applies a colour map to a rendered image on the GPU. Process binds the incoming render target
 * and a gradient lookup texture to a loaded effect, passes the gradient's range and bound values
 * to it, and draws a full-screen quad. The lookup texture is rebuilt from GradientData only when
 * that data supplies a different byte array, and the previous texture is disposed first.
 * LoadContent must run before Process, because Process uses the effect that LoadContent loads.
 */
using ZENRITIX.Core.Controls;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.Toolkit;
using SharpDX.Toolkit.Content;
using SharpDX.Toolkit.Graphics;
using Texture2D = SharpDX.Toolkit.Graphics.Texture2D;

namespace ZENRITIX.Core.Graphics.Filters
{
    public class ColorizeFilter: Filter
    {
        private Effect colorizeEffect;
        private SharpDX.Color backgroundColor;
        private GradientData gradientData;

        public ColorizeFilter()
        {
            // Components are floats from 0 to 1, so 0.8 gives an opaque light grey of about 204 on
            // the 0–255 scale.
            this.backgroundColor = new SharpDX.Color(0.8f, 0.8f, 0.8f, 1.0f);
        }

        public SharpDX.Color BackgroundColor
        {
            get
            {
                return this.backgroundColor;
            }
        }
        public GradientData GradientData
        {
            get
            {
                return this.gradientData;
            }
            set
            {
                this.gradientData = value;
            }
        }

        /// <summary>
        /// Returns a fresh filter with the default background, no gradient and no effect, so
        /// LoadContent must be called on it before it processes anything.
        /// </summary>
        public override Filter New()
        {
            return new ColorizeFilter();
        }

        public override void LoadContent(ContentManager contentManager)
        {
            this.colorizeEffect = contentManager.Load<Effect>(@"Effects\colorizefilter");
        }

        /// <summary>
        /// Holds the byte array the current texture was built from. It is compared by reference, so
        /// assigning a new array rebuilds the texture, while edits inside the same array do not.
        /// </summary>
        private byte[] activeGradientTextureData;
        private Texture2D activeGradientTexture;

       
        public override void Process(RenderTarget2D renderTarget)
        {
            this.GraphicsDevice.SetBlendState(this.GraphicsDevice.BlendStates.Default);
            this.GraphicsDevice.SetDepthStencilState(this.GraphicsDevice.DepthStencilStates.Default);
            this.GraphicsDevice.SetRasterizerState(this.GraphicsDevice.RasterizerStates.CullNone);
            
            // Update the gradient texture if necessary.
            if (this.gradientData != null && this.gradientData.TextureData != this.activeGradientTextureData)
            {
                // Record the gradient texture data.
                this.activeGradientTextureData = this.gradientData.TextureData;

                // Dispose of the gradient texture.
                if (this.activeGradientTexture != null)
                {
                    this.activeGradientTexture.Dispose();
                }

                // Builds a 2 by 1024 texture of 4-byte BGRA texels, so the data must hold 2 × 1024
                // × 4 = 8192 bytes. Immutable usage means the contents are set only at creation,
                // which is why a changed gradient gets a new texture rather than an update to this
                // one.
                this.activeGradientTexture = Texture2D.New(this.GraphicsDevice, 2, 1024, PixelFormat.B8G8R8A8.UNorm, this.activeGradientTextureData,
                      TextureFlags.ShaderResource, ResourceUsage.Immutable);
            }
            // The colour map is bound only when gradient data with texture bytes exists; otherwise
            // ColorMap is not set in this call.
            if (this.gradientData != null && this.gradientData.TextureData != null)
            {
                this.colorizeEffect.Parameters["ColorMap"].SetResource(this.activeGradientTexture);
                this.colorizeEffect.Parameters["ColorMapSampler"].SetResource(this.GraphicsDevice.SamplerStates.LinearClamp);
            }
            
            this.colorizeEffect.Parameters["Texture"].SetResource(renderTarget);
            // Point sampling reads source values without blending neighbours, while the colour map
            // uses linear sampling so it interpolates between gradient entries.
            this.colorizeEffect.Parameters["TextureSampler"].SetResource(this.GraphicsDevice.SamplerStates.PointClamp);
            if (this.gradientData != null)
            {
                // Values are narrowed to float for the shader, and all four are left unset in this
                // call when there is no gradient data.
                this.colorizeEffect.Parameters["RangeMin"].SetValue((float)this.gradientData.RangeMinimum);
                this.colorizeEffect.Parameters["RangeMax"].SetValue((float)this.gradientData.RangeMaximum);
                this.colorizeEffect.Parameters["LowerBound"].SetValue((float)this.gradientData.LowerBound);
                this.colorizeEffect.Parameters["UpperBound"].SetValue((float)this.gradientData.UpperBound);
            }

            // Set the effect technique passes.
            this.colorizeEffect.CurrentTechnique.Passes[0].Apply();
            // Draws a full-screen quad with the first pass applied, so every pixel of the source
            // is run through the colour map.
            this.GraphicsDevice.Quad.Draw();
        }

        protected override PixelFormat GetPixelFormat()
        {
            // Reports 8-bit unsigned normalised BGRA, the same format as the gradient texture.
            return PixelFormat.B8G8R8A8.UNorm;
        }
    }
}
