using System;
using System.Collections.Generic;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using SharpDX.Toolkit.Content;
using SharpDX.Toolkit.Graphics;
using DWriteFactory = SharpDX.DirectWrite.Factory;
using D2DFactory1 = SharpDX.Direct2D1.Factory;
using PixelFormat = SharpDX.Toolkit.Graphics.PixelFormat;

namespace Milabex.Graphics.Direct2D
{
    /// <summary>
    /// The Direct2D drawing surface the layout shapes draw on (ZENRITIX.Data IShape.Draw and DrawControlPoints).
    /// It keeps the transform and clip stacks, brushes and stroke styles, and forwards drawing to a Direct2D
    /// render target over <see cref="OutputTexture"/>. With the SharpDX.Toolkit stand-in there is no GPU
    /// texture to draw into, so no render target is made and drawing calls do nothing (a renderer is not
    /// rebuilt here); the factories are created when first asked for (they need Windows' Direct2D).
    /// </summary>
    public class Direct2DSurface : IDisposable
    {
        private readonly GraphicsDevice graphicsDevice;
        private readonly Stack<Matrix3x2> transforms = new Stack<Matrix3x2>();
        private readonly Dictionary<Color, SolidColorBrush> brushes = new Dictionary<Color, SolidColorBrush>();
        private D2DFactory1 d2dFactory;
        private DWriteFactory directWriteFactory;
        private StrokeStyle dashStrokeStyle;
        private TextFormat labelFormat;
        private bool antialiased = true;
        private int clipDepth;

        public Direct2DSurface(GraphicsDevice graphicsDevice, ContentManager content, int width, int height)
        {
            this.graphicsDevice = graphicsDevice;
            Content = content;
            Resize(width, height);
        }

