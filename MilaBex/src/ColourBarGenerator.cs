using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;

namespace MilaBex
{
    /// <summary>
    /// Gives the colour for a ratio from 0 to 1 by the bands of a ColourSettingsList, blending
    /// linearly inside a band. A ratio before the first band takes its start colour, one after the
    /// last band its end colour. With a threshold, ratios below it are transparent.
    /// </summary>
    public class ColourBarGenerator
    {
        private readonly ColourSettings[] bands;

        public ColourBarGenerator(ColourSettingsList colours)
        {
            bands = (colours ?? new ColourSettingsList()).OrderBy(c => c.startRatio).ToArray();
        }

        public Color GetColor(float ratio)
        {
            if (bands.Length == 0)
            {
                var grey = (int)Math.Round(255 * Math.Max(0, Math.Min(1, ratio)));
                return Color.FromArgb(grey, grey, grey);
            }
            if (ratio <= bands[0].startRatio)
                return bands[0].ColourStart;
            foreach (var band in bands)
            {
                if (ratio > band.endRatio)
                    continue;
                if (ratio < band.startRatio)
                    return band.ColourStart;
                var span = band.endRatio - band.startRatio;
                var t = span <= 0 ? 1f : (ratio - band.startRatio) / span;
                return Blend(band.ColourStart, band.ColourEnd, t);
            }
            return bands[bands.Length - 1].ColourEnd;
        }

        public Color GetColor(float ratio, float threshold)
        {
            return ratio < threshold ? Color.Transparent : GetColor(ratio);
        }

        /// <summary>
        /// count colours evenly from ratio 0 to ratio 1.
        /// </summary>
        public Color[] GetColorList(int count, float threshold)
        {
            var colours = new Color[count];
            for (var i = 0; i < count; i++)
                colours[i] = GetColor(count > 1 ? (float)i / (count - 1) : 0f, threshold);
            return colours;
        }

        public ColorPalette GetPalette(ColorPalette palette, float threshold)
        {
            var colours = GetColorList(palette.Entries.Length, threshold);
            for (var i = 0; i < colours.Length; i++)
                palette.Entries[i] = colours[i];
            return palette;
        }

        /// <summary>
        /// The bands as a gradient blend from position 0 to 1, for a LinearGradientBrush.
        /// </summary>
        public static ColorBlend GetColorBlend(ColourSettingsList colours)
        {
            var generator = new ColourBarGenerator(colours);
            var positions = new[] { 0f }
                .Concat(generator.bands.SelectMany(b => new[] { b.startRatio, b.endRatio }))
                .Concat(new[] { 1f })
                .Select(p => Math.Max(0f, Math.Min(1f, p)))
                .Distinct()
                .OrderBy(p => p)
                .ToArray();
            return new ColorBlend(positions.Length)
            {
                Positions = positions,
                Colors = positions.Select(p => generator.GetColor(p)).ToArray()
            };
        }

        private static Color Blend(Color from, Color to, float t)
        {
            t = Math.Max(0, Math.Min(1, t));
            Func<int, int, int> mix = (a, b) => (int)Math.Round(a + (b - a) * t);
            return Color.FromArgb(mix(from.A, to.A), mix(from.R, to.R), mix(from.G, to.G), mix(from.B, to.B));
        }
    }
}
