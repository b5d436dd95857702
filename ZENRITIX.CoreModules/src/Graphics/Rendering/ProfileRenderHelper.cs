/*
 * Draws a value profile along a line across the layout as a column chart image. GenerateTexture
 * and GenerateBitmap both render the layout's float values for the line's bounding rectangle and
 * sample that grid along the line with Bresenham's algorithm. They order the samples from the
 * line's start to its end, and AddLine then fills one column per sample downward from the top row
 * with a gradient colour. GenerateTexture uploads the result to a GPU texture; GenerateBitmap runs
 * the sampling on a worker thread and writes into a WriteableBitmap it keeps between calls. Both
 * share the bitmapData and areaData fields.
 */
using ZENRITIX.Core.Controls;
using ZENRITIX.Data.EF;
using SharpDX;
using SharpDX.Toolkit.Graphics;
using Milabex.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Drawing;
using SharpDX.DXGI;
using SharpDX.Toolkit;

using BitmapPalette = System.Windows.Media.Imaging.BitmapPalette;
using PixelFormats = System.Windows.Media.PixelFormats;

namespace ZENRITIX.CoreModules.Graphics.Rendering
{
    public class ProfileRenderHelper
    {
        static void Swap<T>(ref T lhs, ref T rhs)
        {
            T temp = lhs;
            lhs = rhs;
            rhs = temp;
        }

        // Output
        const double IMAGE_DPI = 96;
        const float GRADIENT_SIZE = 2048.0f;
        /// <summary>
        /// Pixel buffer that AddLine writes into; each Generate call replaces it with a new zeroed
        /// array sized for its output before any drawing.
        /// </summary>
        private byte[] bitmapData;
        /// <summary>
        /// Latest layout values for the bounds, read row-major with bounds.Width values per row.
        /// </summary>
        private float[] areaData;

        /// <summary>
        /// Kept between GenerateBitmap calls and reused while the output size stays the same.
        /// </summary>
        private WriteableBitmap writeableBitmap;
        private Texture2D texture;

