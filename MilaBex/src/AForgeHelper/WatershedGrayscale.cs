using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;

namespace MilaBex.AForgeHelper
{
    /// <summary>
    /// Grey-level watershed segmentation of an 8bpp image. The image is flooded from its darkest
    /// pixels up; every local minimum starts a basin (label), and where two basins meet the pixel
    /// becomes a watershed line (WatershedCommon.WSHED). A basin less than NoiseThreshold deep
    /// where it meets a deeper one is merged into it. Pixels above IgnoreLevel are not flooded,
    /// and basins whose lowest pixel is at IgnoreLevel or above are listed in IgnoreLabel.
    /// Apply returns a copy of the image with the watershed lines set to 0.
    /// </summary>
    public class WatershedGrayscale : AForge.Imaging.Filters.IFilter
    {
        private List<WatershedPixel> pixelMap = new List<WatershedPixel>();

        public WatershedGrayscale()
        {
            NumberOfNeighbours = 8;
            NoiseThreshold = 0;
            IgnoreLevel = 255;
            IgnoreLabel = new HashSet<int>();
            WaterShedMin = new Dictionary<int, WatershedPixel>();
        }

        /// <summary>
        /// 4 or 8.
        /// </summary>
        public int NumberOfNeighbours { get; set; }
        public int NoiseThreshold { get; set; }
        public int IgnoreLevel { get; set; }
        public int LabelCount { get; private set; }
        public HashSet<int> IgnoreLabel { get; private set; }
        /// <summary>
        /// Every flooded pixel with its label (watershed lines have label 0).
        /// </summary>
        public IEnumerable<WatershedPixel> PixelMap
        {
            get { return pixelMap; }
        }
        /// <summary>
        /// The lowest pixel of each basin, by label.
        /// </summary>
        public Dictionary<int, WatershedPixel> WaterShedMin { get; private set; }

        public Bitmap Apply(Bitmap image)
        {
            if (image.PixelFormat != PixelFormat.Format8bppIndexed)
                throw new ArgumentException("WatershedGrayscale needs an 8bpp image.");
            int width = image.Width, height = image.Height;
            var rect = new Rectangle(0, 0, width, height);
            var data = image.LockBits(rect, ImageLockMode.ReadOnly, image.PixelFormat);
            var stride = data.Stride;
            var bytes = new byte[stride * height];
            Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
            image.UnlockBits(data);

            var labels = Flood(bytes, width, height, stride);

            var result = (Bitmap)image.Clone();
            var output = (byte[])bytes.Clone();
            for (var y = 0; y < height; y++)
                for (var x = 0; x < width; x++)
                    if (labels[y * width + x] == WatershedCommon.WSHED)
                        output[y * stride + x] = 0;
            var resultData = result.LockBits(rect, ImageLockMode.WriteOnly, result.PixelFormat);
            Marshal.Copy(output, 0, resultData.Scan0, output.Length);
            result.UnlockBits(resultData);
            return result;
        }

        private int[] Flood(byte[] bytes, int width, int height, int stride)
        {
            var count = width * height;
            var labels = new int[count];
            for (var i = 0; i < count; i++)
                labels[i] = WatershedCommon.INIT;

            // Pixels in rising grey order (counting sort).
            var byLevel = new List<int>[256];
            for (var i = 0; i < 256; i++)
                byLevel[i] = new List<int>();
            for (var y = 0; y < height; y++)
                for (var x = 0; x < width; x++)
                    byLevel[bytes[y * stride + x]].Add(y * width + x);

            var parent = new List<int> { 0 };
            var minimum = new List<int> { -1 };
            Func<int, int> find = null;
            find = b =>
            {
                while (parent[b] != b)
                {
                    parent[b] = parent[parent[b]];
                    b = parent[b];
                }
                return b;
            };

            var offsets = NumberOfNeighbours == 4
                ? new[] { new Point(1, 0), new Point(-1, 0), new Point(0, 1), new Point(0, -1) }
                : new[] { new Point(1, 0), new Point(-1, 0), new Point(0, 1), new Point(0, -1), new Point(1, 1), new Point(-1, -1), new Point(1, -1), new Point(-1, 1) };
            var roots = new List<int>();

            for (var level = 0; level <= Math.Min(255, IgnoreLevel); level++)
            {
                foreach (var p in byLevel[level])
                {
                    int px = p % width, py = p / width;
                    roots.Clear();
                    foreach (var o in offsets)
                    {
                        int nx = px + o.X, ny = py + o.Y;
                        if (nx < 0 || ny < 0 || nx >= width || ny >= height)
                            continue;
                        var l = labels[ny * width + nx];
                        if (l <= WatershedCommon.WSHED)
                            continue;
                        var root = find(l);
                        if (!roots.Contains(root))
                            roots.Add(root);
                    }

                    if (roots.Count == 0)
                    {
                        var id = parent.Count;
                        parent.Add(id);
                        minimum.Add(p);
                        labels[p] = id;
                        continue;
                    }

                    // The deepest basin absorbs those that are too shallow to stand apart.
                    var deepest = roots.OrderBy(r => bytes[(minimum[r] / width) * stride + minimum[r] % width]).First();
                    var standing = 1;
                    foreach (var r in roots)
                    {
                        if (r == deepest)
                            continue;
                        var depth = level - bytes[(minimum[r] / width) * stride + minimum[r] % width];
                        if (depth < NoiseThreshold)
                            parent[r] = deepest;
                        else
                            standing++;
                    }
                    labels[p] = standing > 1 ? WatershedCommon.WSHED : deepest;
                }
            }

            // Final labels numbered 1, 2, ... in the order the basins were found.
            var number = new Dictionary<int, int>();
            pixelMap = new List<WatershedPixel>();
            WaterShedMin = new Dictionary<int, WatershedPixel>();
            IgnoreLabel = new HashSet<int>();
            for (var p = 0; p < count; p++)
            {
                var l = labels[p];
                if (l == WatershedCommon.INIT)
                    continue;
                if (l != WatershedCommon.WSHED)
                {
                    var root = find(l);
                    int n;
                    if (!number.TryGetValue(root, out n))
                        number[root] = n = number.Count + 1;
                    l = labels[p] = n;
                }
                int x = p % width, y = p / width;
                var pixel = new WatershedPixel(x, y, bytes[y * stride + x]) { Label = l };
                pixelMap.Add(pixel);
                if (l == WatershedCommon.WSHED)
                    continue;
                WatershedPixel lowest;
                if (!WaterShedMin.TryGetValue(l, out lowest) || pixel.Height < lowest.Height)
                    WaterShedMin[l] = pixel;
            }
            foreach (var basin in WaterShedMin)
                if (basin.Value.Height >= IgnoreLevel)
                    IgnoreLabel.Add(basin.Key);
            LabelCount = number.Count;
            return labels;
        }
    }
}