        public ContentManager Content { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>The texture the surface draws into (composited by the renderers' quad pass).</summary>
        public RenderTarget2D OutputTexture { get; private set; }

        /// <summary>Direct2D target over OutputTexture; null where no GPU surface exists (the toolkit stand-in).</summary>
        public RenderTarget RenderTarget { get; protected set; }

        public D2DFactory1 D2DFactory
        {
            get { return d2dFactory ?? (d2dFactory = new D2DFactory1()); }
        }

        public DWriteFactory DirectWriteFactory
        {
            get { return directWriteFactory ?? (directWriteFactory = new DWriteFactory()); }
        }

        public StrokeStyle DashStrokeStyle
        {
            get { return dashStrokeStyle ?? (dashStrokeStyle = new StrokeStyle(D2DFactory, new StrokeStyleProperties { DashStyle = DashStyle.Dash })); }
        }

        public bool Antialiased
        {
            get { return antialiased; }
            set
            {
                antialiased = value;
                if (RenderTarget != null)
                    RenderTarget.AntialiasMode = value ? AntialiasMode.PerPrimitive : AntialiasMode.Aliased;
            }
        }

        /// <summary>The transform drawing goes through now (the product of the pushed ones).</summary>
        public Matrix3x2 Transform
        {
            get { return transforms.Count > 0 ? transforms.Peek() : Matrix3x2.Identity; }
        }

        public void Resize(int width, int height)
        {
            Width = Math.Max(1, width);
            Height = Math.Max(1, height);

            if (OutputTexture != null)
                OutputTexture.Dispose();
            OutputTexture = graphicsDevice != null ? RenderTarget2D.New(graphicsDevice, Width, Height, PixelFormat.B8G8R8A8.UNorm) : null;
        }

        public void BeginDraw(Color4 clearColor)
        {
            transforms.Clear();
            clipDepth = 0;
            if (RenderTarget != null)
            {
                RenderTarget.BeginDraw();
                RenderTarget.Transform = Matrix3x2.Identity;
                RenderTarget.Clear(clearColor);
            }
        }

        public void EndDraw()
        {
            while (clipDepth > 0)
                PopClip();
            transforms.Clear();
            if (RenderTarget != null)
                RenderTarget.EndDraw();
        }

        /// <summary>Applies <paramref name="transform"/> before the current transform.</summary>
        public void PushTransform(Matrix3x2 transform)
        {
            transforms.Push(transform * Transform);
            ApplyTransform();
        }

        public void PopTransform()
        {
            if (transforms.Count > 0)
                transforms.Pop();
            ApplyTransform();
        }

        public void PushClip(RectangleF clip)
        {
            clipDepth++;
            if (RenderTarget != null)
                RenderTarget.PushAxisAlignedClip(clip, Antialiased ? AntialiasMode.PerPrimitive : AntialiasMode.Aliased);
        }

        public void PopClip()
        {
            if (clipDepth == 0)
                return;
            clipDepth--;
            if (RenderTarget != null)
                RenderTarget.PopAxisAlignedClip();
        }

        /// <summary>A solid brush of the colour, kept for reuse; null without a render target.</summary>
        public SolidColorBrush GetBrush(Color color)
        {
            if (RenderTarget == null)
                return null;

            SolidColorBrush brush;
            if (!brushes.TryGetValue(color, out brush))
            {
                brush = new SolidColorBrush(RenderTarget, color);
                brushes[color] = brush;
            }
            return brush;
        }

        public void DrawLine(Vector2 point0, Vector2 point1, Brush brush, float strokeWidth, StrokeStyle strokeStyle = null)
        {
            if (RenderTarget != null && brush != null)
                RenderTarget.DrawLine(point0, point1, brush, strokeWidth, strokeStyle);
        }

        /// <summary>
        /// Draws an arrow head at <paramref name="location"/> pointing along <paramref name="direction"/>;
        /// its sides are <paramref name="distance"/> long (in screen units: scaled by strokeWidth).
        /// </summary>
        public void DrawArrow(Vector2 location, Vector2 direction, Brush brush, float distance = 10, float strokeWidth = 1)
        {
            if (direction == Vector2.Zero)
                return;

            direction.Normalize();
            float length = distance * strokeWidth;
            var back = -direction * length;
            var side = new Vector2(-direction.Y, direction.X) * (length * 0.5f);

            DrawLine(location, location + back + side, brush, strokeWidth);
            DrawLine(location, location + back - side, brush, strokeWidth);
        }

        /// <summary>
        /// Draws a text label on a filled box at <paramref name="position"/> (centred there when
        /// <paramref name="allowOverflow"/>). The long text is used where it fits in <paramref name="bounds"/>,
        /// else the short one, as <paramref name="hideMode"/> says. Sizes are in screen units, scaled by
        /// <paramref name="inverseZoom"/>.
        /// </summary>
        public void DrawLabel(Vector2 position, string text, string longText, Brush textBrush, Brush labelBrush, float inverseZoom,
            RectangleF bounds, LabelHideMode hideMode, bool allowOverflow = false)
        {
            if (RenderTarget == null)
                return;

            if (hideMode == LabelHideMode.OffScreen && !bounds.Contains(position))
                return;

            if (labelFormat == null)
                labelFormat = new TextFormat(DirectWriteFactory, "Arial", 12f);

            string shown = text ?? "";
            using (var shortLayout = new TextLayout(DirectWriteFactory, shown, labelFormat, 4000f, 100f))
            {
                float scale = inverseZoom;
                float width = (shortLayout.Metrics.Width + 4) * scale;
                float height = (shortLayout.Metrics.Height + 2) * scale;

                if (!string.IsNullOrEmpty(longText))
                {
                    using (var longLayout = new TextLayout(DirectWriteFactory, longText, labelFormat, 4000f, 100f))
                    {
                        float longWidth = (longLayout.Metrics.Width + 4) * scale;
                        if (longWidth <= bounds.Width || hideMode == LabelHideMode.Never)
                        {
                            shown = longText;
                            width = longWidth;
                        }
                        else if (hideMode == LabelHideMode.IfOtherVisible)
                        {
                            return;
                        }
                    }
                }

                if (!allowOverflow && (hideMode == LabelHideMode.Always || hideMode == LabelHideMode.MissingData)
                    && (width > bounds.Width || height > bounds.Height))
                    return;

                var topLeft = allowOverflow ? position - new Vector2(width / 2, height / 2) : position;
                var box = new RectangleF(topLeft.X, topLeft.Y, width, height);
                if (labelBrush != null)
                    RenderTarget.FillRectangle(box, labelBrush);

                PushTransform(Matrix3x2.Scaling(scale) * Matrix3x2.Translation(topLeft.X + 2 * scale, topLeft.Y + scale));
                using (var layout = new TextLayout(DirectWriteFactory, shown, labelFormat, 4000f, 100f))
                    DrawText(Vector2.Zero, layout, textBrush);
                PopTransform();
            }
        }

        public void DrawText(Vector2 origin, TextLayout textLayout, Brush brush, DrawTextOptions options = DrawTextOptions.None)
        {
            if (RenderTarget != null && brush != null)
                RenderTarget.DrawTextLayout(origin, textLayout, brush, options);
        }

        public void DrawRectangle(RectangleF rectangle, Brush brush, float strokeWidth, StrokeStyle strokeStyle = null)
        {
            if (RenderTarget != null && brush != null)
                RenderTarget.DrawRectangle(rectangle, brush, strokeWidth, strokeStyle);
        }

        public void FillRectangle(RectangleF rectangle, Brush brush)
        {
            if (RenderTarget != null && brush != null)
                RenderTarget.FillRectangle(rectangle, brush);
        }

        public void DrawEllipse(Ellipse ellipse, Brush brush, float strokeWidth, StrokeStyle strokeStyle = null)
        {
            if (RenderTarget != null && brush != null)
                RenderTarget.DrawEllipse(ellipse, brush, strokeWidth, strokeStyle);
        }

        public void FillEllipse(Ellipse ellipse, Brush brush)
        {
            if (RenderTarget != null && brush != null)
                RenderTarget.FillEllipse(ellipse, brush);
        }

        public void DrawGeometry(Geometry geometry, Brush brush, float strokeWidth, StrokeStyle strokeStyle = null)
        {
            if (RenderTarget != null && brush != null && geometry != null)
                RenderTarget.DrawGeometry(geometry, brush, strokeWidth, strokeStyle);
        }

        public void FillGeometry(Geometry geometry, Brush brush)
        {
            if (RenderTarget != null && brush != null && geometry != null)
                RenderTarget.FillGeometry(geometry, brush);
        }

        public void Dispose()
        {
            foreach (var brush in brushes.Values)
                brush.Dispose();
            brushes.Clear();
            if (labelFormat != null) labelFormat.Dispose();
            if (dashStrokeStyle != null) dashStrokeStyle.Dispose();
            if (RenderTarget != null) RenderTarget.Dispose();
            if (OutputTexture != null) OutputTexture.Dispose();
            if (directWriteFactory != null) directWriteFactory.Dispose();
            if (d2dFactory != null) d2dFactory.Dispose();
        }

        private void ApplyTransform()
        {
            if (RenderTarget != null)
                RenderTarget.Transform = Transform;
        }
    }
}
