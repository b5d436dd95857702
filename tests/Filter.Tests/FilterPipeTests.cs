using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MilaBex;
using MilaBex.FileFormats.FMTank;
using MilaBex.SignalProcessing;
using Xunit;

namespace Filter.Tests
{
    /// <summary>
    /// A scan goes through SandboxHelper.RunExternal to a real filter.exe over the named pipes.
    /// </summary>
    public class FilterPipeTests
    {
        private const int TopRow = 90, TopChannel = 20, BottomRow = 190, BottomChannel = 44;
        // Row lead of each batch in the raw scan, undone by the chain's batch shift (-3, -1, 0, -33).
        private static readonly int[] BatchLead = { 3, 1, 0, 33 };

        /// <summary>
        /// Raw scanner records: 320 bytes a line, the 256 channels (4 batches of 64) at 64..319.
        /// Batch 2 is the MFL sensor, batch 3 the stars sensor: a top defect shows on both, a
        /// bottom defect on the MFL sensor only.
        /// </summary>
        private static byte[] RawScan(int lines)
        {
            var random = new Random(7);
            var scan = new byte[lines * 320];
            for (var line = 0; line < lines; line++)
                for (var channel = 0; channel < 256; channel++)
                {
                    int batch = channel / 64, inBatch = channel % 64, row = line - BatchLead[batch];
                    double value = 120 + random.Next(-2, 3);
                    if (batch >= 2)
                        value += Bump(row, inBatch, TopRow, TopChannel);
                    if (batch == 2)
                        value += Bump(row, inBatch, BottomRow, BottomChannel);
                    scan[line * 320 + 64 + channel] = (byte)value;
                }
            return scan;
        }

        private static double Bump(int row, int channel, int atRow, int atChannel)
        {
            return 60 * Math.Exp(-((row - atRow) * (row - atRow) / 18.0 + (channel - atChannel) * (channel - atChannel) / 8.0));
        }

        private static ConfigDetails Calibration()
        {
            var peaks = Enumerable.Range(0, 4).Select(i => new[] { 20, 40, 60, 80, 20, 40, 60, 80 }).ToList();
            return new ConfigDetails(0, "calrun", peaks);
        }

        /// <summary>
        /// Runs the host call on its own thread, bounded in time; message boxes it shows are
        /// closed and their captions returned.
        /// </summary>
        private static FilterSandbox RunExternal(ConfigDetails config, double[,] data, List<string> boxes, int channelsToRemove = 0)
        {
            FilterSandbox result = null;
            var host = new Thread(() => result = SandboxHelper.RunExternal(ref config, ref data, false, 6M, 1, channelsToRemove));
            host.Start();
            var deadline = DateTime.Now.AddSeconds(120);
            while (!host.Join(200))
            {
                Assert.True(DateTime.Now < deadline, "filter.exe round trip timed out");
                foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                {
                    boxes.Add(form.Text);
                    form.BeginInvoke(new Action(form.Close));
                }
            }
            return result;
        }

        private static Tuple<int, int> Peak(byte[,] data)
        {
            var best = Tuple.Create(0, 0);
            for (var row = 0; row < data.GetLength(0); row++)
                for (var col = 0; col < data.GetLength(1); col++)
                    if (data[row, col] > data[best.Item1, best.Item2])
                        best = Tuple.Create(row, col);
            return best;
        }

        [Fact]
        public void ScanComesBackFilteredWithDefectsOnTheirSide()
        {
            var data = SandboxHelper.ConverScannerDataToFilter(RawScan(300));
            var boxes = new List<string>();

            var sandbox = RunExternal(Calibration(), data, boxes);

            Assert.Empty(boxes);
            Assert.NotNull(sandbox);
            var top = sandbox.GetData(FilterSandbox.FilteredSet.TOP);
            var bottom = sandbox.GetData(FilterSandbox.FilteredSet.BOTTOM);
            Assert.Equal(300 - 33, top.GetLength(0));
            var topPeak = Peak(top);
            var bottomPeak = Peak(bottom);
            Assert.InRange(topPeak.Item1, TopRow - 3, TopRow + 3);
            Assert.InRange(topPeak.Item2, 128 + TopChannel - 2, 128 + TopChannel + 2);
            Assert.InRange(bottomPeak.Item1, BottomRow - 3, BottomRow + 3);
            Assert.InRange(bottomPeak.Item2, 128 + BottomChannel - 2, 128 + BottomChannel + 2);
            Assert.True(top[topPeak.Item1, topPeak.Item2] > 20);
            Assert.True(bottom[bottomPeak.Item1, bottomPeak.Item2] > 20);
            // Each defect on its own side only, and sound plate stays blank.
            Assert.Equal(0, top[BottomRow, 128 + BottomChannel]);
            Assert.Equal(0, bottom[TopRow, 128 + TopChannel]);
            Assert.Equal(0, top[30, 128 + 10]);
        }

        [Fact]
        public void DisabledEdgeChannelsStayBlank()
        {
            var data = SandboxHelper.ConverScannerDataToFilter(RawScan(300));

            var sandbox = RunExternal(Calibration(), data, new List<string>(), 22);

            Assert.NotNull(sandbox);
            var top = sandbox.GetData(FilterSandbox.FilteredSet.TOP);
            var bottom = sandbox.GetData(FilterSandbox.FilteredSet.BOTTOM);
            // The top defect at channel 20 keeps only its part on the enabled channels.
            Assert.True(top[TopRow, 128 + 22] > 0);
            for (var row = 0; row < top.GetLength(0); row++)
                for (var channel = 0; channel < 64; channel++)
                    if (channel < 22 || channel >= 64 - 22)
                    {
                        Assert.Equal(0, top[row, 128 + channel]);
                        Assert.Equal(0, bottom[row, 128 + channel]);
                    }
        }

        [Fact]
        public void ScanShorterThanTheChainNeedsGivesNoSandboxAndTheDataTooShortBox()
        {
            var data = SandboxHelper.ConverScannerDataToFilter(RawScan(30));
            var boxes = new List<string>();
            var reported = new List<int>();
            SandboxHelper.MinimumDataLengthDlgt onLength = reported.Add;
            SandboxHelper.MinimumDataLength += onLength;
            try
            {
                var sandbox = RunExternal(Calibration(), data, boxes);

                Assert.Null(sandbox);
                Assert.Equal(33, SandboxHelper.MinimumFilterLength);
                Assert.Empty(reported);
                Assert.Equal(new[] { Icons.SandboxHelper_RunExternal_Error }, boxes.Distinct());
            }
            finally
            {
                SandboxHelper.MinimumDataLength -= onLength;
            }
        }
    }
}