        public Texture2D GenerateTexture(double height, BScan profile, LayoutRenderer layoutRenderer, bool returnClone = false)
        {
            int x0 = (int)profile.StartX;
            int y0 = (int)profile.StartY;
            int x1 = (int)profile.EndX;
            int y1 = (int)profile.EndY;

            // Region that we'll render the layout to
            var bounds = new Rect(new System.Windows.Point(x0, y0), new System.Windows.Point(x1, y1));
            int width = (int)bounds.Width;
            int boundsHeight = (int)bounds.Height;
            // A vertical or horizontal line gives a zero-width or zero-height rectangle. Inflate
            // grows that axis by 1 on each side, so it becomes 2 wide or high and Left or Top
            // moves back by 1.
            bounds.Inflate((width == 0) ? 1 : 0, (boundsHeight == 0) ? 1 : 0);

            // Region that we'll render the layout to
            areaData = layoutRenderer.RenderData(bounds.InvertY(), SharpDX.Matrix.Identity, true, 1, bounds.GetCenter());

            // Bresenham Line Algorithm
            bool steep = Math.Abs(y1 - y0) > Math.Abs(x1 - x0);
            // Unlike the B-scan walk, Y is not negated here, and the loop below stops before x1,
            // so the end point itself is not sampled.
            if (steep)
            {
                Swap<int>(ref x0, ref y0);
                Swap<int>(ref x1, ref y1);
            }
            if (x0 > x1)
            {
                Swap<int>(ref x0, ref x1);
                Swap<int>(ref y0, ref y1);
            }

            int dX = (x1 - x0);
            int dY = Math.Abs(y1 - y0);
            int error = dX / 2;
            int ystep = (y0 < y1) ? 1 : -1;
            int y = y0;

            List<float> dataValues = new List<float>();

            int outputWidth = 0;
            int outputHeight = 0;

            for (int x = x0; x < x1; x++)
            {
                Vector2 point;
                if (steep)
                {
                    point = new Vector2((y - (float)bounds.Left), (x - (float)bounds.Top));
                }
                else
                {
                    point = new Vector2((x - (float)bounds.Left), (y - (float)bounds.Top));
                }

                // Example: a vertical line at x=10 from y=0 to y=50 inflates to Left 9 and Width
                // 2. The steep walk sets point = (1, x), so idx = x*2 + 1, the right-hand of the
                // two values in each row.
                int idx = (int)((Math.Floor(point.Y) * bounds.Width) + Math.Floor(point.X));

                // A sample past the end of areaData is dropped, which makes the output one column
                // narrower.
                if (idx < areaData.Length)
                {
                    float dataValue = areaData[idx];

                    dataValues.Add(dataValue);
                }

                error -= dY;
                if (error < 0)
                {
                    y += ystep;
                    error += dX;
                }
            }

            // Flip line if necessary
            bool flipX = profile.StartX > profile.EndX;
            bool flipY = profile.EndY > profile.StartY;
            double xDistance = Math.Abs(profile.EndX - profile.StartX);
            double yDistance = Math.Abs(profile.EndY - profile.StartY);

            // The walk ran in ascending X, or in ascending Y when steep. A mostly horizontal line
            // is reversed when StartX > EndX. Otherwise the line is reversed unless EndY > StartY,
            // because in that case the walk already started at the Start point.
            if (xDistance > yDistance)
            {
                if ((flipX && !flipY) || (flipX && flipY))
                {
                    dataValues.Reverse();
                }
            }
            else
            {
                if ((!flipX && !flipY) || (flipX && !flipY))
                {
                    dataValues.Reverse();
                }
            }

            // An empty sample list becomes one Single.MaxValue entry, so the output is at least
            // one pixel wide; both methods' filters skip that value, so the column stays
            // transparent.
            if (dataValues.Count == 0)
                dataValues.Add(Single.MaxValue);
            outputWidth = dataValues.Count;
            // The height is the caller's value truncated to an integer; the width is one column
            // per sample.
            outputHeight = (int)height;
            bitmapData = new byte[outputWidth * outputHeight * 4];
            System.Array.Clear(bitmapData, 0, bitmapData.Length);


            Texture2D texture = Texture2D.New(layoutRenderer.GraphicsDevice, outputWidth, outputHeight, PixelFormat.B8G8R8A8.UNorm,
                                        TextureFlags.ShaderResource, 1, SharpDX.Direct3D11.ResourceUsage.Default);
            for (int x = 0; x < outputWidth; x++)
            {
                float value = dataValues[x];
                // Only values in 0..1000 are drawn, scaled by 100 before AddLine, so the gradient
                // bounds are compared against value*100.
                if (value >= 0 && value < 1000)
                    AddLine(x, value * 100, outputWidth, outputHeight, layoutRenderer.GradientData);
            }

            texture.SetData(bitmapData);

            return texture;
        }

