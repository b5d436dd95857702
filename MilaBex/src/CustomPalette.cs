/*
 * Builds colour tables for 8-bit indexed scan images, mostly from a ramp t = n / (count − 1) that
 * runs from 0 at the first entry to 1 at the last. The static palette methods write colours
 * straight into the entries of the ColorPalette they are given and return that same object, so a
 * caller must assign it back to a bitmap's Palette, as GetYImage does. Summer, Autumn, Winter and
 * Cool only read the palette's entry count and return a separate count×4 table of alpha, red,
 * green and blue. Jet's palette overload fills from its array overload, and FromGenerator samples
 * a ColourBarGenerator instead of a ramp.
 */
using System;
using System.Drawing.Imaging;
using System.Linq;

namespace MilaBex
{
    public class CustomPalette
    {
        /// <summary>
        /// Red stays at 255, green rises with the ramp and blue stays 0; with 256 entries, entry
        /// 128 gets green (int)(255 × 128/255) = 128.
        /// </summary>
        public static ColorPalette Spring(ColorPalette original, int alphaValue)
        {
            int mapEntriesCount = original.Entries.Length;
            float[] colormapIndex = new float[mapEntriesCount];
            for (int n = 0; n < mapEntriesCount; n++)
            {
                // The ramp needs at least two entries, since with one the divisor count − 1 is
                // zero.
                colormapIndex[n] = 1f * n / (mapEntriesCount - 1);
                original.Entries[n] = System.Drawing.Color.FromArgb(alphaValue, 255, (int)(255f * colormapIndex[n]), 0);
            }

            return original;
        }

        /// <summary>
        /// Returns one row per palette entry with columns alpha, red, green, blue, leaving the
        /// palette untouched: red rises 0→255, green 127→255 and blue is fixed at 102.
        /// </summary>
        public int[,] Summer(ColorPalette original, int alphaValue)
        {
            int mapEntriesCount = original.Entries.Length;
            int[,] colorMap = new int[mapEntriesCount, 4];
            float[] colormapIndex = new float[mapEntriesCount];
            for (int n = 0; n < mapEntriesCount; n++)
            {
                colormapIndex[n] = 1f * n / (mapEntriesCount - 1);
                colorMap[n, 0] = alphaValue;
                colorMap[n, 1] = (int)(255f * colormapIndex[n]);
                // Green starts at half strength: entry 0 gives (int)127.5 = 127 and the last entry
                // gives 255.
                colorMap[n, 2] = (int)(127.5f * (1f + colormapIndex[n]));
                colorMap[n, 3] = 102;
            }

            return colorMap;
        }

        /// <summary>
        /// Same table layout as Summer: red fixed at 255, green rising 0→255, blue 0.
        /// </summary>
        public int[,] Autumn(ColorPalette original, int alphaValue)
        {
            int mapEntriesCount = original.Entries.Length;
            int[,] colorMap = new int[mapEntriesCount, 4];
            float[] colormapIndex = new float[mapEntriesCount];
            for (int n = 0; n < mapEntriesCount; n++)
            {
                colormapIndex[n] = 1f * n / (mapEntriesCount - 1);
                colorMap[n, 0] = alphaValue;
                colorMap[n, 1] = 255;
                colorMap[n, 2] = (int)(255f * colormapIndex[n]);
                colorMap[n, 3] = 0;
            }

            return colorMap;
        }

        /// <summary>
        /// Same table layout: red 0, green rising 0→255, blue falling from 255 to half.
        /// </summary>
        public int[,] Winter(ColorPalette original, int alphaValue)
        {
            int mapEntriesCount = original.Entries.Length;
            int[,] colorMap = new int[mapEntriesCount, 4];
            float[] colormapIndex = new float[mapEntriesCount];
            for (int n = 0; n < mapEntriesCount; n++)
            {
                colormapIndex[n] = 1f * n / (mapEntriesCount - 1);
                colorMap[n, 0] = alphaValue;
                colorMap[n, 1] = 0;
                colorMap[n, 2] = (int)(255f * colormapIndex[n]);
                // Blue falls to half strength, so the last entry gives (int)(255 × 0.5) = 127.
                colorMap[n, 3] = (int)(255f * (1f - 0.5f * colormapIndex[n]));
            }

            return colorMap;
        }

