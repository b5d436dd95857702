using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using MilaBex.AForgeHelper;
using Xunit;

// These classes draw bitmaps and make WinForms controls, which Mono's libgdiplus and X11 layer do not guard
// across threads: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MilaBex.Tests
{
    public class WatershedTests
    {
        private static Bitmap Gray(byte[,] values)
        {
            int height = values.GetLength(0), width = values.GetLength(1);
            var bitmap = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
            var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
            var bytes = new byte[data.Stride * height];
            for (var y = 0; y < height; y++)
                for (var x = 0; x < width; x++)
                    bytes[y * data.Stride + x] = values[y, x];
            Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
            bitmap.UnlockBits(data);
            return bitmap;
        }

        /// <summary>
        /// Two dark pits (20 and 60) in a bright field, joined by a ridge at 150; a shallow dip of
        /// 145 on the ridge.
        /// </summary>
        private static byte[,] TwoPits()
        {
            var values = new byte[16, 32];
            for (var y = 0; y < 16; y++)
                for (var x = 0; x < 32; x++)
                {
                    var left = System.Math.Max(System.Math.Abs(x - 8), System.Math.Abs(y - 8));
                    var right = System.Math.Max(System.Math.Abs(x - 24), System.Math.Abs(y - 8));
                    values[y, x] = (byte)System.Math.Min(150, System.Math.Min(20 + left * 20, 60 + right * 20));
                }
            values[8, 16] = 145;
            return values;
        }

        [Fact]
        public void WatershedSeparatesTwoPitsAndKeepsTheirLowestPixels()
        {
            var watershed = new WatershedGrayscale { NumberOfNeighbours = 8, NoiseThreshold = 10 };
            var result = watershed.Apply(Gray(TwoPits()));

            Assert.Equal(2, watershed.LabelCount);
            var lowest = watershed.WaterShedMin.Values.OrderBy(p => p.Height).ToList();
            Assert.Equal(new[] { 20, 60 }, lowest.Select(p => p.Height));
            Assert.Equal(new Point(8, 8), new Point(lowest[0].X, lowest[0].Y));
            Assert.Equal(new Point(24, 8), new Point(lowest[1].X, lowest[1].Y));
            var left = watershed.PixelMap.Single(p => p.X == 6 && p.Y == 8).Label;
            var right = watershed.PixelMap.Single(p => p.X == 26 && p.Y == 8).Label;
            Assert.NotEqual(left, right);
            Assert.Equal(PixelFormat.Format8bppIndexed, result.PixelFormat);
        }

        [Fact]
        public void WatershedIgnoresBasinsAboveTheIgnoreLevel()
        {
            var watershed = new WatershedGrayscale { NoiseThreshold = 10, IgnoreLevel = 50 };
            watershed.Apply(Gray(TwoPits()));

            Assert.Equal(1, watershed.LabelCount);
            Assert.DoesNotContain(watershed.PixelMap, p => p.Height > 50);
            Assert.Empty(watershed.IgnoreLabel);
        }
    }
}