        public async Task<WriteableBitmap> GenerateBitmap(double height, BScan profile, LayoutRenderer layoutRenderer, bool returnClone = false)
        {
            int x0 = (int)profile.StartX;
            int y0 = (int)profile.StartY;
            int x1 = (int)profile.EndX;
            int y1 = (int)profile.EndY;

            // Region that we'll render the layout to
            var bounds = new Rect(new System.Windows.Point(x0, y0), new System.Windows.Point(x1, y1));
            int width = (int)bounds.Width;
            int boundsHeight = (int)bounds.Height;
            bounds.Inflate((width == 0) ? 1 : 0, (boundsHeight == 0) ? 1 : 0);

            // Region that we'll render the layout to
            areaData = layoutRenderer.RenderData(bounds.InvertY(), SharpDX.Matrix.Identity, true, 1, bounds.GetCenter());

            // Bresenham Line Algorithm
            bool steep = Math.Abs(y1 - y0) > Math.Abs(x1 - x0);
            if (steep)
            {
                Swap<int>(ref x0, ref y0);
                Swap<int>(ref x1, ref y1);
            }
            if (x0 > x1)
            {
                Swap<int>(ref x0, ref x1);
                Swap<int>(ref y0, ref y1);
            }

            int dX = (x1 - x0);
            int dY = Math.Abs(y1 - y0);
            int error = dX / 2;
            int ystep = (y0 < y1) ? 1 : -1;
            int y = y0;

            List<float> dataValues = new List<float>();

            int outputWidth = 0;
            int outputHeight = 0;

            // Sampling runs on a thread-pool thread. The locals it assigns, including dataValues,
            // outputWidth and outputHeight, are read after the await, where the bitmap is created
            // and written.
            await Task.Run(() =>
            {
                for (int x = x0; x < x1; x++)
                {
                    Vector2 point;
                    if (steep)
                    {
                        point = new Vector2((y - (float)bounds.Left), (x - (float)bounds.Top));
                    }
                    else
                    {
                        point = new Vector2((x - (float)bounds.Left), (y - (float)bounds.Top));
                    }

                    int idx = (int)((Math.Floor(point.Y) * bounds.Width) + Math.Floor(point.X));

                    if (idx < areaData.Length)
                    {
                        float dataValue = areaData[idx];

                        dataValues.Add(dataValue);
                    }

                    error -= dY;
                    if (error < 0)
                    {
                        y += ystep;
                        error += dX;
                    }
                }

                // Flip line if necessary
                bool flipX = profile.StartX > profile.EndX;
                bool flipY = profile.EndY > profile.StartY;
                double xDistance = Math.Abs(profile.EndX - profile.StartX);
                double yDistance = Math.Abs(profile.EndY - profile.StartY);

                if (xDistance > yDistance)
                {
                    if ((flipX && !flipY) || (flipX && flipY))
                    {
                        dataValues.Reverse();
                    }
                }
                else
                {
                    if ((!flipX && !flipY) || (flipX && !flipY))
                    {
                        dataValues.Reverse();
                    }
                }

                if (dataValues.Count == 0)
                    dataValues.Add(Single.MaxValue);
                outputWidth = dataValues.Count;
                outputHeight = (int)height;
                bitmapData = new byte[outputWidth * outputHeight * 4];
            });



            // Update Bitmap

            // Check if we need to regenerate the WriteableBitmap
            if (writeableBitmap == null || writeableBitmap.Width != outputWidth || writeableBitmap.Height != outputHeight)
            {
                // At 96 DPI the bitmap's Width and Height in device-independent units equal its
                // pixel size, so the check above compares directly with outputWidth and
                // outputHeight.
                writeableBitmap = new WriteableBitmap(outputWidth, outputHeight, IMAGE_DPI, IMAGE_DPI, PixelFormats.Bgra32, null);
            }


            for (int x = 0; x < outputWidth; x++)
            {
                float value = dataValues[x];
                // Unlike GenerateTexture, values reach AddLine unscaled, and only the
                // Single.MaxValue and Single.MinValue markers are skipped.
                if (value != Single.MaxValue && value != Single.MinValue)
                    AddLine(x, value, outputWidth, outputHeight, layoutRenderer.GradientData);
            }
            writeableBitmap.Lock();
            // The whole freshly allocated array is copied, so columns left from a previous call on
            // the reused bitmap are cleared.
            Marshal.Copy(bitmapData, 0, writeableBitmap.BackBuffer, bitmapData.Length);
            writeableBitmap.AddDirtyRect(new Int32Rect(0, 0, outputWidth, outputHeight));
            writeableBitmap.Unlock();

            // The clone is a separate copy, so the returned image does not change when a later
            // call rewrites the kept bitmap.
            if (returnClone)
            {
                return writeableBitmap.Clone();
            }
            else
            {
                return writeableBitmap;
            }
        }

        private void AddLine(int x, double dataValue, int length, int height, GradientData gradientData)
        {
            // Shifting by LowerBound and clamping to 0..max-1 keeps srcIdx inside the 2048
            // gradient entries and keeps lastY at or below height.
            double upperBound = gradientData.UpperBound;
            double lowerBound = gradientData.LowerBound;

            double max = upperBound - lowerBound;

            dataValue -= lowerBound;

            if (dataValue >= max)
                dataValue = max - 1;

            if (dataValue < 0)
                dataValue = 0;

            // Avoid rounding issues
            int srcIdx = (int)((dataValue / max) * GRADIENT_SIZE) * 4;

            // The +1 draws at least one row, so a value at or below LowerBound still shows as a
            // one-pixel bar in the lowest gradient colour.
            int lastY = (int)((dataValue / max) * height) + 1;

            for (int y = 0; y < lastY; y++)
            {
                // Row y of column x in the row-major BGRA buffer; length is the output width.
                long tIndex = ((y * length) + x) * 4;

                bitmapData[tIndex] = gradientData.TextureData[srcIdx];
                bitmapData[tIndex + 1] = gradientData.TextureData[srcIdx + 1];
                bitmapData[tIndex + 2] = gradientData.TextureData[srcIdx + 2];
                bitmapData[tIndex + 3] = gradientData.TextureData[srcIdx + 3];
            }
        }
    }
}