        /// <summary>
        /// Returns a new array of grey levels spread evenly from 0 to 255; for length 256, entry
        /// 128 gets (int)(255 × 128 / 255) = 128.
        /// </summary>
        public static System.Drawing.Color[] Gray(int colormapLength, int alphaValue)
        {
            System.Drawing.Color[] colorMap = new System.Drawing.Color[colormapLength];
            for (int i = 0; i < colorMap.Length; i++)
            {
                int greyscale = (int)(255d * i / (colorMap.Length - 1));
                colorMap[i] = System.Drawing.Color.FromArgb(alphaValue, greyscale, greyscale, greyscale);
            }

            return colorMap;
        }

        /// <summary>
        /// Same grey ramp as the array overload, written in place into the given palette's entries.
        /// </summary>
        public static System.Drawing.Imaging.ColorPalette Gray(System.Drawing.Imaging.ColorPalette original, int alphaValue)
        {
            for (int i = 0; i < original.Entries.Length; i++)
            {
                int greyscale = (int)(255d * i / (original.Entries.Length - 1));
                original.Entries[i] = System.Drawing.Color.FromArgb(alphaValue, greyscale, greyscale, greyscale);
            }

            return original;
        }

        /// <summary>
        /// Fills the palette from nine fixed colours in equal bands across its entries.
        /// </summary>
        public static System.Drawing.Imaging.ColorPalette Seq(System.Drawing.Imaging.ColorPalette original, int alphaValue)
        {
            System.Drawing.Color[] colorMap = new System.Drawing.Color[9];
            colorMap[0] = System.Drawing.Color.FromArgb(247, 252, 253);
            colorMap[1] = System.Drawing.Color.FromArgb(224, 236, 244);
            colorMap[2] = System.Drawing.Color.FromArgb(191, 211, 230);
            colorMap[3] = System.Drawing.Color.FromArgb(158, 188, 218);
            colorMap[4] = System.Drawing.Color.FromArgb(140, 150, 198);
            colorMap[5] = System.Drawing.Color.FromArgb(140, 107, 177);
            colorMap[6] = System.Drawing.Color.FromArgb(136, 65, 157);
            colorMap[7] = System.Drawing.Color.FromArgb(129, 15, 124);
            colorMap[8] = System.Drawing.Color.FromArgb(77, 0, 75);

            for (int i = 0; i < original.Entries.Length; i++)
            {
                // Entry i takes colour i × 9 / count, capped at the last index, so the nine colours
                // fill equal bands across the palette, each with the given alpha.
                original.Entries[i] = System.Drawing.Color.FromArgb(alphaValue, colorMap[Math.Min(i * colorMap.Length / original.Entries.Length, colorMap.Length - 1)]);
            }

            return original;
        }

