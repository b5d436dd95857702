/*
 * Draws one string at a fixed position with its own font and brush, passing the text through the
 * engine's token replacement first, and offers a helper that measures a string without any screen
 * or printer graphics.
 */
using System.Drawing;

namespace MilaBex.Printing
{
    public class PrintPrimitiveText : IPrintPrimitive
    {
        private readonly SolidBrush _brush;
        private readonly string _text;
        private readonly Font _textFont;
        private Point _position;

        public PrintPrimitiveText(string buf, Point location, Font theFont, SolidBrush brush)
        {
            _text = buf;
            _position = location;
            _textFont = theFont;
            _brush = brush;
        }

        public float CalculateHeight(PrintEngine engine, Graphics graphics)
        {
            // The reserved height comes from the engine's PrintFont at the resolution of the given
            // graphics, not from the font stored in this primitive.
            return engine.PrintFont.GetHeight(graphics);
        }

        public void Draw(PrintEngine engine, Graphics graphics)
        {
            var r = new StringFormat();
            // Tokens are replaced at draw time, so the text shows the engine's values at printing
            // time, not at construction time.
            graphics.DrawString(engine.ReplaceTokens(_text), _textFont, _brush, _position.X, _position.Y, r);
        }

        public static SizeF StringSize(string text, Font font)
        {
            // A throwaway 200x200 bitmap supplies a Graphics object purely for MeasureString, so
            // no window or printer context is needed.
            using (var temp = new Bitmap(200, 200))
            using (var g = Graphics.FromImage(temp))
            {
                return g.MeasureString(text, font);
            }
        }
    }
}
