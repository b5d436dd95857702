/*
 * Renders the scans listed in a layout context into a float data texture that it owns, resizing
 * the texture and its orthographic camera to the requested target size. Each Render clears the
 * target and picks a blend state from the context's blend mode. It then derives one mip level from
 * the reciprocal zoom and the first scan's source type. Every scan is drawn through its own
 * transform, and its texture is loaded when its layer or detail level has changed.
 * BeginScanRendering and EndScanRendering bracket the work, and Dispose releases the target.
 */
using ZENRITIX.CoreModules.Graphics.Filters;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.Data;
using ZENRITIX.Data.EF;
using ZENRITIX.Framework.Graphics;
using ZENRITIX.Framework.Math;
using ZENRITIX.Framework.Serialization;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Toolkit;
using SharpDX.Toolkit.Graphics;
using Milabex.Core;
using Milabex.Graphics.Cameras;
using Milabex.Graphics.Direct2D;
using Milabex.Graphics.Direct3D;
using System;
using System.Windows;
using GraphicsDevice = ZENRITIX.Framework.Graphics.GraphicsDevice;
using Texture = ZENRITIX.Framework.Graphics.Texture;
using Vector2 = ZENRITIX.Framework.Graphics.Vector2;
using Vector3 = ZENRITIX.Framework.Graphics.Vector3;
using Matrix = ZENRITIX.Framework.Graphics.Matrix;
using OrthographicCamera = Milabex.Graphics.Cameras.OrthographicCamera;

namespace ZENRITIX.CoreModules.Graphics.Rendering {
    public class ScanRenderStage : ILayoutRenderStage, IDisposable {
        /// <summary>
        /// These are the clear values for min and max blending. Under Minimum, a target cleared to
        /// float.MaxValue is replaced by any smaller drawn value; float.MinValue plays the same
        /// role for Maximum.
        /// </summary>
        private const float FMAX = float.MaxValue;
        private const float FMIN = float.MinValue;

        private Texture renderTarget;
        private GraphicsDevice graphicsDevice;
        private OrthographicCamera camera;

        private LayoutTextureLoader textureLoader;

        private int lastRenderMipLevel;

        public ScanRenderStage(GraphicsDevice graphicsDevice) {
            this.graphicsDevice = graphicsDevice;
            this.textureLoader = new LayoutTextureLoader(this.graphicsDevice);
            
        }

        public bool IsDataStage {
            get { return false; }
        }

        public void Render(LayoutRenderContext context) {

            // check if context is valid
            if (!IsValidContext(context)) {
                // Returning before BindToGraphicsDevice means neither BeginScanRendering nor
                // EndScanRendering is called, which keeps the two paired.
                return;
            }

            // setup render target
            SetSize(context.TargetSize);
            BindToGraphicsDevice(context);

            // calculate mip level
            var recipZoom = 1.0f / context.DisplayZoom;
            // Indexing [0] is safe because IsValidContext rejects empty lists. Every scan in this
            // call uses the level computed from the first scan's source type.
            var calculatedMipLevel = TextureHelper.GetMIPLevel(recipZoom, context.ScansToRender[0].SourceType);
            // When the zoom moves to a different mip level, queued loads are cleared, and this is
            // done only for asynchronous loading.
            if (calculatedMipLevel != lastRenderMipLevel && context.LoadTexturesAsync) {
                textureLoader.ClearPendingJobs();
            }
            lastRenderMipLevel = calculatedMipLevel;

            // render each scan
            foreach (var scanLayoutInfo in context.ScansToRender) {
                Render(context, scanLayoutInfo, calculatedMipLevel, recipZoom);
            }

            // restore graphics device to a consistent state
            graphicsDevice.EndScanRendering();

        }

        /// <summary>
        /// Returns the first view layer whose ScanGroupId matches the scan, or null when ViewLayers
        /// is null or has no match.
        /// </summary>
        public ViewLayer FindLayerForView(ScanLayoutInfo scanLayoutInfo, View view) {
            if (view.ViewLayers != null) {
                foreach (var viewLayer in view.ViewLayers) {
                    if (scanLayoutInfo.ScanGroupId == viewLayer.ScanGroupId) {
                        return viewLayer;
                    }
                }
            }
            return null;
        }

