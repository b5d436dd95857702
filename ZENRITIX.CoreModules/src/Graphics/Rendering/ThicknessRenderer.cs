/*
 * Rasterises the thickness of every visible shape that implements IHasThickness into a new BGRA
 * render target the size of the bounds. Shapes draw through a Direct2D surface under the view
 * transform, and the quad renderer then copies the surface output onto the target. The caller
 * receives the new target and owns it.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.Data.Model;
using SharpDX;
using SharpDX.Toolkit.Graphics;
using Milabex.Graphics.Direct2D;
using System;
using System.Collections.Generic;

namespace ZENRITIX.CoreModules.Graphics.Rendering {
    public static class ThicknessRenderer {
        public static RenderTarget2D RenderThicknessTexture(System.Windows.Rect bounds, Matrix3x2 viewTransform, double displayZoom, GraphicsDevice graphicsDevice, Direct2DSurface direct2DSurface, ZENRITIX.Core.Graphics.Framework.QuadRenderer quadRenderer, List<IShape> visibleShapes)
        {
            // Sizes are rounded up, so bounds of 100.2 by 50 give a 101 by 50 target.
            var width = (int)Math.Ceiling(bounds.Width);
            var height = (int)Math.Ceiling(bounds.Height);
            var renderTarget = RenderTarget2D.New(graphicsDevice, width, height, SharpDX.Toolkit.Graphics.PixelFormat.B8G8R8A8.UNorm, TextureFlags.ShaderResource | TextureFlags.RenderTarget, 1);
            graphicsDevice.SetRenderTargets(renderTarget);
            graphicsDevice.SetViewport(0, 0, width, height);
            graphicsDevice.Clear(renderTarget, new Color4(0f, 0f, 0f, 0f));
            direct2DSurface.PushTransform(viewTransform);
            direct2DSurface.BeginDraw(new Color4(0f, 0f, 0f, 0f));
            // Turning antialiasing off keeps shape edges free of blended partial values.
            direct2DSurface.Antialiased = false;

            foreach (var visibleShape in visibleShapes) {
                if (visibleShape is IHasThickness) {
                    var drawableShape = visibleShape as IHasThickness;
                    drawableShape.DrawThickness(direct2DSurface, displayZoom);
                }
            }

            direct2DSurface.EndDraw();
            quadRenderer.Draw(direct2DSurface.OutputTexture);
            // Unbinding lets the returned target be sampled as a shader resource, which Direct3D
            // forbids while it is still bound for output.
            graphicsDevice.SetRenderTargets(null);
            direct2DSurface.PopTransform();
            return renderTarget;
        }
    }
}
