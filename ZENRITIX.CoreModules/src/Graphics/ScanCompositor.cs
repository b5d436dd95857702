/*
 * Composites scan data textures into a single-channel 32-bit float render target, where
 * overlapping scans are merged per pixel by a maximum or minimum blend or simply overwrite each
 * other in overlay mode. SetSize creates or reuses the target. Begin must run before any drawing:
 * it binds and clears the target, sets the pipeline state and throws if no target exists. Each
 * Draw overload then builds a world-view-projection matrix from the display centre and zoom and
 * feeds the scancompositor effect. The layout-based Draw picks a mip level from the zoom, asks
 * TextureLoader for the matching gate layer, and draws only once the loaded layer matches the
 * pending one; CompositeTexture exposes the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.Toolkit.Graphics;
using RenderTarget2D = SharpDX.Toolkit.Graphics.RenderTarget2D;
using PixelFormat = SharpDX.Toolkit.Graphics.PixelFormat;
using BlendState = SharpDX.Toolkit.Graphics.BlendState;
using Texture2D = SharpDX.Toolkit.Graphics.Texture2D;
using ZENRITIX.Core.Services;
using Milabex.WPF.Services;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.Core;
using ZENRITIX.Core.Controls;
using SharpDX.Toolkit.Content;
using Point = System.Windows.Point;
using ZENRITIX.Core.Graphics;
using System.Diagnostics;

namespace ZENRITIX.CoreModules.Graphics
{
    public class ScanCompositor : BaseCompositor
    {
        /// <summary>
        /// Single-channel float target that every draw lands in; replaced in SetSize and returned
        /// by CompositeTexture.
        /// </summary>
        private RenderTarget2D renderTarget;
        /// <summary>
        /// Keeps, per channel, the larger of the incoming and stored value, since both factors are
        /// One and the operation is Maximum; alpha becomes Zero*src + Zero*dst, which has no effect
        /// on an R32 target.
        /// </summary>
        private BlendState maxBlendState;
        private RenderTargetBlendDescription maxBlendDescription;
        /// <summary>
        /// Same as the maximum state but keeps the smaller value, so the lowest reading wins where
        /// scans overlap.
        /// </summary>
        private BlendState minBlendState;
        private RenderTargetBlendDescription minBlendDescription;
        private Effect scanCompositorEffect;
        /// <summary>
        /// Blend state chosen in Begin for the current mode; the layout Draw restores it after a
        /// ForceOverlay scan.
        /// </summary>
        private BlendState defaultBlendState;
        /// <summary>
        /// Render targets keyed by (width, height). The dictionary is created only when async is
        /// false, so in async mode each resize disposes and recreates the single target instead.
        /// </summary>
        private Dictionary<Tuple<int, int>, RenderTarget2D> renderTargetCache;
        private IFileManagerService fileManager;
        private Inspection inspection;
        private Stopwatch stopwatch = new Stopwatch();

        private NLog.Logger logger = NLog.LogManager.GetLogger("ScanCompositor");

        public ScanCompositor(SharpDX.Toolkit.Graphics.GraphicsDevice graphicsDevice, Inspection inspection, ContentManager contentManager, int width, int height, bool async = true)
            : base(graphicsDevice, contentManager, width, height,async)
        {
            this.inspection = inspection;
          
            if (async == false)
            {
                renderTargetCache = new Dictionary<Tuple<int, int>, RenderTarget2D>();
            }

            // Loaded once per compositor; its parameters persist between draws, so any value a
            // Draw overload does not set carries over from the previous draw.
            scanCompositorEffect = ContentManager.Load<Effect>(@"Effects\scancompositor");
            // Used only to build the texture cache key path in TextureDisposed.
            fileManager = ServiceManager.GetService<IFileManagerService>();

            CreateBlendStates();
        }
    
        BlendMode blendMode;

        public BlendMode BlendMode
        {
            get { return blendMode; }
            set { blendMode = value; }
        }
        
        GradientData gradientData;

        public GradientData GradientData
        {
            get { return gradientData; }
            set { gradientData = value; }
        }

        /// <summary>
        /// Builds the two custom blend states once. Minimum is the mode until the BlendMode
        /// property is set, and a new mode takes effect at the next Begin.
        /// </summary>
        private void CreateBlendStates()
        {
            maxBlendDescription = new RenderTargetBlendDescription()
            {
                IsBlendEnabled = true,
                AlphaBlendOperation = SharpDX.Direct3D11.BlendOperation.Add,
                SourceAlphaBlend = SharpDX.Direct3D11.BlendOption.Zero,
                DestinationAlphaBlend = SharpDX.Direct3D11.BlendOption.Zero,
                BlendOperation = SharpDX.Direct3D11.BlendOperation.Maximum,
                SourceBlend = SharpDX.Direct3D11.BlendOption.One,
                DestinationBlend = SharpDX.Direct3D11.BlendOption.One,
                RenderTargetWriteMask = SharpDX.Direct3D11.ColorWriteMaskFlags.All,

            };
            maxBlendState = BlendState.New(GraphicsDevice, maxBlendDescription);

            minBlendDescription = new RenderTargetBlendDescription()
            {
                IsBlendEnabled = true,
                AlphaBlendOperation = SharpDX.Direct3D11.BlendOperation.Add,
                SourceAlphaBlend = SharpDX.Direct3D11.BlendOption.Zero,
                DestinationAlphaBlend = SharpDX.Direct3D11.BlendOption.Zero,
                BlendOperation = SharpDX.Direct3D11.BlendOperation.Minimum,
                SourceBlend = SharpDX.Direct3D11.BlendOption.One,
                DestinationBlend = SharpDX.Direct3D11.BlendOption.One,
                RenderTargetWriteMask = SharpDX.Direct3D11.ColorWriteMaskFlags.All,
            };

            minBlendState = BlendState.New(GraphicsDevice, minBlendDescription);

            blendMode = BlendMode.Minimum;
        }

        protected override void SetSize(int width, int height)
        {
            // Async mode keeps just one target. The old one is disposed first, and the finally
            // block clears the field even if Dispose throws, so the field is never left pointing
            // at a target whose disposal failed.
            if(Async == true)
            {
                if (renderTarget != null)
                {
                    try
                    {
                        renderTarget.Dispose();
                    }
                    finally
                    {
                        renderTarget = null;
                    }
                }

                renderTarget = RenderTarget2D.New(GraphicsDevice, width, height, PixelFormat.R32.Float, TextureFlags.ShaderResource | TextureFlags.RenderTarget);

                return;
            }

            // Non-async mode reuses a target of the same size, so switching 800x600, then
            // 1024x768, then back to 800x600 creates two targets and returns the first. Cached
            // targets are not disposed here; when the cache is null, a new target is made and not
            // stored.
            Tuple<int, int> size = new Tuple<int, int>(width, height);
            if (renderTargetCache != null && renderTargetCache.ContainsKey(size))
            {
                renderTarget = renderTargetCache[size];
            }
            else
            {
                renderTarget = RenderTarget2D.New(GraphicsDevice, width, height, PixelFormat.R32.Float, TextureFlags.ShaderResource | TextureFlags.RenderTarget);

                if (renderTargetCache != null)
                {
                    renderTargetCache.Add(size, renderTarget);
                }
            }
        }

        public RenderTarget2D CompositeTexture
        {
            get { return renderTarget; }
        }

        /// <summary>
        /// Binds and clears the composite target and sets the buffers, viewport, blend, rasterizer
        /// and sampler state that the Draw overloads rely on.
        /// </summary>
        public override void Begin()
        {
            Camera.Update();

            if (renderTarget == null)
            {
                throw new Exception("Render target not available!");
            }
             
            GraphicsDevice.SetRenderTargets(renderTarget);

            // The clear value is the identity of the blend. With Maximum every pixel starts at
            // float.MinValue, so the first scan's value always wins; with Minimum and Overlay it
            // starts at float.MaxValue. Pixels that no scan covers keep that extreme value.
            if (blendMode == BlendMode.Maximum)
            {
                GraphicsDevice.Clear(renderTarget, new SharpDX.Color4(float.MinValue, float.MinValue, float.MinValue, float.MinValue));
            }
            else
            {
                GraphicsDevice.Clear(renderTarget, new SharpDX.Color4(float.MaxValue, float.MaxValue, float.MaxValue, float.MaxValue));
            }
            
            GraphicsDevice.SetDepthStencilState(GraphicsDevice.DepthStencilStates.None);

            GraphicsDevice.SetVertexBuffer(VertexBuffer);
            GraphicsDevice.SetVertexInputLayout(InputLayout);
            GraphicsDevice.SetIndexBuffer(IndexBuffer, false, 0);

            GraphicsDevice.SetViewports(new ViewportF(0, 0, Width, Height));
            // The chosen state is also stored in defaultBlendState; a mode not listed here leaves
            // both the device blend state and defaultBlendState as they were.
            switch (blendMode)
            {
                case BlendMode.Maximum:
                    GraphicsDevice.SetBlendState(maxBlendState);
                    defaultBlendState = maxBlendState;
                    break;
                case BlendMode.Minimum:
                    GraphicsDevice.SetBlendState(minBlendState);
                    defaultBlendState = minBlendState;
                    break;
                case BlendMode.Overlay:
                    GraphicsDevice.SetBlendState(GraphicsDevice.BlendStates.Default);
                    defaultBlendState = GraphicsDevice.BlendStates.Default;
                    break;
            }
            
            GraphicsDevice.SetRasterizerState(GraphicsDevice.RasterizerStates.CullNone);
            // Point sampling with clamping, so data values are read as stored rather than filtered
            // between neighbouring texels.
            scanCompositorEffect.Parameters["DataSampler"].SetResource(GraphicsDevice.SamplerStates.PointClamp);
        }

        /// <summary>
        /// Returns true and drops the layout's texture reference only when the layout holds a
        /// texture for exactly this layer and mip, but TextureCache has no entry under the key
        /// built from the scans path, FileId, layer and mip. In every other case it changes nothing
        /// and returns false.
        /// </summary>
        public bool TextureDisposed(ScanLayoutInfo scanLayoutInfo, string layerName, int mip)
        {
            if (scanLayoutInfo.Texture != null && scanLayoutInfo.TextureLayer == layerName && scanLayoutInfo.TextureDetailLevel == mip && TextureCache.ContainsKey(String.Format(@"{0}\{1}_{2}_{3}.zenritix", fileManager.GetScansPath(inspection.Id), scanLayoutInfo.FileId, layerName, mip)) == false)
            {
                scanLayoutInfo.Texture = null; 
                return true;
            }

            return false;
        }
       
        /// <summary>
        /// Returns the first view layer whose ScanGroupId matches, or null when the view has no
        /// layers or none match; the Scan overload below applies the same rule.
        /// </summary>
        public ViewLayer FindLayerForView(ScanLayoutInfo scanLayoutInfo, View view)
        {
            if (view.ViewLayers != null)
            {
                foreach (ViewLayer layer in view.ViewLayers)
                {
                    if (scanLayoutInfo.ScanGroupId == layer.ScanGroupId)
                    {
                        return layer;
                    }
                }
            }

            return null;
        }

        public ViewLayer FindLayerForView(Data.EF.Scan scan, View view)
        {
            if (view.ViewLayers != null)
            {
                foreach (ViewLayer layer in view.ViewLayers)
                {
                    if (scan.ScanGroupId == layer.ScanGroupId)
                    {
                        return layer;
                    }
                }
            }

            return null;
        }
     
        /// <summary>
        /// Draws a whole scan at a given position with no rotation or scaling. Its texture is
        /// loaded synchronously at mip 1, always in raw-data mode, and nothing is drawn if the
        /// loader returns null.
        /// </summary>
        public void Draw(Data.EF.Scan scan, View view, Point scanPosition)
        {
            ViewLayer viewLayer = FindLayerForView(scan, view);

            // With no matching layer, the empty gate name is passed to the loader.
            string gateName = viewLayer == null ? "" : viewLayer.GateName;

            // Zoom is inverted into a scale factor, so DisplayZoom 2 gives 0.5. The view matrix
            // shifts by the display centre, negating X but not Y, then scales X and Y by this
            // factor and flattens Z to 0.
            float zoom = (float)(1.0 / DisplayZoom);
            float scale = 1;

            //transforms to go from world coordinate to view space
            SharpDX.Matrix viewTransform = SharpDX.Matrix.Translation((float)-DisplayCenter.X, (float)DisplayCenter.Y, 0) *
                                           SharpDX.Matrix.Scaling(zoom, zoom, 0);

            float rotation = 0f * (float)(Math.PI / 180.0);
            // SharpDX matrices multiply row vectors, so these apply left to right: scale,
            // rotation, move to the scan position, view shift and zoom, then camera view and
            // projection.
            SharpDX.Matrix worldTransform = SharpDX.Matrix.Scaling(scale) *
                SharpDX.Matrix.RotationZ(rotation) *
                SharpDX.Matrix.Translation(new Vector3((float)scanPosition.X, (float)scanPosition.Y, 0)) * viewTransform * Camera.View * Camera.Projection;

            Texture2D texture = TextureLoader.LoadFromZENRITIX(scan, gateName, 1, true);
            
            if (texture != null)
            {
                // Switches to the default blend state for this scan, overriding the Minimum or
                // Maximum state set in Begin; it stays set for later draws until something sets
                // the blend state again.
                GraphicsDevice.SetBlendState(GraphicsDevice.BlendStates.Default);
                scanCompositorEffect.Parameters["WorldViewProj"].SetValue(worldTransform);
                scanCompositorEffect.Parameters["Data"].SetResource(texture);
                scanCompositorEffect.Parameters["RangeMin"].SetValue((float)view.MinimumDataPoint);
                scanCompositorEffect.Parameters["RangeMax"].SetValue((float)view.MaximumDataPoint);
                scanCompositorEffect.Parameters["RenderRawData"].SetValue(1); //always raw data
        
                //adjust the multiplier for wall thickness
                float dataMultiplier = 1;
                // Wall-thickness layers pass DataMultiplier 2 to the effect instead of 1.
                if (viewLayer != null && viewLayer.MeasurementType == (int)MeasurementType.WallThickness)
                {
                    dataMultiplier = 2f;
                }
                
                scanCompositorEffect.Parameters["DataMultiplier"].SetValue(dataMultiplier);
                scanCompositorEffect.CurrentTechnique.Passes[0].Apply();
                GraphicsDevice.DrawIndexed(PrimitiveType.TriangleList, IndexBuffer.ElementCount);
            }
        }

        
        /// <summary>
        /// Mip level of the last layout draw, shared by every scan this compositor draws; a change
        /// clears TextureLoader's pending jobs.
        /// </summary>
        int oldMip = 0;
        /// <summary>
        /// True while the default blend state is set for a ForceOverlay layout, so the state is
        /// switched only when consecutive scans change between overlay and normal.
        /// </summary>
        bool forceOverlay = false;
        /// <summary>
        /// Returns early for a null view or when no view layer supplies a gate name. Otherwise it
        /// builds the transform from the layout's position, scale, rotation, direction and flips,
        /// requests the texture for the current mip (synchronously when forceNonAsync, otherwise in
        /// the background), and draws only when the texture is ready.
        /// </summary>
        public void Draw(ScanLayoutInfo scanLayoutInfo, View view, Matrix globalTransform, bool renderRawData, bool hideZeroValues, bool forceNonAsync = false)
        {
            if (view == null)
            {
                return;
            }

            ViewLayer viewLayer = FindLayerForView(scanLayoutInfo, view);
            

            string gateName = viewLayer == null ? "" : viewLayer.GateName;
            

            //cannot continue if layer name is null
            if (gateName == "")
            {
                return;
            }
            
            //rotation
            Matrix rotation = Matrix.RotationZ((float)-scanLayoutInfo.Rotation);

            //transforms to go from world coordinate to view space
            float zoom = (float)(1.0 / DisplayZoom);
            // Y is negated to match the negated DisplayCenter.Y in the view matrix; Z is 1 here.
            Vector3 position = new Vector3((float)scanLayoutInfo.PositionX, -(float)scanLayoutInfo.PositionY, 1);
            Vector3 scale = new Vector3((float)scanLayoutInfo.ScaleX, (float)scanLayoutInfo.ScaleY, 1);

            // Direction 0 flips Y, and a FlipY on top of it flips back, so the two cancel.
            if (scanLayoutInfo.Direction == 0)
            {
                //inverted
                scale.Y = -scale.Y;
               
            }

            //flip options
            if (scanLayoutInfo.FlipX)
            {
                scale.X = -scale.X;
            }

            if (scanLayoutInfo.FlipY)
            {
                scale.Y = -scale.Y;
            }

          SharpDX.Matrix viewTransform = SharpDX.Matrix.Translation((float)-DisplayCenter.X, (float)DisplayCenter.Y, 0) *
                                          SharpDX.Matrix.Scaling(zoom, zoom, 0);

            // Applied left to right: scale with flips, rotation by the negated layout rotation,
            // translation, the caller's global transform, then view, camera view and projection.
            SharpDX.Matrix worldTransform = SharpDX.Matrix.Scaling(scale) * rotation * SharpDX.Matrix.Translation(position) * globalTransform * viewTransform * Camera.View * Camera.Projection;


            //need to check if texture level changes
            int mip = TextureHelper.GetMIPLevel(zoom, scanLayoutInfo.SourceType);

            // oldMip is updated only on this async path, so synchronous draws never clear pending
            // jobs.
            if (mip != oldMip && forceNonAsync == false)
            {
                TextureLoader.ClearPendingJobs();
                oldMip = mip;
            }
            

            //we don't need to reload texture if locked
            if (!scanLayoutInfo.LockTexture)
            {
                //all reasons to load
                //the texture does not exists
                //the texture does not have the correct layer
                //the texture does not have the correct mip level
                if (forceNonAsync || (scanLayoutInfo == null || scanLayoutInfo.TextureLayer != gateName || scanLayoutInfo.TextureDetailLevel != mip))
                {
                    //use an old method
                    if (forceNonAsync)
                    {
                        // The synchronous load sets the texture, layer, mip and pending fields
                        // together, so the draw check below passes in this same call.
                        scanLayoutInfo.Texture = TextureLoader.LoadFromZENRITIX(scanLayoutInfo, inspection.Id, gateName, mip, true);
                        scanLayoutInfo.TextureLayer = gateName;
                        scanLayoutInfo.TextureDetailLevel = mip;
                        scanLayoutInfo.PendingLayer = gateName;
                        scanLayoutInfo.PendingMip = mip;
                    }
                    else
                    {
                        //load in background
                        TextureLoader.AsyncLoadFromZENRITIX(scanLayoutInfo, inspection.Id, gateName, mip);
                    }
                }
            }

            //if the desired texture layer is on the texture, otherwise skip render until the layer is ready
            if (scanLayoutInfo.LockTexture || scanLayoutInfo.DataMissing == false && scanLayoutInfo.TextureLayer == scanLayoutInfo.PendingLayer)
            {
                //special state
                if (scanLayoutInfo.ForceOverlay == true)
                {
                    // Sets the default blend state only on the first ForceOverlay scan after a
                    // normal one.
                    if (forceOverlay == false)
                    {
                        GraphicsDevice.SetBlendState(GraphicsDevice.BlendStates.Default);
                        forceOverlay = true;
                    }
                }
                else
                {
                    if (forceOverlay == true)
                    {
                        // Restores the mode's blend state recorded in Begin when a normal scan
                        // follows an overlay one.
                        GraphicsDevice.SetBlendState(defaultBlendState);
                        forceOverlay = false;
                    }
                }

                // Reached when the texture is locked, or when data is not missing and the loaded
                // layer equals the pending one. Because && binds tighter than ||, a locked texture
                // draws regardless of DataMissing, while an unlocked one is skipped until its
                // background load finishes.
                scanCompositorEffect.Parameters["WorldViewProj"].SetValue(worldTransform);
                scanCompositorEffect.Parameters["Data"].SetResource(scanLayoutInfo.Texture);
                scanCompositorEffect.Parameters["RangeMin"].SetValue((float)view.MinimumDataPoint);
                scanCompositorEffect.Parameters["RangeMax"].SetValue((float)view.MaximumDataPoint);
                scanCompositorEffect.Parameters["RenderRawData"].SetValue(renderRawData ? 1 : 0);
                scanCompositorEffect.Parameters["HideZeroValues"].SetValue(hideZeroValues ? 1 : 0);

                // Both values zero means no cropping: the whole 0 to 1 range is drawn.
                if (scanLayoutInfo.RenderStartX == 0 && scanLayoutInfo.RenderEndX == 0)
                {
                    scanCompositorEffect.Parameters["RenderStartX"].SetValue(0);
                    scanCompositorEffect.Parameters["RenderEndX"].SetValue(1f);
                }
                else
                {
                    // Converts an offset from the scan's centre, in the units of ScaleX, into a
                    // texture fraction. With ScaleX 200, RenderStartX -50 gives (-50+100)/200 =
                    // 0.25 and RenderEndX 50 gives (50+100)/200 = 0.75.
                    float rendStartX = (float)((scanLayoutInfo.RenderStartX + scanLayoutInfo.ScaleX / 2.0) / (double)scanLayoutInfo.ScaleX);
                    float rendEndX = (float)((scanLayoutInfo.RenderEndX + scanLayoutInfo.ScaleX / 2.0) / (double)scanLayoutInfo.ScaleX);

                    scanCompositorEffect.Parameters["RenderStartX"].SetValue(rendStartX);
                    scanCompositorEffect.Parameters["RenderEndX"].SetValue(rendEndX);
                }

                if (scanLayoutInfo.RenderStartY == 0 && scanLayoutInfo.RenderEndY == 0)
                {
                    scanCompositorEffect.Parameters["RenderStartY"].SetValue(0);
                    scanCompositorEffect.Parameters["RenderEndY"].SetValue(1f);
                }
                else
                {
                    // Same mapping for Y using ScaleY.
                    float rendStartY = (float)((scanLayoutInfo.RenderStartY + scanLayoutInfo.ScaleY / 2.0) / (double)scanLayoutInfo.ScaleY);
                    float rendEndY = (float)((scanLayoutInfo.RenderEndY + scanLayoutInfo.ScaleY / 2.0) / (double)scanLayoutInfo.ScaleY);

                    scanCompositorEffect.Parameters["RenderStartY"].SetValue(rendStartY);
                    scanCompositorEffect.Parameters["RenderEndY"].SetValue(rendEndY);
                }

                

                //adjust the multiplier for wall thickness
                float dataMultiplier = 1;

                // Doubling applies only to unlocked textures; a locked texture is drawn with
                // multiplier 1.
                if (scanLayoutInfo.LockTexture == false && viewLayer != null && viewLayer.MeasurementType == (int)MeasurementType.WallThickness)
                {
                    dataMultiplier = 2f;
                }

                scanCompositorEffect.Parameters["DataMultiplier"].SetValue(dataMultiplier);
                scanCompositorEffect.CurrentTechnique.Passes[0].Apply();
                GraphicsDevice.DrawIndexed(PrimitiveType.TriangleList, IndexBuffer.ElementCount);
            }
        }

        /// <summary>
        /// Draws a caller-supplied texture with an explicit range and multiplier, sized to the
        /// scan's Width and Height (each cast to int first, dropping any fraction) and placed at
        /// (xpos, -ypos). It sets no blend state, leaves HideZeroValues and the RenderStart/End
        /// parameters at whatever the last draw set, and uses the first technique rather than
        /// CurrentTechnique.
        /// </summary>
        public void Draw(ZENRITIX.Data.EF.Scan scan, Texture2D texture, float dataMultiplier, float rangeMin, float rangeMax, double xpos = 0, double ypos = 0)
        {
            Vector3 position = new Vector3((float)xpos, -(float)ypos, 0);
            float zoom = (float)(1.0 / DisplayZoom);
            Vector3 scale = new Vector3((float)(int)scan.Width, (float)(int)scan.Height, 1);

            if (scan.ScanDirection == 0)
            {
                scale.Y = -scale.Y;
            }

            //transforms to go from world coordinate to view space
            SharpDX.Matrix viewTransform = SharpDX.Matrix.Translation((float)-DisplayCenter.X, (float)DisplayCenter.Y, 0) *
                                           SharpDX.Matrix.Scaling(zoom, zoom, 1);

          // Unlike the other overloads, the view scaling keeps Z at 1 here; the order is scale,
          // translation, view, camera view, projection.
          SharpDX.Matrix worldTransform =
            SharpDX.Matrix.Scaling(scale) *
                SharpDX.Matrix.Translation(position) * viewTransform * Camera.View * Camera.Projection;

            scanCompositorEffect.Parameters["WorldViewProj"].SetValue(worldTransform);
            scanCompositorEffect.Parameters["Data"].SetResource(texture);
            scanCompositorEffect.Parameters["DataMultiplier"].SetValue(dataMultiplier);
            scanCompositorEffect.Parameters["RangeMin"].SetValue(rangeMin);
            scanCompositorEffect.Parameters["RangeMax"].SetValue(rangeMax);
            scanCompositorEffect.Parameters["RenderRawData"].SetValue(1);
            scanCompositorEffect.Techniques[0].Passes[0].Apply();
            GraphicsDevice.DrawIndexed(PrimitiveType.TriangleList, IndexBuffer.ElementCount);

        }

        /// <summary>
        /// Does nothing: the composite target stays bound and no state is restored.
        /// </summary>
        public override void End()
        {

        }
    }
}
