/*
 * Draws scan images as textured quads on a Direct3D device, through one effect loaded when the
 * compositor is built. Begin sets the device state that every Draw overload relies on: no depth
 * test, the base class's vertex and index buffers, a viewport of Width by Height,
 * non-premultiplied blending, a linear clamped sampler and the current Alpha. Begin must therefore
 * be called before any Draw. Each Draw builds a world-view-projection matrix that sizes the unit
 * quad, moves it to the scan position with Y negated, shifts by the display centre, scales by
 * 1/DisplayZoom, and applies the camera. The layout-based overload also picks a mip level from the
 * zoom and loads the texture synchronously or through the async loader.
 */
using ZENRITIX.Data.EF;
using ZENRITIX.Framework.Lib;
using SharpDX;
using SharpDX.Toolkit.Content;
using SharpDX.Toolkit.Graphics;
using Milabex.Core;
using System.Windows;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Graphics.Scans
{
    /// <summary>
    /// Renders scan layer textures as textured quads.
    /// </summary>
    public class ImageCompositor:BaseCompositor
    {
        /// <summary>
        /// Pushed to the effect only in Begin, so a change made between Begin and Draw takes effect
        /// on the next Begin.
        /// </summary>
        public float Alpha { get; set; } = 1f;

        SharpDX.Toolkit.Graphics.Effect imageEffect;

        /// <summary>
        /// Last mip level requested by any layout-based Draw on this compositor. It is shared by
        /// every scan drawn, not kept per scan.
        /// </summary>
        private int oldMip = 0;
        private Inspection inspection;

        public ImageCompositor(GraphicsDevice graphicsDevice, Inspection inspection, ContentManager contentManager, int width, int height, bool async = true) : base(graphicsDevice, contentManager, width, height, async)
        {
            this.inspection = inspection;
            // The effect is loaded once per compositor, and its parameters are overwritten on each
            // Begin and Draw.
            imageEffect = ContentManager.Load<SharpDX.Toolkit.Graphics.Effect>("Effects\\imageeffect");
        }

        public override void Begin()
        {
            Camera.Update();
            GraphicsDevice.SetDepthStencilState(GraphicsDevice.DepthStencilStates.None);
            GraphicsDevice.SetVertexBuffer(VertexBuffer);
            GraphicsDevice.SetVertexInputLayout(InputLayout);
            GraphicsDevice.SetIndexBuffer(IndexBuffer, false);
            GraphicsDevice.SetViewports(new ViewportF(0, 0, Width, Height));
            GraphicsDevice.SetBlendState(GraphicsDevice.BlendStates.NonPremultiplied);
            imageEffect.Parameters["ImageSampler"].SetResource(GraphicsDevice.SamplerStates.LinearClamp);
            imageEffect.Parameters["Alpha"].SetValue(Alpha);
        }

        /// <summary>
        /// Linear search over the view's layers that returns the first layer with the same scan
        /// group id, or null when none matches.
        /// </summary>
        public ViewLayer FindLayerForView(ScanLayoutInfo scanLayoutInfo, View view)
        {
            foreach (var layer in view.ViewLayers)
            {
                if (scanLayoutInfo.ScanGroupId == layer.ScanGroupId)
                {
                    return layer;
                }
            }
            return null;
        }

        public void Draw(Scan scan, ScanLayoutInfo scanLayoutInfo, View view, Point position)
        {
            // A missing view, a missing matching layer or an empty gate name all end the call
            // without drawing.
            if (view == null) return;
            var viewLayer = FindLayerForView(scanLayoutInfo, view);
            var viewLayerString = viewLayer == null ? "" : viewLayer.GateName;
            if (viewLayerString == "")
            {
                return;
            }
            // Loads the image synchronously on every call, keyed by the layout info and the
            // inspection id, and hands it to the texture overload.
            var texture = TextureLoader.NonAsyncLoadImageFromZENRITIX(scanLayoutInfo, inspection.Id);
            Draw(scan, texture, position.X, position.Y);
        }

        public void Draw(Scan scan, Texture2D texture, double xpos = 0, double ypos = 0)
        {
            // Y is negated because the layout's Y grows the opposite way from the camera's. For
            // example, ypos 10 places the quad at -10.
            var pos = new SharpDX.Vector3((float)xpos, -(float)ypos, 0);
            // For example, a DisplayZoom of 2 gives a scale of 0.5.
            float scale = (float)(1 / DisplayZoom);
            // Width and height are truncated to whole units before scaling the unit quad.
            var size = new SharpDX.Vector3((int)scan.Width, (int)scan.Height, 1);

            var scaleMatrix = SharpDX.Matrix.Scaling(scale, scale, 1);
            var centeringMatrix = SharpDX.Matrix.Translation((float)-DisplayCenter.X, (float)DisplayCenter.Y, 0);
            // SharpDX multiplies row vectors, so these transforms apply left to right: size,
            // position, centring, zoom, then camera view and projection.
            var world = SharpDX.Matrix.Scaling(size) * SharpDX.Matrix.Translation(pos) * centeringMatrix * scaleMatrix * Camera.View * Camera.Projection;
            imageEffect.Parameters["WorldViewProj"].SetValue(world);
            imageEffect.Parameters["Image"].SetResource(texture);

            // Applying the pass binds the shader together with the parameters set above, so it has
            // to follow them.
            imageEffect.Techniques[0].Passes[0].Apply();

            // Draws every index of the shared index buffer, which forms the single quad.
            GraphicsDevice.DrawIndexed(PrimitiveType.TriangleList, IndexBuffer.ElementCount);
        }

        /// <summary>
        /// Draws this scan at its layout position, using the provided global screen/zoom transform
        /// </summary>
        /// <param name="scanLayoutInfo">Scan layout info.</param>
        /// <param name="view">View.</param>
        /// <param name="globalTransform">Global transform.</param>
        /// <param name="forceNonAsync">Load the texture synchronously.</param>
        public void Draw(ScanLayoutInfo scanLayoutInfo, View view, SharpDX.Matrix globalTransform, bool forceNonAsync = false)
        {
            if(view == null) return;
            var viewLayer = FindLayerForView(scanLayoutInfo, view);
            var viewLayerString = viewLayer == null ? "" : viewLayer.GateName;
            if (viewLayerString == "")
            {
                return;
            }
            // Same zoom factor as the other overloads. For example, a DisplayZoom of 4 gives 0.25,
            // which also drives the mip choice below.
            float scale = (float)(1 / DisplayZoom);
            int forceMip = TextureHelper.GetMIPLevel(scale, scanLayoutInfo.SourceType);
            // A new mip level drops the loader's pending jobs. Because oldMip is per compositor,
            // scans that need different levels in one frame also clear the queue.
            if (forceMip != oldMip)
            {
                TextureLoader.ClearPendingJobs();
                oldMip = forceMip;
            }
            // The synchronous path records the loaded layer and mip as both current and pending,
            // so the shape's pending-versus-loaded check sees them as equal.
            if (forceNonAsync)
            {
                scanLayoutInfo.Texture = TextureLoader.NonAsyncLoadLayerImageFromZENRITIX(scanLayoutInfo, inspection.Id, "", forceMip);
                scanLayoutInfo.TextureLayer = viewLayerString;
                scanLayoutInfo.TextureDetailLevel = forceMip;
                scanLayoutInfo.PendingLayer = viewLayerString;
                scanLayoutInfo.PendingMip = forceMip;
            }
            else
            {
                // The async loader may not have a texture ready yet. In that case the check below
                // skips drawing for this frame.
                TextureLoader.AsyncLoadFromZENRITIX(scanLayoutInfo, inspection.Id, "", forceMip);
            }
            // Nothing is drawn for scans flagged as missing data or still without a texture.
            if (!scanLayoutInfo.DataMissing && scanLayoutInfo.Texture != null)
            {
                var translate = global::SharpDX.Matrix.Identity;
                // The rotation is negated to match the inverted Y axis used for the position.
                var rotate = global::SharpDX.Matrix.RotationZ((float)-scanLayoutInfo.Rotation);
                var pos = new SharpDX.Vector3((float)scanLayoutInfo.PositionX, -(float)scanLayoutInfo.PositionY, 0);
                // The quad is sized by the layout's ScaleX and ScaleY rather than by the scan's
                // pixel dimensions.
                var size = new SharpDX.Vector3((float)scanLayoutInfo.ScaleX, (float)scanLayoutInfo.ScaleY, 1);
                // Unlike the texture overload, Z is scaled to zero here, which flattens the quad
                // onto the z = 0 plane.
                var scaleMatrix = SharpDX.Matrix.Scaling(scale, scale, 0);
                var centeringMatrix = SharpDX.Matrix.Translation((float)-DisplayCenter.X, (float)DisplayCenter.Y, 0);
                // globalTransform sits after the scan's own size, rotation and position but before
                // centring and zoom, so it acts on layout coordinates.
                var world = SharpDX.Matrix.Scaling(size) * rotate * SharpDX.Matrix.Translation(pos) * globalTransform * centeringMatrix * scaleMatrix * Camera.View * Camera.Projection;
                // The effect takes the channel-swap flag as an integer, 1 or 0.
                int flip = scanLayoutInfo.FlipRGBChannels ? 1 : 0;
                imageEffect.Parameters["FlipChannels"].SetValue(flip);
                imageEffect.Parameters["WorldViewProj"].SetValue(world);
                imageEffect.Parameters["Image"].SetResource(scanLayoutInfo.Texture);
                imageEffect.Techniques[0].Passes[0].Apply();
                GraphicsDevice.DrawIndexed(PrimitiveType.TriangleList, IndexBuffer.ElementCount);
            }
        }

        /// <summary>
        /// Begin leaves no state that needs undoing, so End is empty.
        /// </summary>
        public override void End()
        {

        }

        
    }
}
