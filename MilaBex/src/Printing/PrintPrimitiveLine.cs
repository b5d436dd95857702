/*
 * Draws one straight line between two fixed points as a report print primitive, and always
 * reserves a constant 5 units of height when the engine lays it out.
 */
using System.Drawing;

namespace MilaBex.Printing
{
    public class PrintPrimitiveLine : IPrintPrimitive
    {
        private readonly Point _finish;
        private readonly Point _start;

        public PrintPrimitiveLine(Point start, Point end)
        {
            _start = start;
            _finish = end;
        }

        public float CalculateHeight(PrintEngine engine, Graphics graphics)
        {
            return 5f;
        }

        public void Draw(PrintEngine engine, Graphics graphics)
        {
            // The pen is one unit wide and takes its colour from the engine's shared print brush.
            using (var p = new Pen(engine.PrintBrush, 1f))
            {
                graphics.DrawLine(p, _start, _finish);
            }
        }
    }
}
