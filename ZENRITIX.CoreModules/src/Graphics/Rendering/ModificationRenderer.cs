/*
 * Draws modification shapes as textured quads into a render target. Each quad is scaled and placed
 * at the shape's world bounds and shaded with one of four single-channel float mask textures. The
 * constructor loads the effect, an additive blend state, a unit quad and the masks. Begin binds
 * the target, buffers and states, then stores and updates the camera that Draw reads, so Begin
 * must precede any Draw. Draw picks the blend state, IgnoreZero and the sign of the modifier from
 * the modification type, selects the mask and issues one indexed draw.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.Data;
using ZENRITIX.Data.EF;
using SharpDX;
using SharpDX.Toolkit.Content;
using SharpDX.Toolkit.Graphics;
using Milabex.Core;
using Milabex.Graphics.Cameras;
using System;
using System.Linq;
using System.Windows;
using Buffer = SharpDX.Toolkit.Graphics.Buffer;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Graphics.Rendering
{
    public class ModificationRenderer
    {
        private GraphicsDevice graphicsDevice;
        private ContentManager contentManager;

        /// <summary>
        /// Colour is summed as src*1 + dst*1, so a target of 3 and an output of 2 give 5. Both
        /// alpha factors are zero, so alpha is written as 0.
        /// </summary>
        private BlendState additiveBlendState;

        private Buffer<VertexPositionTexture> vertexBuffer;
        private Buffer<short> indexBuffer;
        private VertexInputLayout inputLayout;

        private Effect modificationEffect;

        private Milabex.Graphics.Cameras.OrthographicCamera camera;

        /// <summary>
        /// Four slots, filled using the mask type value minus one as the index.
        /// </summary>
        private Texture2D[] maskTextures = new Texture2D[4];

        public ModificationRenderer(GraphicsDevice graphicsDevice, ContentManager contentManager)
        {
            this.graphicsDevice = graphicsDevice;
            this.contentManager = contentManager;
            
            LoadEffect();
            CreateBlendStates();
            CreateBuffers();
            CreateTextures();
        }

        private void LoadEffect()
        {
            this.modificationEffect = contentManager.Load<Effect>(@"Effects\modification");
        }

        private void CreateBlendStates()
        {
            var blendDescription = new SharpDX.Direct3D11.RenderTargetBlendDescription();
            blendDescription.IsBlendEnabled = true;
            blendDescription.AlphaBlendOperation = SharpDX.Direct3D11.BlendOperation.Add;
            blendDescription.SourceAlphaBlend = SharpDX.Direct3D11.BlendOption.Zero;
            blendDescription.DestinationAlphaBlend = SharpDX.Direct3D11.BlendOption.Zero;
            blendDescription.BlendOperation = SharpDX.Direct3D11.BlendOperation.Add;
            blendDescription.SourceBlend = SharpDX.Direct3D11.BlendOption.One;
            blendDescription.DestinationBlend = SharpDX.Direct3D11.BlendOption.One;
            blendDescription.RenderTargetWriteMask = SharpDX.Direct3D11.ColorWriteMaskFlags.All;
            this.additiveBlendState = BlendState.New(graphicsDevice, blendDescription);
        }
        
        private void CreateBuffers()
        {
            // A 1 by 1 quad centred on the origin, so scaling it by the world width and height in
            // Draw gives a quad of exactly that size.
            var halfWidth = 0.5f;
            var halfHeight = 0.5f;

            var vertices = new VertexPositionTexture[]
            {
                new VertexPositionTexture(new Vector3(-halfWidth, halfHeight, 0f), new Vector2(0f, 0f)), // top left corner
                new VertexPositionTexture(new Vector3(halfWidth, halfHeight, 0f), new Vector2(1f, 0f)),  // top right corner
                new VertexPositionTexture(new Vector3(-halfWidth, -halfHeight, 0f), new Vector2(0f, 1f)), // bottom left corner
                new VertexPositionTexture(new Vector3(halfWidth, -halfHeight, 0f), new Vector2(1f, 1f)),  // bottom right corner
            };

            this.vertexBuffer = Buffer.Vertex.New(graphicsDevice, vertices);
            // Two triangles, 0-1-2 and 2-1-3, share the edge between vertices 1 and 2 and cover
            // the quad with six indices.
            this.indexBuffer = Buffer.Index.New(graphicsDevice, new short[] { 0, 1, 2, 2, 1, 3 });
            this.inputLayout = VertexInputLayout.FromBuffer(0, vertexBuffer);
        }

        private void CreateTextures()
        {
            CreateTexture(ZENRITIX.Data.Model.MaskType.GradientCircle, @"Masks\circle_gradient");
            CreateTexture(ZENRITIX.Data.Model.MaskType.SolidCircle, @"Masks\circle_solid");
            CreateTexture(ZENRITIX.Data.Model.MaskType.GradientRect, @"Masks\rect_gradient");
            CreateTexture(ZENRITIX.Data.Model.MaskType.SolidRect, @"Masks\rect_solid");
        }

        private void CreateTexture(ZENRITIX.Data.Model.MaskType maskType, string path)
        {
            // The mask type value is shifted down by one, so the value 1 fills slot 0. The index
            // has to stay within the four slots.
            var index = (int)maskType - 1;
            var tempTexture = contentManager.Load<Texture2D>(path);
            var textureData = tempTexture.GetData<Color>();
            // A single 32-bit float channel with one mip level, readable by shaders. The loaded
            // colour texture serves only as the source of the pixel data.
            this.maskTextures[index] = Texture2D.New(this.graphicsDevice, tempTexture.Width, tempTexture.Height, PixelFormat.R32.Float, TextureFlags.ShaderResource, 1, SharpDX.Direct3D11.ResourceUsage.Default);
            var floatOpacityArray = new float[textureData.Length];
            for (int i = 0; i < textureData.Length; i++)
            {
                // Only the red channel is kept, as an opacity in 0..1; for example, R = 128
                // becomes 128/255, about 0.502.
                floatOpacityArray[i] = (textureData[i].R / 255f);
            }
            this.maskTextures[index].SetData<float>(floatOpacityArray);
        }

        public void Begin(OrthographicCamera camera, RenderTarget2D renderTarget)
        {
            // Reset the render targets and states.
            this.graphicsDevice.SetRenderTargets(renderTarget);
            // Depth testing is off, so every quad draws even where quads overlap.
            this.graphicsDevice.SetDepthStencilState(this.graphicsDevice.DepthStencilStates.None, 0);
            this.graphicsDevice.SetVertexBuffer(this.vertexBuffer);
            // false selects 16-bit indices, matching the short index buffer.
            this.graphicsDevice.SetIndexBuffer(this.indexBuffer, false, 0);
            this.graphicsDevice.SetVertexInputLayout(inputLayout);
            this.graphicsDevice.SetRasterizerState(this.graphicsDevice.RasterizerStates.CullNone);

            // Hard coded sampler state when working with masks.
            this.modificationEffect.Parameters["MaskSampler"].SetResource(this.graphicsDevice.SamplerStates.PointClamp);

            // Update the camera transform.
            this.camera = camera;
            // Draw multiplies by camera.View and camera.Projection, so they are refreshed here
            // before any Draw.
            this.camera.Update();
        }

        public void End()
        {
        }

        public void Draw(ModificationShape modificationShape, View view, Matrix globalTransform, Point displayCenter, double displayZoom, float dataModifier)
        {
            // Calculate the world position and dimensions of the modification.
            var worldBounds = modificationShape.WorldBounds;
            var recipZoom = (float)(1.0 / displayZoom);
            var size = new Vector3((float)worldBounds.Width, (float)worldBounds.Height, 1);
            var worldPosition = worldBounds.GetCenter();
            var translation = new Vector3((float)worldPosition.X, (float)worldPosition.Y, 0);

            // Calculate matrices.
            var rotation = Matrix.Identity;
            // Moves the display centre to the origin, negating Y the opposite way to X, then
            // scales by 1/zoom. For example, centre (100, 50) with zoom 2 maps world X 120 to (120
            // - 100) * 0.5 = 10. The zero Z scale flattens depth.
            var displayToScreenTransform = Matrix.Translation((float)-displayCenter.X, (float)+displayCenter.Y, 0) * Matrix.Scaling(recipZoom, recipZoom, 0);
            // Applied left to right to the unit quad: scale to world size, identity rotation, move
            // to the world centre, then the display transform, camera view and projection.
            var worldViewProj = Matrix.Scaling(size) * rotation * Matrix.Translation(translation) * displayToScreenTransform * this.camera.View * this.camera.Projection;

            // Setup blend mode dependent state.
            switch ((ZENRITIX.Data.Model.ModificationType)modificationShape.Modification.ModificationType)
            {
                case ZENRITIX.Data.Model.ModificationType.Add:
                    this.graphicsDevice.SetBlendState(additiveBlendState);
                    this.modificationEffect.Parameters["IgnoreZero"].SetValue(0f);
                    break;

                case ZENRITIX.Data.Model.ModificationType.Subtract:
                    this.graphicsDevice.SetBlendState(additiveBlendState);
                    this.modificationEffect.Parameters["IgnoreZero"].SetValue(0f);
                    // Subtract reuses additive blending with the modifier negated, so 0.5 becomes
                    // -0.5 and the output is summed onto the target as a negative.
                    dataModifier = -dataModifier;
                    break;

                case ZENRITIX.Data.Model.ModificationType.Set:
                    this.modificationEffect.Parameters["IgnoreZero"].SetValue(1f);
                    // Set uses the default blend state rather than the additive one, and it is the
                    // only case that sets IgnoreZero to 1.
                    this.graphicsDevice.SetBlendState(graphicsDevice.BlendStates.Default);
                    break;

                // Any other type leaves the blend state and IgnoreZero as the previous Draw or the
                // caller set them.
                default:
                    break;
            }

            // Calculate the texture index from the mask type.
            int index = modificationShape.Modification.MaskType - 1;
            // A mask type of 0 or below falls back to slot 0, the same mask as the value 1.
            if (index < 0)
                index = 0;

            // Set effect paramters.
            modificationEffect.Parameters["WorldViewProj"].SetValue(worldViewProj);
            modificationEffect.Parameters["DataModifier"].SetValue(dataModifier);
            modificationEffect.Parameters["Mask"].SetResource(this.maskTextures[index]);
            modificationEffect.Parameters["Intensity"].SetValue((float)modificationShape.Modification.Intensity);
            modificationEffect.Parameters["Offset"].SetValue((float)modificationShape.Modification.Offset);

            // Draw the shape.
            modificationEffect.CurrentTechnique.Passes[0].Apply();
            // Draws all six indices, which make up the two triangles of the quad.
            graphicsDevice.DrawIndexed(PrimitiveType.TriangleList, indexBuffer.ElementCount);
            
        }
    }
}
