using System;
using System.Globalization;

namespace Milabex.Graphics
{
    /// <summary>
    /// Colours as the database and the gate files store them: HTML strings (#AARRGGBB, #RRGGBB, #RGB)
    /// and ABGR hex strings (AABBGGRR).
    /// </summary>
    public static class ColorHelper
    {
        public static SharpDX.Color? FromHTMLFormattedString(string html)
        {
            if (string.IsNullOrWhiteSpace(html))
                return null;
            var hex = html.Trim().TrimStart('#');
            if (hex.Length == 3)
                hex = string.Concat(hex[0], hex[0], hex[1], hex[1], hex[2], hex[2]);
            if (hex.Length == 6)
                hex = "FF" + hex;
            uint argb;
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb))
                return null;
            return new SharpDX.Color((byte)(argb >> 16), (byte)(argb >> 8), (byte)argb, (byte)(argb >> 24));
        }

        public static string ToHTMLFormattedString(SharpDX.Color color)
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
        }

        public static System.Windows.Media.Color ConvertFromABGRString(string abgr)
        {
            var abgrValue = uint.Parse(abgr.Trim().TrimStart('#'), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return System.Windows.Media.Color.FromArgb((byte)(abgrValue >> 24), (byte)abgrValue, (byte)(abgrValue >> 8), (byte)(abgrValue >> 16));
        }
    }
}

namespace Milabex.Core
{
    /// <summary>
    /// Conversions between WPF colours and the renderer's SharpDX colours.
    /// </summary>
    public static class ColorExtensions
    {
        public static System.Windows.Media.Color ToWpfColor(this SharpDX.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static SharpDX.Color4 ToSharpDXColor4(this System.Windows.Media.Color color)
        {
            return new SharpDX.Color(color.R, color.G, color.B, color.A).ToColor4();
        }

        public static string ToHtmlColor(this System.Windows.Media.Color color)
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
        }
    }
}
