using System;
using System.IO;
using System.Windows;
using Milabex.IO.AScan;
using Xunit;
using ZENRITIX.RScanScorpion.ServicesManager.Importers;
using ZENRITIX.ThetaScan.Services.Importers;

namespace ZENRITIX.Importers.Tests
{
	// The A-scan readers that 015 finds by device id, reading files laid out as the importers write them.
	public class AScanReaderTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "importers-" + Guid.NewGuid().ToString("N"));

		public AScanReaderTests() { Directory.CreateDirectory(folder); }

		public void Dispose() { Directory.Delete(folder, true); }

		private string WriteHeader(int[] sizes)
		{
			var path = Path.Combine(folder, "ascan");
			using (var stream = File.Create(path))
				AScanDataHeader.Write(new AScanDataHeader { DataPointSize = 8, DataDimensionCount = 2, DataDimensionSizes = sizes, DisplayWindow = sizes[1] }, stream);
			return path;
		}

		[Fact]
		public void ThetaScanReaderFindsEachPointsAScanThroughTheCScanIndexAndFlipsRows()
		{
			// _DATA = the .CScan record (2 x 2 grid, A-scans of 8 bytes = 4 int16 samples), then the .AScan bytes.
			var path = WriteHeader(new[] { 2, 4 });
			using (var writer = new BinaryWriter(File.Create(path + "_DATA")))
			{
				writer.Write(2); writer.Write(2); writer.Write(8);
				for (int i = 0; i < 2 * 2 * 2; i++) writer.Write(0f);        // gate 1 and gate 2 images
				writer.Write(0);                                               // AScanIndex[0,0]
				writer.Write(-1);                                              // [0,1]: no A-scan
				writer.Write(8);                                               // [1,0]
				writer.Write(-1);                                              // [1,1]
				foreach (short s in new short[] { 1, 50, 200, -3, 10, 20, 30, 40 }) writer.Write(s);
			}

			var reader = new ThetaScanV2AScanReader();
			Assert.True(reader.SupportsDevice(302));
			// Display row 1 is file row 0 (rows are stored bottom-up).
			Assert.Equal(new byte[] { 2, 100, 255, 0 }, reader.GetAscanBuffer(path, new Point(0, 1), 1, 0).GetBuffer());
			Assert.Equal(new byte[] { 20, 40, 60, 80 }, reader.GetAscanBuffer(path, new Point(1, 1), 1, 0).GetBuffer());
			Assert.Equal(new byte[4], reader.GetAscanBuffer(path, new Point(0, 0), 1, 0).GetBuffer());
			reader.Close();
		}

		[Fact]
		public void ScorpionReaderReadsRowYAtYTimesTheAScanLength()
		{
			var path = WriteHeader(new[] { 1, 3 });
			File.WriteAllBytes(path + "_DATA", new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 });

			var reader = new RScanScorpionAscanReader();
			Assert.True(reader.SupportsDevice(300));
			Assert.Equal(new byte[] { 7, 8, 9 }, reader.GetAscanBuffer(path, new Point(0, 2), 1, 0).GetBuffer());
			Assert.Equal(new byte[] { 1, 2, 3 }, reader.GetAscanBuffer(path, new Point(0, 0), 1, 0).GetBuffer());
			reader.Close();
		}

		[Fact]
		public void ScorpionReaderReadsPointXOfARowWiderThanOne()
		{
			// 2 A-scans a row: row 1 holds 7 8 9 (x 0) and 10 11 12 (x 1).
			var path = WriteHeader(new[] { 2, 3 });
			File.WriteAllBytes(path + "_DATA", new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 });

			var reader = new RScanScorpionAscanReader();
			Assert.Equal(new byte[] { 4, 5, 6 }, reader.GetAscanBuffer(path, new Point(1, 0), 2, 0).GetBuffer());
			Assert.Equal(new byte[] { 10, 11, 12 }, reader.GetAscanBuffer(path, new Point(1, 1), 2, 0).GetBuffer());
			reader.Close();
		}

		[Fact]
		public void ScorpionReaderReadsTheSamePointOfAnotherScanAndSkipsTheOffsetSamples()
		{
			var path = WriteHeader(new[] { 1, 3 });
			File.WriteAllBytes(path + "_DATA", new byte[] { 1, 2, 3, 4, 5, 6 });
			File.Copy(path, path + "2");
			File.WriteAllBytes(path + "2_DATA", new byte[] { 11, 12, 13, 14, 15, 16 });

			var reader = new RScanScorpionAscanReader();
			Assert.Equal(new byte[] { 4, 5, 6 }, reader.GetAscanBuffer(path, new Point(0, 1), 1, 0).GetBuffer());
			Assert.Equal(new byte[] { 14, 15, 16 }, reader.GetAscanBuffer(path + "2", new Point(0, 1), 1, 0).GetBuffer());
			Assert.Equal(new byte[] { 15, 16, 0 }, reader.GetAscanBuffer(path + "2", new Point(0, 1), 1, 1).GetBuffer());
			reader.Close();
		}
	}
}