        /// <summary>
        /// Lays one shared trapezoid x (rising ramp, plateau of ones, falling ramp) onto each
        /// channel at a different start: green at ceil(n/2) − mod, red n entries later and blue n
        /// entries earlier, so blue's start is cut off below index 0; entries no trapezoid reaches
        /// stay 0.
        /// </summary>
        public static System.Drawing.Color[] Jet(int colormapLength, int alphaValue)
        {
            System.Drawing.Color[] colormap = new System.Drawing.Color[colormapLength];
            float[,] colors = new float[colormapLength, 3];
            // n is a quarter of the length rounded up; for 256 entries n = 64, x has 3n − 1 = 191
            // values, and im, iu and id start at 32, 96 and −32.
            int n = (int)Math.Ceiling(colormapLength / 4.0);
            int mod = 0;
            float[] x = new float[3 * n - 1];
            int[] iu = new int[x.Length];
            int[] im = new int[x.Length];
            int[] id = new int[x.Length];

            // mod moves all three channels one place down when the length leaves remainder 1 after
            // division by 4.
            if (colormapLength % 4 == 1)
            {
                mod = 1;
            }

            // ----- HELPING VECTORS -----
            for (int i = 0; i < x.Length; i++)
            {
                // x rises as (i + 1)/n over the first n values, holds 1, then falls back: for n =
                // 64, x[0] = 1/64, x[63..127] = 1 and x[190] = 1/64.
                if (i < n)
                {
                    x[i] = (float)(i + 1) / (float)n;
                }
                else if (i >= n && i < 2 * n - 1)
                {
                    x[i] = 1f;
                }
                else if (i >= 2 * n - 1)
                {
                    x[i] = (float)(3 * n - 1 - i) / (float)n;
                }

                // Indices of the reds (shifted first up and then down n times)
                // First the up-lift vector.
                im[i] = (int)Math.Ceiling(n / 2.0) - mod + i;
                // Shift up
                iu[i] = im[i] + n;
                // Shift down
                id[i] = im[i] - n;
            }

            // Counts id values strictly above zero; with n = 64 these are indices 33 to 190, 158
            // of them, so blue later reads x from 191 − 1 − 158 = 32 onward.
            int numberSubtracted = 0;
            for (int i = 0; i < id.Length; i++)
            {
                if (id[i] > 0)
                {
                    numberSubtracted++;
                }
            }
            // ----- END HELPING VECTORS -----

            // Colormapping
            for (int i = 0; i < colormapLength; i++)
            {
                // Each inner loop is only a membership test that places the trapezoid value when i
                // is one of the channel's shifted indices; for 256 entries red is 0 below 96,
                // reaches 1 at 159, and falls to x[159] = 0.5 at 255.
                for (int j = 0; j < iu.Length; j++)
                {
                    if (i == iu[j] && iu[j] < colormapLength)
                    {
                        colors[i, 0] = x[i - iu[0]];
                    }
                }
                // For 256 entries green covers 32 to 222, reaching 1 at 95, staying flat to 159
                // and falling back to 1/64 at 222.
                for (int j = 0; j < im.Length; j++)
                {
                    if (i == im[j] && im[j] < colormapLength)
                    {
                        colors[i, 1] = x[i - im[0]];
                    }
                }
                for (int j = 0; j < id.Length; j++)
                {
                    if (i == id[j] && id[j] >= 0)
                    {
                        // Blue begins partway up its ramp: for 256 entries, entry 0 reads x[32] =
                        // 33/64, reaches 1 at 31, stays 1 to 95 and falls to x[190] at 158.
                        colors[i, 2] = x[x.Length - 1 - numberSubtracted + i];
                    }
                }
            }

            for (int i = 0; i < colormapLength; i++)
            {
                // Channel fractions are scaled to 0–255 and truncated, so blue at entry 0 becomes
                // (int)(0.515625 × 255) = 131.
                colormap[i] = System.Drawing.Color.FromArgb(alphaValue, (int)(colors[i, 0] * 255f), (int)(colors[i, 1] * 255f), (int)(colors[i, 2] * 255f));
            }

            return colormap;
        }

        /// <summary>
        /// Samples the generator at i / 255, which runs from 0 to 1 across a 256-entry palette;
        /// entry 128 asks for about 0.502.
        /// </summary>
        public static System.Drawing.Imaging.ColorPalette FromGenerator(System.Drawing.Imaging.ColorPalette original, ColourBarGenerator generator)
        {
            for (int i = 0; i < original.Entries.Count(); i++)
            {
                original.Entries[i] = generator.GetColor(1.0f * i / 255.0f);
            }

            return original;
        }

        /// <summary>
        /// The array is sized to the palette's own entry count, so every index lines up.
        /// </summary>
        public static System.Drawing.Imaging.ColorPalette Jet(System.Drawing.Imaging.ColorPalette original, int alphaValue)
        {
            var points = Jet(original.Entries.Length, alphaValue);

            for (int i = 0; i < points.Length; i++)
            {
                original.Entries[i] = points[i];
            }

            return original;
        }

        /// <summary>
        /// Same table layout: red rising 0→255, green falling 255→0, blue fixed at 255.
        /// </summary>
        public int[,] Cool(ColorPalette original, int alphaValue)
        {
            int mapEntriesCount = original.Entries.Length;
            int[,] colorMap = new int[mapEntriesCount, 4];
            float[] colormapIndex = new float[mapEntriesCount];
            for (int n = 0; n < mapEntriesCount; n++)
            {
                colormapIndex[n] = 1f * n / (mapEntriesCount - 1);
                colorMap[n, 0] = alphaValue;
                colorMap[n, 1] = (int)(255f * colormapIndex[n]);
                colorMap[n, 2] = (int)(255f * (1f - colormapIndex[n]));
                colorMap[n, 3] = 255;
            }

            return colorMap;
        }
    }
}
