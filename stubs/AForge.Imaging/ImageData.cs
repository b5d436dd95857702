// Stand-in for AForge.Imaging of AForge.NET 2.2 (not served): own helper that moves bitmap pixels
// in and out of a plain byte array (8bpp grey, 24bpp and 32bpp colour).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Imaging
{
    internal sealed class ImageData
    {
        public int Width;
        public int Height;
        /// <summary>Bytes per pixel: 1 (grey), 3 (BGR) or 4 (BGRA).</summary>
        public int Channels;
        /// <summary>Pixels packed row after row, without padding.</summary>
        public byte[] Pixels;

        public ImageData(int width, int height, int channels)
        {
            Width = width;
            Height = height;
            Channels = channels;
            Pixels = new byte[width * height * channels];
        }

        public byte this[int x, int y]
        {
            get { return Pixels[y * Width + x]; }
            set { Pixels[y * Width + x] = value; }
        }

        public ImageData Clone()
        {
            var copy = new ImageData(Width, Height, Channels);
            Buffer.BlockCopy(Pixels, 0, copy.Pixels, 0, Pixels.Length);
            return copy;
        }

        public static int ChannelsOf(PixelFormat format)
        {
            switch (format)
            {
                case PixelFormat.Format8bppIndexed: return 1;
                case PixelFormat.Format24bppRgb: return 3;
                case PixelFormat.Format32bppArgb:
                case PixelFormat.Format32bppRgb:
                case PixelFormat.Format32bppPArgb: return 4;
                default: throw new UnsupportedImageFormatException("Unsupported pixel format: " + format);
            }
        }

        public static ImageData FromBitmap(Bitmap bitmap)
        {
            var channels = ChannelsOf(bitmap.PixelFormat);
            var image = new ImageData(bitmap.Width, bitmap.Height, channels);
            var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
            try
            {
                var rowBytes = image.Width * channels;
                for (var y = 0; y < image.Height; y++)
                    Marshal.Copy(data.Scan0 + y * data.Stride, image.Pixels, y * rowBytes, rowBytes);
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return image;
        }

        /// <summary>Writes the pixels into a bitmap of the same size and channel count.</summary>
        public void CopyTo(Bitmap bitmap)
        {
            if (bitmap.Width != Width || bitmap.Height != Height || ChannelsOf(bitmap.PixelFormat) != Channels)
                throw new InvalidImagePropertiesException("Image size or format does not match.");
            var data = bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
            try
            {
                var rowBytes = Width * Channels;
                for (var y = 0; y < Height; y++)
                    Marshal.Copy(Pixels, y * rowBytes, data.Scan0 + y * data.Stride, rowBytes);
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }

        public Bitmap ToBitmap()
        {
            PixelFormat format = Channels == 1 ? PixelFormat.Format8bppIndexed
                : Channels == 3 ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
            var bitmap = new Bitmap(Width, Height, format);
            if (Channels == 1)
                SetGrayPalette(bitmap);
            CopyTo(bitmap);
            return bitmap;
        }

        public static void SetGrayPalette(Bitmap bitmap)
        {
            var palette = bitmap.Palette;
            for (var i = 0; i < 256; i++)
                palette.Entries[i] = Color.FromArgb(i, i, i);
            bitmap.Palette = palette;
        }

        /// <summary>Grey copy of an image: 8bpp as it is, colour by the mean of B, G and R.</summary>
        public ImageData ToGray()
        {
            if (Channels == 1)
                return Clone();
            var gray = new ImageData(Width, Height, 1);
            for (var i = 0; i < Width * Height; i++)
            {
                var p = i * Channels;
                gray.Pixels[i] = (byte)((Pixels[p] + Pixels[p + 1] + Pixels[p + 2]) / 3);
            }
            return gray;
        }
    }

    public class UnsupportedImageFormatException : ArgumentException
    {
        public UnsupportedImageFormatException(string message) : base(message) { }
    }

    public class InvalidImagePropertiesException : ArgumentException
    {
        public InvalidImagePropertiesException(string message) : base(message) { }
    }

    /// <summary>Indexes of the colour channels in a pixel as it lies in memory (B, G, R, A).</summary>
    public static class RGB
    {
        public const short B = 0;
        public const short G = 1;
        public const short R = 2;
        public const short A = 3;
    }
}
