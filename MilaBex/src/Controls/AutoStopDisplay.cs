using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

namespace MilaBex.Controls
{
    /// <summary>
    /// Auto stop display control. Each new scanline is drawn at the top of
    /// the display and the older lines scroll down.
    /// </summary>
    public class AutoStopDisplay : Control
    {
        /// <summary>
        /// The bitmap that contains all the necessary data to be plotted on the 
        /// display.
        /// </summary>
        private Bitmap dataBmp;

        /// <summary>
        /// Bitmap buffer.
        /// </summary>
        private Byte[] bmpValuesOld;

        /// <summary>
        /// New bitmap buffer.
        /// </summary>
        private Byte[] bmpValuesNew;

        /// <summary>
        /// The display color palette.
        /// </summary>
        private ColourSettingsList colors;
        public ColourSettingsList Colors
        {
            set
            {
                colors = value;
                if (dataBmp != null && colors != null)
                {
                    ColourBarGenerator g = new ColourBarGenerator(this.colors);
                    // The palette is a copy, so it must be assigned back to take effect.
                    dataBmp.Palette = g.GetPalette(dataBmp.Palette, 0.0f);
                    Invalidate();
                }
            }
        }

        public AutoStopDisplay()
            : base()
        {
            // DoubleBuffered
            DoubleBuffered = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Draw a bit of red to know back is working.
            e.Graphics.DrawLine(Pens.Red, 0, 0, Width, Height);

            // Check to see if anything is to be drawn first.
            if (dataBmp != null)
            {
                // Nearest neighbour keeps each 128-wide index pixel a sharp block when stretched,
                // with no blending between colours.
                e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                e.Graphics.DrawImage(dataBmp, 0, 0, Width, Height);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Replace old bitmap with a new one.

            int newH = Math.Max(1, Height);

            // Recreate bitmap
            if (dataBmp != null)
            {
                dataBmp.Dispose();
            }
            dataBmp = new Bitmap(128, newH, PixelFormat.Format8bppIndexed);
            if (colors != null)
            {
                ColourBarGenerator g = new ColourBarGenerator(this.colors);
                // The palette is a copy, so it must be assigned back to take effect.
                dataBmp.Palette = g.GetPalette(dataBmp.Palette, 0.0f);
            }
            else
            {
                dataBmp.Palette = CustomPalette.Gray(dataBmp.Palette, 255);
            }
            // Each resize makes a new bitmap and buffers, so earlier scanlines are lost.
            bmpValuesNew = new Byte[dataBmp.Width * dataBmp.Height];
            bmpValuesOld = new Byte[dataBmp.Width * dataBmp.Height];
        }

        public void AddScanline(Byte[] line)
        {
            if (line == null)
            {
                return;
            }

            // Lock the whole bitmap to reach its raw index bytes. It must be unlocked before the
            // next paint draws it.
            BitmapData bmpData = dataBmp.LockBits(
                        new Rectangle(0, 0, dataBmp.Width, dataBmp.Height),
                        ImageLockMode.ReadWrite,
                        dataBmp.PixelFormat);
            IntPtr ptr = bmpData.Scan0;
            // Use the stride, not the width, because rows may be padded. At 8 bits per pixel a
            // width of 128 gives a stride of 128.
            int numBytes = Math.Abs(bmpData.Stride) * dataBmp.Height;
            Marshal.Copy(ptr, bmpValuesOld, 0, numBytes);

            // Shift every row down by one. Copy the whole image into the new buffer at an offset
            // of one stride, so the bottom row falls off. For example, with a stride of 128 and a
            // height of 100, 12672 bytes land at offset 128.
            Buffer.BlockCopy(bmpValuesOld, 0, bmpValuesNew, bmpData.Stride, numBytes - bmpData.Stride);
            // The incoming values become the top row, as palette indices.
            Buffer.BlockCopy(line, 0, bmpValuesNew, 0, line.Length);

            Marshal.Copy(bmpValuesNew, 0, ptr, numBytes);
            dataBmp.UnlockBits(bmpData);

            Invalidate();
        }

    }
}