        public void Render(LayoutRenderContext context, ScanLayoutInfo scanLayoutInfo, int detailLevel, float scaleFactor) {

            var viewLayer = FindLayerForView(scanLayoutInfo, context.View);
            var layerName = viewLayer == null ? "" : viewLayer.GateName;

            // A missing layer and an empty gate name both lead here, so such scans are neither
            // loaded nor drawn.
            if (layerName == "")
                return;

            // apply similiarity transform to scan
            var rotationMatrix = Matrix.RotationZ((float)-scanLayoutInfo.Rotation);
            var translation = new Vector3((float)scanLayoutInfo.PositionX, -(float)scanLayoutInfo.PositionY, 1);
            var scale = new Vector3((float)scanLayoutInfo.ScaleX, (float)scanLayoutInfo.ScaleY, 1);
            // Direction 0 and FlipY each negate scale.Y, so together they cancel; Direction 0 with
            // FlipY set leaves Y unflipped.
            if (scanLayoutInfo.Direction == 0)
                scale.Y = -scale.Y;
            if (scanLayoutInfo.FlipX)
                scale.X = -scale.X;
            if (scanLayoutInfo.FlipY)
                scale.Y = -scale.Y;

            // calculate matrices
            var displayToScreenTransform = Matrix.Translation((float)-context.DisplayCenter.X, (float)+context.DisplayCenter.Y, 0) * Matrix.Scaling(scaleFactor, scaleFactor, 0);
            // Applied left to right: scan scale and flips, rotation, placement, the context's
            // global transform, the display transform, then camera view and projection.
            var rotation = Matrix.Scaling(scale) * rotationMatrix * Matrix.Translation(translation) * context.globalTransform * displayToScreenTransform * camera.View * camera.Projection;

            // setup for data rendering
            var rawValue = 1.0f;
            if (scanLayoutInfo.LockTexture == false) {
                
                // A reload is requested only when the scan's recorded layer or detail level
                // differs from the one now wanted. Locked textures are never reloaded here.
                if (scanLayoutInfo.TextureLayer != layerName || scanLayoutInfo.TextureDetailLevel != detailLevel) {
                    LoadTextureForScan(context, scanLayoutInfo, layerName, detailLevel);
                }
                if (viewLayer != null) {
                    rawValue = viewLayer.MeasurementType == (int) ZENRITIX.Data.Model.MeasurementType.RawValue ? 2.0f : 1.0f;
                }
                
            }

            // render
            if (CanRenderScan(scanLayoutInfo)) {
                graphicsDevice.DrawScan(scanLayoutInfo.DX11Texture, rotation, (float)context.View.MinimumDataPoint,
                                        (float)context.View.MaximumDataPoint, context.RenderRawValues ? 1 : 0,
                                        context.HideZeroValues ? 1 : 0, rawValue);
            }
        }



        private bool CanRenderScan(ScanLayoutInfo scanLayoutInfo) {
            // The scan draws only when its data is not missing and its TextureLayer equals its
            // PendingLayer. Otherwise it is skipped for this frame.
            if (scanLayoutInfo.DataMissing == false && scanLayoutInfo.TextureLayer == scanLayoutInfo.PendingLayer)
                return true;
            return false;
        }

        private void LoadTextureForScan(LayoutRenderContext context, ScanLayoutInfo scanLayoutInfo, string layerName, int detailLevel) {
            // Asynchronous loads leave DX11Texture untouched here, while the synchronous path
            // stores the returned texture straight away.
            if (context.LoadTexturesAsync) {
                textureLoader.LoadTextureAsync(scanLayoutInfo, context.Inspection, layerName, detailLevel);
            }
            else {
                scanLayoutInfo.DX11Texture = textureLoader.LoadTexture(scanLayoutInfo, context.Inspection, layerName, detailLevel);
            }
        }

        private bool IsValidContext(LayoutRenderContext context) {

            if (context.View == null || context.ScansToRender.Count == 0)
                return false;

            return true;
        }

        private void BindToGraphicsDevice(LayoutRenderContext context) {

            graphicsDevice.BeginScanRendering(renderTarget);

            // Overlay clears like Minimum but uses the default blend state. A blend mode outside
            // these three cases leaves the target uncleared and the blend state unchanged.
            switch (context.BlendMode) {
                case BlendMode.Minimum:
                    graphicsDevice.Clear(renderTarget, new SharpDX.Color4(FMAX, FMAX, FMAX, FMAX));
                    graphicsDevice.SetBlendState(graphicsDevice.BlendStates.MinBlendState);
                    break;

                case BlendMode.Overlay:
                    graphicsDevice.Clear(renderTarget, new SharpDX.Color4(FMAX, FMAX, FMAX, FMAX));
                    graphicsDevice.SetBlendState(graphicsDevice.BlendStates.DefaultBlendState);
                    break;

                case BlendMode.Maximum:
                    graphicsDevice.Clear(renderTarget, new SharpDX.Color4(FMIN, FMIN, FMIN, FMIN));
                    graphicsDevice.SetBlendState(graphicsDevice.BlendStates.MaxBlendState);
                    break;
            }

        }

        /// <summary>
        /// The target and camera are rebuilt together, on the first call or when the size changes,
        /// so the camera always has the target's width and height.
        /// </summary>
        private void SetSize(Size size) {
            if (renderTarget == null) {
                CreateRenderTarget(size);
                CreateCamera(size);
            }
            else if (renderTarget.Size != size) {
                // The old target is disposed before it is replaced, so its GPU resource is not
                // left behind.
                renderTarget.Dispose();
                CreateRenderTarget(size);
                CreateCamera(size);
            }
        }

        private void CreateCamera(Size size) {
            camera = new OrthographicCamera((float)size.Width, (float)size.Height);
        }

        private void CreateRenderTarget(Size size) {
            renderTarget = graphicsDevice.CreateDataTexture(size);
        }

        public void Dispose() {
            if (renderTarget != null)
                renderTarget.Dispose();
        }
    }
}
