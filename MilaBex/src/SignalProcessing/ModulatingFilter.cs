using System;
using System.Collections.Generic;
using System.Linq;
using MilaBex.AForgeHelper;

namespace MilaBex.SignalProcessing
{
    /// <summary>
    /// Turns the shifted scan data into a 0..255 grey field of the same shape for the blob
    /// detection. In each batch whose bit is set in the mask, every channel loses its own mean
    /// (the level of sound plate), the rest is band-limited along the scan by AlongFilters (their
    /// taps stretched ModulationLength times) and across the channels by AcrossFilters, and its
    /// magnitude is mapped to grey through the ModulatingFilterParam (Shift + Gain * level /
    /// Compress, the level first log-compressed when Log is above 0). The disabled channels at
    /// both edges of a batch stay 0. Batches not in the mask are copied.
    /// </summary>
    [Serializable]
    public class ModulatingFilter : IFilter, INeedsChannelsToDisable
    {
        private readonly string source;
        private readonly string output;
        private readonly int batchMask;
        private readonly bool consuming;
        private readonly ModulatingFilterParam param;
        private int channelsToDisable;

        public ModulatingFilter(string source, string output, int batchMask, double factor, bool consuming)
        {
            this.source = source;
            this.output = output;
            this.batchMask = batchMask;
            this.consuming = consuming;
            param = new ModulatingFilterParam { Gain = factor, Compress = 1 };
            ModulationLength = 1;
            AlongFilters = new List<double[]>();
            AcrossFilters = new List<double[]>();
        }

        /// <summary>
        /// Stretch of the along-scan taps: rows per sample of the FM3Di (1 = FM3Di, 3 = MFLi3000).
        /// </summary>
        public int ModulationLength { get; set; }

        /// <summary>
        /// FIR taps applied one after another along the scan (rows).
        /// </summary>
        public List<double[]> AlongFilters { get; set; }

        /// <summary>
        /// FIR taps applied one after another across the channels of a batch.
        /// </summary>
        public List<double[]> AcrossFilters { get; set; }

        public void SetChannelsToDisable(int channels)
        {
            channelsToDisable = channels;
        }

        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            var data = previousData[source];
            int rows = data.GetLength(0), columns = data.GetLength(1);
            var result = new double[rows, columns];
            var batchWidth = columns / Math.Max(1, batches);
            var stretch = Math.Max(1, ModulationLength);
            for (var batch = 0; batch * batchWidth < columns; batch++)
            {
                var first = batch * batchWidth;
                var width = Math.Min(batchWidth, columns - first);
                var block = new double[rows, width];
                for (var col = 0; col < width; col++)
                {
                    double mean = 0;
                    for (var row = 0; row < rows; row++)
                        mean += data[row, first + col];
                    mean = rows == 0 ? 0 : mean / rows;
                    for (var row = 0; row < rows; row++)
                        block[row, col] = data[row, first + col] - mean;
                }
                if (((batchMask >> batch) & 1) == 0)
                {
                    for (var row = 0; row < rows; row++)
                        for (var col = 0; col < width; col++)
                            result[row, first + col] = data[row, first + col];
                    continue;
                }
                foreach (var taps in AlongFilters)
                    block = Convolve(block, Stretch(taps, stretch), true);
                foreach (var taps in AcrossFilters)
                    block = Convolve(block, taps, false);
                for (var row = 0; row < rows; row++)
                    for (var col = 0; col < width; col++)
                    {
                        if (col < channelsToDisable || col >= width - channelsToDisable)
                            continue;
                        var level = Math.Abs(block[row, col]);
                        if (param.Log > 0)
                            level = Math.Log(1 + param.Log * level) / param.Log;
                        var grey = param.Shift + param.Gain * level / param.Compress;
                        result[row, first + col] = Math.Max(0, Math.Min(255, grey));
                    }
            }
            if (consuming)
                previousData.Remove(source);
            previousData.Add(output, result);
        }

        /// <summary>
        /// Each tap repeated length times, the sum kept, so the filter acts on a scan sampled
        /// length times as densely.
        /// </summary>
        private static double[] Stretch(double[] taps, int length)
        {
            var stretched = new double[taps.Length * length];
            for (var i = 0; i < stretched.Length; i++)
                stretched[i] = taps[i / length] / length;
            return stretched;
        }

        /// <summary>
        /// FIR convolution, centred, along the rows (or across the columns); samples beyond an
        /// edge repeat the edge value.
        /// </summary>
        private static double[,] Convolve(double[,] block, double[] taps, bool alongRows)
        {
            int rows = block.GetLength(0), columns = block.GetLength(1);
            var length = alongRows ? rows : columns;
            var centre = (taps.Length - 1) / 2;
            var result = new double[rows, columns];
            for (var row = 0; row < rows; row++)
                for (var col = 0; col < columns; col++)
                {
                    double sum = 0;
                    var at = alongRows ? row : col;
                    for (var k = 0; k < taps.Length; k++)
                    {
                        var i = Math.Max(0, Math.Min(length - 1, at + centre - k));
                        sum += taps[k] * (alongRows ? block[i, col] : block[row, i]);
                    }
                    result[row, col] = sum;
                }
            return result;
        }

        public void GenerateStructure()
        {
        }

        public void GenerateStructure(int sourceLength, int sourceWidth)
        {
        }
    }
}
