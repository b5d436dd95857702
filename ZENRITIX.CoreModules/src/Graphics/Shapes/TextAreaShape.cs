/*
 * Wraps a TextArea model as a selectable annotation shape whose text is laid out with DirectWrite
 * inside the rectangle spanned by the model's start and end coordinates. Every setter that changes
 * geometry, font or text writes through to the TextArea and then rebuilds the cached
 * TextFormat/TextLayout pair, and the geometry setters also recompute bounds. Draw renders that
 * cached layout at the top-left corner. In edit mode with CaretVisible set, Draw also draws a
 * caret line placed by hit-testing CaretPosition against the same layout. HitTestPoint uses the
 * layout to map a point to a text position and returns null until a layout exists.
 */
using ZENRITIX.CoreModules.Services.Properties;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.Graphics.Direct2D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX;
using Bool = SharpDX.Mathematics.Interop.RawBool;
using System.Windows;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    using Matrix3x2 = SharpDX.Matrix3x2;
    using Vector2 = SharpDX.Vector2;
    using Color = SharpDX.Color;
    using Point = System.Windows.Point;
    using Brush = SharpDX.Direct2D1.Brush;
    using Direct2DSurface = Milabex.Graphics.Direct2D.Direct2DSurface;
    using DrawTextOptions = SharpDX.Direct2D1.DrawTextOptions;
    using System.ComponentModel;
    using SharpDX.DirectWrite;
    
    public class TextAreaShape : BaseShape, IRequiresFont, ISelectable
    {
        /// <summary>
        /// The model owns all geometry, font and text; the shape keeps no separate copy, so every
        /// property reads and writes it directly.
        /// </summary>
        private TextArea textArea;
        /// <summary>
        /// DirectWrite resources built only by CreateTextLayout; both stay null until the box first
        /// has positive width and height.
        /// </summary>
        private TextFormat textFormat;
        private TextLayout textLayout;
        private bool inEditMode;
        /// <summary>
        /// Text index handed to HitTestTextPosition in Draw; nothing here clamps it to the text
        /// length.
        /// </summary>
        private int caretPosition;

        public bool CaretVisible
        { get; set; }

        public TextAreaShape(TextArea textArea, LayoutManager layoutManager) : base(layoutManager)
        {
            this.textArea = textArea;

            RenderLayer = RenderLayer.Annotation;

            // Each control point gets a getter lambda rather than a fixed point, so it always
            // reports the corner's current value after moves or resizes.
            ControlPoints.Add(new ControlPoint(this, () => TopLeft));
            ControlPoints.Add(new ControlPoint(this, () => TopRight));
            ControlPoints.Add(new ControlPoint(this, () => BottomLeft));
            ControlPoints.Add(new ControlPoint(this, () => BottomRight));

            // If the initial box is degenerate, no layout is built, and Draw and HitTestPoint then
            // skip the text.
            CreateTextLayout();
        }

        public void SetFont(string fontName, int fontSize)
        {
            textArea.FontName = fontName;
            textArea.FontSize = fontSize;

            // A TextFormat fixes font name and size when created, so a font change needs a full
            // rebuild.
            CreateTextLayout();
        }

        public string FontName
        {
            get { return textArea.FontName; }
        }

        public int FontSize
        {
            get { return textArea.FontSize; }
        }

        public override void Move(double dX, double dY)
        {
            // Both corners shift by the same delta, so Width and Height are unchanged.
            textArea.StartX += dX;
            textArea.StartY += dY;
            textArea.EndX += dX;
            textArea.EndY += dY;

            CalculateBounds();
            CreateTextLayout();
        }

        public bool InEditMode
        {
            get { return this.inEditMode; }
            set { this.inEditMode = value; }
        }

        public int CaretPosition
        {
            get { return this.caretPosition; }
            set { this.caretPosition = value; }
        }

        public Point TopLeft
        {
            // Start is the top-left corner and End the bottom-right, with Y growing upward (see
            // Height).
            get { return new Point(textArea.StartX, textArea.StartY); }
            set
            {
                textArea.StartX = value.X;
                textArea.StartY = value.Y;

                CreateTextLayout();
                CalculateBounds();
            }
        }

        public Point TopRight
        {
            // Mixes End's X with Start's Y, so setting it moves the right and top edges only.
            get { return new Point(textArea.EndX, textArea.StartY); }
            set
            {
                textArea.EndX = value.X;
                textArea.StartY = value.Y;

                CreateTextLayout();
                CalculateBounds();
            }
        }

        public Point BottomLeft
        {
            get { return new Point(textArea.StartX, textArea.EndY); }
            set
            {
                textArea.StartX = value.X;
                textArea.EndY = value.Y;

                CreateTextLayout();
                CalculateBounds();
            }
        }

        public Point BottomRight
        {
            get { return new Point(textArea.EndX, textArea.EndY); }
            set
            {
                textArea.EndX = value.X;
                textArea.EndY = value.Y;

                CreateTextLayout();
                CalculateBounds();
            }
        }

        public double X
        {
            get { return textArea.StartX; }
            set
            {
                // Moves only the left edge, since EndX stays put: StartX 10, EndX 110, X = 30
                // gives Width 80. An equal value skips the rebuild.
                if (textArea.StartX != value)
                {
                    textArea.StartX = value;
                    CreateTextLayout();
                    CalculateBounds();
                }
            }
        }

        public double Y
        {
            get { return textArea.StartY; }
            set
            {
                if (textArea.StartY != value)
                {
                    textArea.StartY = value;
                    CreateTextLayout();
                    CalculateBounds();
                }
            }
        }

        public double Width
        {
            get { return textArea.EndX - textArea.StartX; }
            set
            {
                // Keeps the left edge fixed and moves the right edge.
                textArea.EndX = textArea.StartX + value;

                CreateTextLayout();
                CalculateBounds();
            }
        }

        public double Height
        {
            // Top minus bottom, because world Y grows upward: StartY 200, EndY 150 gives 50. The
            // setter keeps the top fixed and moves EndY down.
            get { return textArea.StartY - textArea.EndY; }
            set
            {
                textArea.EndY = textArea.StartY - value;

                CreateTextLayout();
                CalculateBounds();
            }
        }        

        public string Text
        {
            get { return textArea.Text; }
            set
            {
                // Bounds are not recomputed because the box is unchanged; the text wraps and clips
                // inside it.
                textArea.Text = value;
                CreateTextLayout();
            }
        }

        private void CreateTextLayout()
        {
            // A zero or negative size, for example after corners are dragged past each other,
            // leaves the previous format and layout in place rather than clearing them.
            if (Width > 0 && Height > 0)
            {                
                // The old DirectWrite objects are disposed before being replaced, since they hold
                // unmanaged resources.
                if (textFormat != null)
                {
                   textFormat.Dispose();
                }

                if (textLayout != null)
                {
                    textLayout.Dispose();
                }

                textFormat = new TextFormat(LayoutManager.Renderer.Direct2DSurface.DirectWriteFactory, textArea.FontName, textArea.FontSize);
                // Width and Height become the layout's maximum size, so text wraps at the box's
                // right edge.
                textLayout = new TextLayout(LayoutManager.Renderer.Direct2DSurface.DirectWriteFactory, textArea.Text, textFormat, (float)Width, (float)Height);                
            }
        }

        /// <summary>
        /// The point is taken in layout coordinates, relative to the box's top-left. DirectWrite's
        /// isInside result is discarded.
        /// </summary>
        public HitTestMetrics? HitTestPoint(Point point, out Bool isTrailingHit)
        {
            if (textLayout == null)
            {
                isTrailingHit = false;
                return null;
            }

            Bool isInside;
            return textLayout.HitTestPoint((float)point.X, (float)point.Y, out isTrailingHit, out isInside);
        }

        public override void CalculateBounds()
        {
            // Rect built from two points takes the min and max of each axis, so WorldBounds stays
            // valid whichever corner is larger.
            WorldBounds = new Rect(TopLeft, BottomRight);
            Bounds = new Rect(0, 0, WorldBounds.Width, WorldBounds.Height);

            // Listeners are notified on every recompute, including the recompute done for each
            // corner or size change.
            RaiseBoundsChanged();
        }

        public override bool InActualBounds(Point worldPosition, double displayZoom)
        {
            return base.InActualBounds(worldPosition, displayZoom);
        }

        public override void Draw(Direct2DSurface surface, double displayZoom, Matrix3x2 globalTransform, RenderLayer renderLayer, bool inverted)
        {
            surface.PushTransform(globalTransform);

            float invertedZoom = (float)(1 / displayZoom);
            // Equals 2 × displayZoom: at zoom 0.5, invertedZoom is 2 and the caret width is 1.
            float controlPointSize = (float)((2) / invertedZoom);

            Brush strokeBrush;

            // FillColor, when set, serves as the text colour; otherwise the default stroke brush
            // is used, which depends on inverted.
            if (FillColor.HasValue)
            {
                strokeBrush = surface.GetBrush(FillColor.Value);
            }
            else
            {
                strokeBrush = GetDefaultStrokeBrush(surface, inverted);
            }

            Brush controlPointBrush = GetDefaultStrokeBrush(surface, inverted);

            // World Y grows upward, so the Y of the top-left is inverted for the surface.
            Vector2 topLeft = TopLeft.ToVector2WithInvertedY();

            if (Width > 0 && Height > 0 && textLayout != null)
            {
                // Clip keeps glyphs inside the layout box.
                surface.DrawText(topLeft, textLayout, strokeBrush, DrawTextOptions.Clip);
            }

            if (inEditMode && CaretVisible && textLayout != null)
            {
                float caretX, caretY;
                // Gives the caret's offset from the layout origin at the leading edge (false) of
                // the character at caretPosition.
                textLayout.HitTestTextPosition(caretPosition, false, out caretX, out caretY);
                // An average line height: three lines totalling 48 units give 16, so mixed line
                // heights make it approximate.
                float lineHeight = textLayout.Metrics.Height / textLayout.Metrics.LineCount;
                // Clipping to the box keeps a caret placed below the visible lines from drawing
                // outside it.
                surface.PushClip(new RectangleF(topLeft.X, topLeft.Y, (float)Width, (float)Height));
                surface.DrawLine(new Vector2(topLeft.X + caretX, topLeft.Y + caretY), new Vector2(topLeft.X + caretX, topLeft.Y + caretY + lineHeight), controlPointBrush, controlPointSize);
                surface.PopClip();
            }

            surface.PopTransform();
        }

        public override object GetProperties()
        {
            return new TextShapeProperties(this, LayoutManager);
        }

        /// <summary>
        /// Browsable(false) hides this property from property grids.
        /// </summary>
        [Browsable(false)]
        public override StrokeRenderingMode StrokeRenderingMode { get; set; }
    }
}
