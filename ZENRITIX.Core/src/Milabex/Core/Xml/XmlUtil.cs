using System;
using System.Globalization;
using System.Windows.Media;

namespace Milabex.Core.Xml
{
    /// <summary>
    /// Reads the values of the colour settings XML (ColorSettings.Save writes them): colours as a
    /// 32-bit integer of the bytes B, G, R, A, numbers as written with '.' or the current culture.
    /// Here, not in Milabex.Core, because the colour is a WPF type.
    /// </summary>
    public static class XmlUtil
    {
        public static Color ParseColor(string value)
        {
            byte[] bytes = BitConverter.GetBytes(int.Parse(value.Trim(), CultureInfo.InvariantCulture));
            return Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]);
        }

        public static double ParseDouble(string value)
        {
            double result;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                return result;
            return double.Parse(value, NumberStyles.Float, CultureInfo.CurrentCulture);
        }
    }
}
