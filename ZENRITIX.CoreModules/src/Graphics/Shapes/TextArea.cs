namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    /// <summary>
    /// The text and frame that a TextAreaShape draws.
    /// </summary>
    public class TextArea
    {
        public string Text { get; set; }
        public string FontName { get; set; }
        public int FontSize { get; set; }
        public double StartX { get; set; }
        public double StartY { get; set; }
        public double EndX { get; set; }
        public double EndY { get; set; }
    }
}
