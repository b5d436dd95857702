using System;
using System.Collections.Generic;
using MilaBex.FileFormats.FMTank;
using MilaBex.SignalProcessing;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace MilaBex.Tests
{
    public class SignalFilterTests
    {
        private static double[,] Run(IFilter filter, double[,] raw, int batches, string output)
        {
            var data = new Dictionary<string, double[,]> { { "raw", raw } };
            filter.ApplyFilter(ref data, batches);
            return data[output];
        }

        [Fact]
        public void FirAcrossFiltersEachSelectedBatchOnce()
        {
            var taps = new[] { 0.25, 0.5, 0.25 };
            var band = new double[3, 64];
            var scan = new double[3, 256];
            for (var row = 0; row < 3; row++)
                for (var col = 0; col < 64; col++)
                {
                    band[row, col] = (col * 7 + row * 3) % 11 * 10;
                    for (var batch = 0; batch < 4; batch++)
                        scan[row, batch * 64 + col] = band[row, col];
                }

            var once = Run(new FIRFilter(0, "fir", false, 1, taps, 3, 64, FilterAdapter2DTo1D.FilterDirection.ACROSS), band, 1, "fir");
            // Batches 0 and 2 selected: each is filtered as the single band is; 1 and 3 keep their values.
            var result = Run(new FIRFilter(0, "fir", false, 5, taps, 3, 256, FilterAdapter2DTo1D.FilterDirection.ACROSS), scan, 4, "fir");

            for (var row = 0; row < 3; row++)
                for (var col = 0; col < 64; col++)
                    for (var batch = 0; batch < 4; batch++)
                        Assert.Equal(batch % 2 == 0 ? once[row, col] : band[row, col], result[row, batch * 64 + col], 9);
        }

        [Fact]
        public void SpikeFilterReplacesOnlyTheSpike()
        {
            var grid = new double[10, 10];
            for (var row = 0; row < 10; row++)
                for (var col = 0; col < 10; col++)
                    grid[row, col] = col % 2 == 0 ? 10 : 20;
            grid[5, 5] = 100;

            var result = Run(new SpikeFilter(0, "despiked", false, 1, 3, 2.0), (double[,])grid.Clone(), 1, "despiked");

            // The spike takes the mean of its four neighbours (20, 20, 10, 10); every other cell stays.
            grid[5, 5] = 15;
            Assert.Equal(grid, result);
        }

        [Fact]
        public void DcFilterLeavesItsSourceUnchanged()
        {
            var raw = new double[2, 256];
            for (var row = 0; row < 2; row++)
                for (var col = 0; col < 256; col++)
                    raw[row, col] = (col * 5 + row) % 9 * 10;
            var original = (double[,])raw.Clone();
            var peaks = new List<int[]> { new int[8], new int[8], new[] { 60, 0, 0, 40, 60, 0, 0, 40 }, new int[8] };
            var filter = new DCFilter("raw", "dc", 15, DCFilter.Direction.LeftRight, false, 0, 0.1, DCFilter.FilterType.Thick_Coating);
            filter.SetCalibrationPeaks(new ConfigDetails(0, "cal", peaks), null);

            var data = new Dictionary<string, double[,]> { { "raw", raw } };
            filter.ApplyFilter(ref data, 4);

            Assert.Equal(original, data["raw"]);
        }

        [Fact]
        public void CurveFitShapesEveryStripeOfAThinPlate()
        {
            var data = new double[2, 256];
            for (var row = 0; row < 2; row++)
                for (var col = 0; col < 256; col++)
                    data[row, col] = 1;
            var filter = new CurveFitFilter("raw", "out", CurveFitFilter.CurveType.Flat);
            filter.SetThickness(6m);

            var result = Run(filter, data, 4, "out");

            // Below 8 mm the curve is exponential with a = 0.7: 1.7 at a stripe's edges.
            Assert.Equal(1.7, result[0, 0], 6);
            Assert.Equal(1.7, result[1, 192], 6);
        }

        [Fact]
        public void CombineTwoBatchesAveragesNegativeReadings()
        {
            var data = new double[1, 128];
            for (var col = 0; col < 64; col++)
            {
                data[0, col] = -2;
                data[0, col + 64] = 4;
            }

            var result = Run(new CombineTwoBatches("raw", "out", 0, 1, false, CombineTwoBatches.CombineType.Average), data, 2, "out");

            Assert.Equal(1.0, result[0, 64]);
        }

        [Fact]
        public void TopBottomWeightKeepsOnlyCellsReachingTheBatchPeak()
        {
            var data = new double[1, 256];
            data[0, 0] = 30;
            data[0, 1] = 70;
            var peaks = new List<int[]> { new[] { 50 }, new[] { 50 }, new[] { 50 }, new[] { 50 } };
            var filter = new TopBottomWeightFilter("raw");
            filter.SetCalibrationPeaks(new ConfigDetails(0, "cal", peaks), null);

            var result = Run(filter, data, 4, "TOP");

            Assert.Equal(0, result[0, 0]);
            Assert.Equal(70, result[0, 1]);
        }

        [Fact]
        public void GpuFiltersStoreTheirOutput()
        {
            // Multiply in batch mode, and convolve finding its source by position (the last entry).
            var multiply = (IGpuFilter)Activator.CreateInstance(typeof(IGpuFilter).Assembly.GetType("MilaBex.SignalProcessing.MultiplyFilter"), "raw", "out", 1, 2.0);
            var convolve = (IGpuFilter)Activator.CreateInstance(typeof(IGpuFilter).Assembly.GetType("MilaBex.SignalProcessing.ConvolveFilter"), -1, "smooth", false, 1, new double[3, 3], 0.0, 255.0, 0.0, 1.0, false);
            var data = new Dictionary<string, Texture2D> { { "raw", new Texture2D(FilterSandbox.GraphicsDevice, 64, 2, false, SurfaceFormat.Vector4) } };

            multiply.ApplyFilter(ref data);
            convolve.ApplyFilter(ref data);

            Assert.True(data.ContainsKey("out"));
            Assert.True(data.ContainsKey("smooth"));
        }
    }
}
