using System.Collections.Generic;
using System.Drawing;

namespace MilaBex.Printing
{
    /// <summary>
    /// A printed element: how much height it takes and how it draws itself.
    /// </summary>
    public interface IPrintPrimitive
    {
        float CalculateHeight(PrintEngine engine, Graphics graphics);
        void Draw(PrintEngine engine, Graphics graphics);
    }

    /// <summary>
    /// What the print primitives share: the brush and font, and the tokens ("[name]") that are
    /// replaced in printed text.
    /// </summary>
    public class PrintEngine
    {
        public Brush PrintBrush = Brushes.Black;
        public Font PrintFont = new Font(FontFamily.GenericSansSerif, 10f);
        public Dictionary<string, string> Tokens = new Dictionary<string, string>();

        public string ReplaceTokens(string text)
        {
            if (text == null)
                return null;
            foreach (var token in Tokens)
                text = text.Replace("[" + token.Key + "]", token.Value);
            return text;
        }
    }
}
