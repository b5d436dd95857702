using SharpDX;
using SharpDX.Direct2D1;

namespace Milabex.Graphics.Direct2D
{
    /// <summary>
    /// One filled and stroked figure read from XAML (a &lt;Path&gt; element) by <see cref="PathParser"/>.
    /// </summary>
    public class Path
    {
        public string Name { get; set; }

        public PathGeometry PathGeometry { get; set; }

        public Color FillColor { get; set; }

        public Color StrokeColor { get; set; }

        public float StrokeThickness { get; set; } = 1.0f;
    }
}
