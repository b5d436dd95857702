using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Graphics;
using System.Drawing;
using System.Drawing.Imaging;

namespace MilaBex.SignalProcessing
{
    /// <summary>
    /// Filter which outputs a bitmap of the data at the point where this filter is applied
    /// </summary>
    [Serializable]
    class BitmapOutputFilter : IFilter, IGpuFilter
    {
        int Index;
        string Key;
        bool Normalize;
        string Path;
        bool UseKey;
        /// <summary>
        /// Initalizes bitmap output filter with specified data, filter will output bitmaps at a specified point in the bitmap filter list
        /// </summary>
        /// <param name="Index">Index into history list of previous filters that can be used</param>
        /// <param name="Path">Name of output bitmap</param>
        /// <param name="Normalize">Should data be normalized to bitmap range</param>
        public BitmapOutputFilter(int Index, string Path, bool Normalize)
        {
            this.Index = Index;
            this.UseKey = false;
            // The timestamp is fixed when the filter is built, so every ApplyFilter call on this
            // instance overwrites the same file.
            this.Path = String.Format("{0}-{1}.bmp", DateTime.Now.ToString("yyyy-MM-dd-HH_mm_ss.fff"), Path);
            this.Normalize = Normalize;
        }

        /// <summary>
        /// Initalizes bitmap output filter with specified data using a key into the dictionary for input
        /// </summary>
        /// <param name="Key">Key into list of bitmap filters, also used as name of output bitmap</param>
        /// <param name="Normalize">Should data be normalized to bitmap range</param>
        public BitmapOutputFilter(string Key, bool Normalize)
        {
            this.UseKey = true;
            // The key doubles as the file name suffix, so a key holding path separators or
            // characters invalid in file names makes Save fail.
            this.Path = String.Format("{0}-{1}.bmp", DateTime.Now.ToString("yyyy-MM-dd-HH_mm_ss.fff"), Key);
            this.Normalize = Normalize;
            this.Key = Key;
        }


        /// <summary>
        /// Applies bitmap filter, if not using a key then the data at the stored index will be used for length and width, if using a key, the data for the key will be used for width/height
        /// </summary>
        /// <param name="previousData"></param>
        /// <param name="batches"></param>
        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            double[,] sourcedata;
            try
            {
                // Any lookup failure, such as a missing key or a bad index, is swallowed and no
                // bitmap is written.
                if (UseKey)
                    sourcedata = previousData[Key];
                else
                    sourcedata = previousData.ElementAt(StoredDataIndexer.GetIndex(Index, ref previousData)).Value;
            }
            catch (Exception)
            {
                return;
            }

            // Bitmap width is the column count and height the row count, so data[row, col] maps to
            // pixel (col, row).
            using (Bitmap image = new Bitmap(sourcedata.GetLength(1), sourcedata.GetLength(0), PixelFormat.Format8bppIndexed))
            {
            int x;
            // Min and max are tracked on values truncated to int, so fractional extremes are lost;
            // with all values equal, nMax - nMin is zero and normalization divides by zero.
            double nMin = int.MaxValue;
            double nMax = int.MinValue;


            //iterate through image array and find max and min values if normalized bitmap needs to be created
            foreach (double val in sourcedata)
            {
                x = (int)val;
                if (nMin > x)
                    nMin = x;
                if (nMax < x)
                    nMax = x;
            }

            Rectangle rect = new Rectangle(0, 0, image.Width, image.Height);
            System.Drawing.Imaging.BitmapData bmpdata = image.LockBits(rect, System.Drawing.Imaging.ImageLockMode.WriteOnly, image.PixelFormat);
            // The buffer holds whole padded rows, and the loop below starts each row at its
            // stride offset so padding is skipped.
            byte[] pixdata = new byte[bmpdata.Stride * image.Height];

            int pix = 0;

            for (int y = 0; y < image.Size.Height; y++)
            {
                pix = y * bmpdata.Stride;
                for (int w = 0; w < image.Size.Width; w++)
                {
                    // Normalized example: nMin 10, nMax 60, value 35 gives (35-10)/50*255 = 127.
                    if (Normalize)
                        x = (int)((sourcedata[y, w] - nMin) / (nMax - nMin) * 255);
                    else
                        x = (int)sourcedata[y, w];
                    // Clamping keeps unnormalized values outside 0..255 from wrapping when cast to
                    // byte.
                    if (x < 0)
                        x = 0;
                    else if (x > 255)
                        x = 255;
                    pixdata[pix] = (byte)x;
                    pix++;
                }
            }

            Marshal.Copy(pixdata, 0, bmpdata.Scan0, pixdata.Length);
            image.UnlockBits(bmpdata);
            // The palette is replaced after unlocking, since an 8bpp indexed bitmap otherwise uses
            // the default palette rather than a grayscale ramp.
            image.Palette = CustomPalette.Gray(image.Palette, 255);

            image.Save(this.Path);
            }
        }

        /// <summary>
        /// No Structure required
        /// </summary>
        public void GenerateStructure() { }

        /// <summary>
        /// Standard Filter
        /// </summary>
        public void GenerateStructure(int sourceLength, int sourceWidth) { }

        /// <summary>
        /// Applies bitmap filter, only key based functionality is implemented so dictionary is assumed to be a dictionary of Texture2Ds
        /// </summary>
        /// <param name="previousDataGpu"></param>
        public void ApplyFilter(ref Dictionary<string, Texture2D> previousDataGpu)
        {
            // The GPU path supports only the key form; index-based lookup is unavailable for
            // textures.
            if (!UseKey)
                throw new NotSupportedException();

            FilterSandbox.TextureToPng(previousDataGpu[Key], Path);
        }
    }
}
