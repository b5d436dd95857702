// Stand-in for AForge.Imaging.Filters of AForge.NET 2.2 (not served): own small replacement that
// does the filters' work on 8bpp grey (and, where the code needs it, 24/32bpp colour) bitmaps.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace AForge.Imaging.Filters
{
    public interface IFilter
    {
        Bitmap Apply(Bitmap image);
    }

    public interface IInPlaceFilter
    {
        void ApplyInPlace(Bitmap image);
    }

    /// <summary>Own base: a filter that maps an image to a new one of the same size and format.</summary>
    public abstract class PixelFilter : IFilter, IInPlaceFilter
    {
        internal abstract ImageData Process(ImageData source);

        public Bitmap Apply(Bitmap image)
        {
            return Process(ImageData.FromBitmap(image)).ToBitmap();
        }

        public void ApplyInPlace(Bitmap image)
        {
            Process(ImageData.FromBitmap(image)).CopyTo(image);
        }

        internal static void RequireGray(ImageData image)
        {
            if (image.Channels != 1)
                throw new UnsupportedImageFormatException("The filter needs an 8bpp grey image.");
        }
    }

    /// <summary>Pixels at or above the threshold become 255, the others 0.</summary>
    public class Threshold : PixelFilter
    {
        public Threshold() : this(128) { }
        public Threshold(int threshold) { ThresholdValue = threshold; }

        public int ThresholdValue { get; set; }

        internal override ImageData Process(ImageData source)
        {
            RequireGray(source);
            var result = source.Clone();
            for (var i = 0; i < result.Pixels.Length; i++)
                result.Pixels[i] = (byte)(result.Pixels[i] >= ThresholdValue ? 255 : 0);
            return result;
        }
    }

    /// <summary>Each colour value v becomes 255 - v (alpha stays).</summary>
    public class Invert : PixelFilter
    {
        internal override ImageData Process(ImageData source)
        {
            var result = source.Clone();
            for (var i = 0; i < result.Pixels.Length; i++)
                if (result.Channels != 4 || i % 4 != 3)
                    result.Pixels[i] = (byte)(255 - result.Pixels[i]);
            return result;
        }
    }

    /// <summary>Grey morphology with a square structuring element: elements of 1 take part, -1 are skipped.</summary>
    public class Dilatation : PixelFilter
    {
        private readonly short[,] se;

        public Dilatation() : this(Square3()) { }
        public Dilatation(short[,] se) { this.se = se; }

        internal static short[,] Square3()
        {
            return new short[,] { { 1, 1, 1 }, { 1, 1, 1 }, { 1, 1, 1 } };
        }

        internal override ImageData Process(ImageData source)
        {
            return Morph(source, se, true);
        }

        /// <summary>Maximum (dilate) or minimum (erode) over the element placed at each pixel; se is [row, column].</summary>
        internal static ImageData Morph(ImageData source, short[,] se, bool dilate)
        {
            RequireGray(source);
            var result = new ImageData(source.Width, source.Height, 1);
            int rows = se.GetLength(0), cols = se.GetLength(1);
            int cy = rows / 2, cx = cols / 2;
            for (var y = 0; y < source.Height; y++)
                for (var x = 0; x < source.Width; x++)
                {
                    int best = dilate ? 0 : 255;
                    var found = false;
                    for (var i = 0; i < rows; i++)
                        for (var j = 0; j < cols; j++)
                        {
                            if (se[i, j] != 1)
                                continue;
                            int sy = y + i - cy, sx = x + j - cx;
                            if (sy < 0 || sx < 0 || sy >= source.Height || sx >= source.Width)
                                continue;
                            var v = source[sx, sy];
                            best = dilate ? Math.Max(best, v) : Math.Min(best, v);
                            found = true;
                        }
                    result[x, y] = found ? (byte)best : source[x, y];
                }
            return result;
        }
    }

    public class Erosion : PixelFilter
    {
        private readonly short[,] se;

        public Erosion() : this(Dilatation.Square3()) { }
        public Erosion(short[,] se) { this.se = se; }

        internal override ImageData Process(ImageData source)
        {
            return Dilatation.Morph(source, se, false);
        }
    }

    /// <summary>Dilatation followed by erosion: closes small dark gaps.</summary>
    public class Closing : PixelFilter
    {
        private readonly short[,] se;

        public Closing() : this(Dilatation.Square3()) { }
        public Closing(short[,] se) { this.se = se; }

        internal override ImageData Process(ImageData source)
        {
            return Dilatation.Morph(Dilatation.Morph(source, se, true), se, false);
        }
    }

    /// <summary>Per pixel, the brighter of the image and the overlay.</summary>
    public class Merge : PixelFilter
    {
        public Merge(Bitmap overlayImage) { OverlayImage = overlayImage; }

        public Bitmap OverlayImage { get; set; }

        internal override ImageData Process(ImageData source)
        {
            var overlay = ImageData.FromBitmap(OverlayImage);
            if (overlay.Width != source.Width || overlay.Height != source.Height || overlay.Channels != source.Channels)
                throw new InvalidImagePropertiesException("The overlay must have the size and format of the image.");
            var result = source.Clone();
            for (var i = 0; i < result.Pixels.Length; i++)
                result.Pixels[i] = Math.Max(result.Pixels[i], overlay.Pixels[i]);
            return result;
        }
    }

    /// <summary>Flips the image left to right (mirrorX) and/or top to bottom (mirrorY).</summary>
    public class Mirror : PixelFilter
    {
        public Mirror(bool mirrorX, bool mirrorY)
        {
            MirrorX = mirrorX;
            MirrorY = mirrorY;
        }

        public bool MirrorX { get; set; }
        public bool MirrorY { get; set; }

        internal override ImageData Process(ImageData source)
        {
            var result = new ImageData(source.Width, source.Height, source.Channels);
            for (var y = 0; y < source.Height; y++)
                for (var x = 0; x < source.Width; x++)
                {
                    var sx = MirrorX ? source.Width - 1 - x : x;
                    var sy = MirrorY ? source.Height - 1 - y : y;
                    Buffer.BlockCopy(source.Pixels, (sy * source.Width + sx) * source.Channels,
                        result.Pixels, (y * source.Width + x) * source.Channels, source.Channels);
                }
            return result;
        }
    }

    /// <summary>Colour to 8bpp grey by weighted red, green and blue; a grey image is copied.</summary>
    public class Grayscale : IFilter
    {
        public Grayscale(double cr, double cg, double cb)
        {
            RedCoefficient = cr;
            GreenCoefficient = cg;
            BlueCoefficient = cb;
        }

        public double RedCoefficient { get; private set; }
        public double GreenCoefficient { get; private set; }
        public double BlueCoefficient { get; private set; }

        public Bitmap Apply(Bitmap image)
        {
            var source = ImageData.FromBitmap(image);
            if (source.Channels == 1)
                return source.ToBitmap();
            var result = new ImageData(source.Width, source.Height, 1);
            for (var i = 0; i < result.Pixels.Length; i++)
            {
                var p = i * source.Channels;
                var v = RedCoefficient * source.Pixels[p + RGB.R] + GreenCoefficient * source.Pixels[p + RGB.G] + BlueCoefficient * source.Pixels[p + RGB.B];
                result.Pixels[i] = (byte)Math.Max(0, Math.Min(255, Math.Round(v)));
            }
            return result.ToBitmap();
        }
    }

    /// <summary>One channel (RGB.R, RGB.G, RGB.B or RGB.A) of a colour image as an 8bpp grey image.</summary>
    public class ExtractChannel : IFilter
    {
        public ExtractChannel(short channel) { Channel = channel; }

        public short Channel { get; set; }

        public Bitmap Apply(Bitmap image)
        {
            var source = ImageData.FromBitmap(image);
            if (source.Channels == 1 || Channel >= source.Channels)
                throw new UnsupportedImageFormatException("The image has no such channel.");
            var result = new ImageData(source.Width, source.Height, 1);
            for (var i = 0; i < result.Pixels.Length; i++)
                result.Pixels[i] = source.Pixels[i * source.Channels + Channel];
            return result.ToBitmap();
        }
    }

    /// <summary>The part of the image inside a rectangle (clipped to the image).</summary>
    public class Crop : IFilter
    {
        public Crop(Rectangle rect) { Rectangle = rect; }

        public Rectangle Rectangle { get; set; }

        public Bitmap Apply(Bitmap image)
        {
            var source = ImageData.FromBitmap(image);
            var rect = Rectangle.Intersect(Rectangle, new Rectangle(0, 0, source.Width, source.Height));
            if (rect.Width <= 0 || rect.Height <= 0)
                throw new ArgumentException("The crop rectangle lies outside the image.");
            var result = new ImageData(rect.Width, rect.Height, source.Channels);
            var rowBytes = rect.Width * source.Channels;
            for (var y = 0; y < rect.Height; y++)
                Buffer.BlockCopy(source.Pixels, ((rect.Y + y) * source.Width + rect.X) * source.Channels,
                    result.Pixels, y * rowBytes, rowBytes);
            return result.ToBitmap();
        }
    }

    /// <summary>Removes (sets to 0) the blobs of an 8bpp image that break the size limits.</summary>
    public class BlobsFiltering : PixelFilter
    {
        public bool CoupledSizeFiltering { get; set; }
        public int MinWidth { get; set; } = 1;
        public int MinHeight { get; set; } = 1;
        public int MaxWidth { get; set; } = int.MaxValue;
        public int MaxHeight { get; set; } = int.MaxValue;

        internal override ImageData Process(ImageData source)
        {
            RequireGray(source);
            int[] labels;
            var blobs = BlobCounter.Label(source, out labels);
            var drop = new HashSet<int>(blobs
                .Where(b => !BlobCounter.Keep(b.Rect.Width, b.Rect.Height, MinWidth, MinHeight, MaxWidth, MaxHeight, CoupledSizeFiltering))
                .Select(b => b.Id));
            var result = source.Clone();
            for (var i = 0; i < labels.Length; i++)
                if (drop.Contains(labels[i]))
                    result.Pixels[i] = 0;
            return result;
        }
    }

    /// <summary>
    /// Fills with white the black regions of a binary 8bpp image that do not touch its border and
    /// are small enough: uncoupled, both sides within the limits; coupled, either side.
    /// </summary>
    public class FillHoles : PixelFilter
    {
        public int MaxHoleWidth { get; set; } = int.MaxValue;
        public int MaxHoleHeight { get; set; } = int.MaxValue;
        public bool CoupledSizeFiltering { get; set; } = true;

        internal override ImageData Process(ImageData source)
        {
            RequireGray(source);
            int[] labels;
            var holes = BlobCounter.Label(source.Width, source.Height, i => source.Pixels[i] == 0, false, out labels);
            var fill = new HashSet<int>();
            foreach (var hole in holes)
            {
                var r = hole.Rect;
                var touchesBorder = r.X == 0 || r.Y == 0 || r.Right == source.Width || r.Bottom == source.Height;
                var small = CoupledSizeFiltering
                    ? r.Width <= MaxHoleWidth || r.Height <= MaxHoleHeight
                    : r.Width <= MaxHoleWidth && r.Height <= MaxHoleHeight;
                if (!touchesBorder && small)
                    fill.Add(hole.Id);
            }
            var result = source.Clone();
            for (var i = 0; i < labels.Length; i++)
                if (fill.Contains(labels[i]))
                    result.Pixels[i] = 255;
            return result;
        }
    }

    /// <summary>Canny edge detection on an 8bpp image: Gaussian blur, Sobel gradient, thin edges, hysteresis.</summary>
    public class CannyEdgeDetector : PixelFilter
    {
        public CannyEdgeDetector() : this(20, 100) { }

        public CannyEdgeDetector(byte lowThreshold, byte highThreshold)
        {
            LowThreshold = lowThreshold;
            HighThreshold = highThreshold;
        }

        public byte LowThreshold { get; set; }
        public byte HighThreshold { get; set; }
        public double GaussianSigma { get; set; } = 1.4;

        internal override ImageData Process(ImageData source)
        {
            RequireGray(source);
            int w = source.Width, h = source.Height;
            var blurred = Blur(source);
            var magnitude = new double[w * h];
            var direction = new int[w * h];
            for (var y = 1; y < h - 1; y++)
                for (var x = 1; x < w - 1; x++)
                {
                    Func<int, int, double> p = (dx, dy) => blurred[(y + dy) * w + x + dx];
                    var gx = p(1, -1) + 2 * p(1, 0) + p(1, 1) - p(-1, -1) - 2 * p(-1, 0) - p(-1, 1);
                    var gy = p(-1, 1) + 2 * p(0, 1) + p(1, 1) - p(-1, -1) - 2 * p(0, -1) - p(1, -1);
                    magnitude[y * w + x] = Math.Sqrt(gx * gx + gy * gy);
                    var angle = Math.Atan2(gy, gx) * 180 / Math.PI;
                    if (angle < 0) angle += 180;
                    direction[y * w + x] = angle < 22.5 || angle >= 157.5 ? 0 : angle < 67.5 ? 45 : angle < 112.5 ? 90 : 135;
                }

            var thin = new double[w * h];
            for (var y = 1; y < h - 1; y++)
                for (var x = 1; x < w - 1; x++)
                {
                    var i = y * w + x;
                    int dx, dy;
                    switch (direction[i])
                    {
                        case 0: dx = 1; dy = 0; break;
                        case 45: dx = 1; dy = 1; break;
                        case 90: dx = 0; dy = 1; break;
                        default: dx = -1; dy = 1; break;
                    }
                    var m = magnitude[i];
                    if (m >= magnitude[i + dy * w + dx] && m >= magnitude[i - dy * w - dx])
                        thin[i] = m;
                }

            var result = new ImageData(w, h, 1);
            var stack = new Stack<int>();
            for (var i = 0; i < thin.Length; i++)
                if (thin[i] >= HighThreshold && thin[i] > 0 && result.Pixels[i] == 0)
                {
                    result.Pixels[i] = 255;
                    stack.Push(i);
                    while (stack.Count > 0)
                    {
                        var p = stack.Pop();
                        int px = p % w, py = p / w;
                        for (var dy = -1; dy <= 1; dy++)
                            for (var dx = -1; dx <= 1; dx++)
                            {
                                int nx = px + dx, ny = py + dy;
                                if (nx < 0 || ny < 0 || nx >= w || ny >= h)
                                    continue;
                                var n = ny * w + nx;
                                if (result.Pixels[n] == 0 && thin[n] > 0 && thin[n] >= LowThreshold)
                                {
                                    result.Pixels[n] = 255;
                                    stack.Push(n);
                                }
                            }
                    }
                }
            return result;
        }

        private double[] Blur(ImageData source)
        {
            int w = source.Width, h = source.Height;
            const int radius = 2;
            var kernel = new double[2 * radius + 1];
            for (var i = -radius; i <= radius; i++)
                kernel[i + radius] = Math.Exp(-(i * i) / (2 * GaussianSigma * GaussianSigma));
            var sum = kernel.Sum();
            for (var i = 0; i < kernel.Length; i++)
                kernel[i] /= sum;

            var temp = new double[w * h];
            var result = new double[w * h];
            for (var y = 0; y < h; y++)
                for (var x = 0; x < w; x++)
                {
                    double v = 0;
                    for (var k = -radius; k <= radius; k++)
                        v += kernel[k + radius] * source[Math.Max(0, Math.Min(w - 1, x + k)), y];
                    temp[y * w + x] = v;
                }
            for (var y = 0; y < h; y++)
                for (var x = 0; x < w; x++)
                {
                    double v = 0;
                    for (var k = -radius; k <= radius; k++)
                        v += kernel[k + radius] * temp[Math.Max(0, Math.Min(h - 1, y + k)) * w + x];
                    result[y * w + x] = v;
                }
            return result;
        }
    }

    /// <summary>Applies its filters one after another, each to the previous one's result.</summary>
    public class FiltersSequence : List<IFilter>, IFilter
    {
        public Bitmap Apply(Bitmap image)
        {
            var current = image;
            foreach (var filter in this)
            {
                var next = filter.Apply(current);
                if (current != image)
                    current.Dispose();
                current = next;
            }
            return current == image ? (Bitmap)image.Clone() : current;
        }
    }

    /// <summary>Settings of a bilateral smoothing filter; the code only stores and restores them.</summary>
    public class BilateralSmoothing
    {
        public double ColorFactor { get; set; } = 50;
        public double ColorPower { get; set; } = 2;
        public bool EnableParallelProcessing { get; set; }
        public int KernelSize { get; set; } = 9;
        public bool LimitKernelSize { get; set; } = true;
        public double SpatialFactor { get; set; } = 10;
        public double SpatialPower { get; set; } = 2;
    }
}
