using System;
using System.IO;
using System.Windows;
using Milabex.IO.AScan;
using ZENRITIX.Minoza.Services.Importers;
using ZENRITIX.RMS.Services.Importers;
using Xunit;

namespace ZENRITIX.Modules.Tests
{
    // The A-scan readers the modules register: each finds the A-scan of a C-scan point in the
    // "_DATA" file the importer wrote beside the header.
    public class AScanReaderTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "zx-ascan-" + Guid.NewGuid().ToString("N"));

        public AScanReaderTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string WriteAScan(AScanDataHeader header, byte[] data)
        {
            string path = Path.Combine(folder, Guid.NewGuid().ToString());
            using (var stream = File.Create(path))
                AScanDataHeader.Write(header, stream);
            File.WriteAllBytes(path + "_DATA", data);
            return path;
        }

        [Fact]
        public void RmsReaderFollowsSerpentineRowsAndScalesTo255()
        {
            // 2 points a row, 3 samples each; row 1 was recorded right to left.
            var header = new AScanDataHeader { DataPointSize = 8, DataDimensionCount = 2, DataDimensionSizes = new[] { 2, 3 }, DisplayWindow = 3 };
            byte[] data = { 0, 64, 128, /**/ 1, 2, 3, /**/ 128, 0, 0, /**/ 0, 0, 64 };
            string path = WriteAScan(header, data);

            var reader = new RMSAScanReader();
            Assert.True(reader.SupportsDevice(200));
            Assert.Equal(new byte[] { 0, 128, 255 }, reader.GetAscanBuffer(path, new Point(0, 0), 2, 0).GetBuffer());
            Assert.Equal(new byte[] { 255, 0, 0 }, reader.GetAscanBuffer(path, new Point(1, 1), 2, 0).GetBuffer());
            Assert.Equal(new byte[] { 0, 0, 128 }, reader.GetAscanBuffer(path, new Point(0, 1), 2, 0).GetBuffer());
            reader.Close();
        }

        [Fact]
        public void RmsReaderRereadsThePointForAnotherOffset()
        {
            var header = new AScanDataHeader { DataPointSize = 8, DataDimensionCount = 2, DataDimensionSizes = new[] { 2, 3 }, DisplayWindow = 3 };
            string path = WriteAScan(header, new byte[] { 0, 64, 128, /**/ 1, 2, 3, /**/ 128, 0, 0, /**/ 0, 0, 64 });

            var reader = new RMSAScanReader();
            Assert.Equal(new byte[] { 0, 128, 255 }, reader.GetAscanBuffer(path, new Point(0, 0), 2, 0).GetBuffer());
            Assert.Equal(new byte[] { 128, 255, 2 }, reader.GetAscanBuffer(path, new Point(0, 0), 2, 1).GetBuffer());
            reader.Close();
        }

        [Fact]
        public void OmniScanReaderReadsIndexRowsOfScanPoints()
        {
            // {index, samples, scan}: 2 index rows of 3 scan points, 2 samples each.
            var header = new AScanDataHeader { DataPointSize = 8, DataDimensionCount = 2, DataDimensionSizes = new[] { 2, 2, 3 }, DisplayWindow = 2 };
            byte[] data = new byte[12];
            for (int i = 0; i < data.Length; i++)
                data[i] = (byte)(10 * i);
            string path = WriteAScan(header, data);

            var reader = new OmniScanAScanReader();
            Assert.False(reader.SupportsDevice(200));
            Assert.Equal(new byte[] { 80, 90 }, reader.GetAscanBuffer(path, new Point(1, 1), 3, 0).GetBuffer());
            // A point beyond the data gives a silent A-scan.
            Assert.Equal(new byte[] { 0, 0 }, reader.GetAscanBuffer(path, new Point(3, 1), 3, 0).GetBuffer());
            reader.Close();
        }
    }
}
