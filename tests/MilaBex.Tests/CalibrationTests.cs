using System.Collections.Generic;
using System.IO;
using System.Linq;
using MilaBex.Devices.MFL;
using MilaBex.FileFormats.CalibrationDB;
using Xunit;

namespace MilaBex.Tests
{
    public class CalibrationTests
    {
        /// <summary>
        /// Scan lines of 256 channels on a level of 10, with four bumps (as a calibration plate's
        /// pits give) at the given lines and heights in every 64-channel bank.
        /// </summary>
        private static List<int[]> SyntheticScan(int[] lines, int[] heights)
        {
            var scan = new List<int[]>();
            for (var line = 0; line < 400; line++)
            {
                var row = Enumerable.Repeat(10, 256).ToArray();
                for (var p = 0; p < lines.Length; p++)
                {
                    var distance = System.Math.Abs(line - lines[p]);
                    if (distance < 10)
                        for (var bank = 0; bank < 4; bank++)
                            row[bank * 64 + 30] = 10 + heights[p] * (10 - distance) / 10;
                }
                scan.Add(row);
            }
            return scan;
        }

        [Fact]
        public void ScannerCalibrationFindsThePeaksOfEveryBank()
        {
            var calibration = new MFLScannerCalibration
            {
                TopFilteredScan = SyntheticScan(new[] { 60, 140, 220, 300 }, new[] { 190, 140, 90, 40 }),
                BottomFilteredScan = SyntheticScan(new[] { 80, 160, 240, 320 }, new[] { 180, 130, 80, 30 })
            };

            calibration.GeneratePeaks();

            Assert.Equal(4, calibration.CalibrationPeaksList.Length);
            foreach (var peaks in calibration.CalibrationPeaksList)
            {
                Assert.Equal(new[] { 60, 140, 220, 300 }, new[] { peaks.TopPeak80Position, peaks.TopPeak60Position, peaks.TopPeak40Position, peaks.TopPeak20Position });
                Assert.Equal(new[] { 200, 150, 100, 50 }, new[] { peaks.TopPeak80Value, peaks.TopPeak60Value, peaks.TopPeak40Value, peaks.TopPeak20Value });
                Assert.Equal(190, peaks.BottomPeak80Value);
                Assert.Equal(320, peaks.BottomPeak20Position);
            }
        }

        [Fact]
        public void PeaksNearTheEndsOfTheScanAreNotCalibrationPeaks()
        {
            var calibration = new MFLScannerCalibration
            {
                TopFilteredScan = SyntheticScan(new[] { 15, 140 }, new[] { 190, 140 }),
                BottomFilteredScan = SyntheticScan(new int[0], new int[0])
            };

            calibration.GeneratePeaks();

            var peaks = calibration.CalibrationPeaksList[0];
            Assert.Equal(140, peaks.TopPeak80Position);
            Assert.Equal(0, peaks.TopPeak60Value);
            Assert.Equal(0, peaks.BottomPeak80Value);
        }

        [Fact]
        public void CalibrationFileKeepsPeaksConfigurationAndEmptyPalettes()
        {
            using (var folder = new TempFolder())
            {
                var path = Path.Combine(folder.Path, "plate6.fm3cal");
                var calibration = new MFLScannerCalibration
                {
                    Name = "plate6",
                    Thickness = 6,
                    AutoBias = new int[256],
                    TopFilteredScan = SyntheticScan(new[] { 60, 140, 220, 300 }, new[] { 190, 140, 90, 40 }),
                    BottomFilteredScan = SyntheticScan(new[] { 80, 160, 240, 320 }, new[] { 180, 130, 80, 30 }),
                    ColourArray = new List<System.Drawing.Color[]>(),
                    GreyScaleArray = new List<System.Drawing.Color[]>(),
                    ScannerConfiguration = new MFLConfig { ChannelStart = 3, PreferredScanWidth = 280 }
                };
                calibration.GeneratePeaks();
                BinarySerialize.Save(path, calibration);

                var loaded = BinarySerialize.Load<MFLScannerCalibration>(path);
                Assert.Equal(200, loaded.CalibrationPeaksList[3].TopPeak80Value);
                Assert.Equal(280, loaded.ScannerConfiguration.PreferredScanWidth);
                Assert.Equal(3, loaded.ScannerConfiguration.ChannelsToRemove());
                Assert.Empty(loaded.ColourArray);
                Assert.Equal(6, loaded.Thickness);
            }
        }

        [Fact]
        public void CalibrationSavedWithoutPeaksLoadsBack()
        {
            using (var folder = new TempFolder())
            {
                var path = Path.Combine(folder.Path, "plate8.fm3cal");
                BinarySerialize.Save(path, new MFLScannerCalibration { Name = "plate8", Thickness = 8, ScannerConfiguration = new MFLConfig() });

                var loaded = BinarySerialize.Load<MFLScannerCalibration>(path);
                Assert.Null(loaded.CalibrationPeaksList);
                Assert.Equal("plate8", loaded.Name);
                Assert.Equal(8, loaded.Thickness);
            }
        }

        [Fact]
        public void ShortFreescanStillGivesItsImage()
        {
            // Five 320-byte rows give two difference rows.
            var freescan = new FreescanCalibration { Scan = new byte[5 * 320] };
            using (var image = freescan.GetYImage())
            {
                Assert.Equal(64, image.Width);
                Assert.Equal(2, image.Height);
            }
        }

        [Fact]
        public void CalibrationDatabaseFindsSavedTraceWithinTolerance()
        {
            using (var folder = new TempFolder())
            {
                var path = Path.Combine(folder.Path, "cal.db");
                var calibration = new MFLScannerCalibration
                {
                    Thickness = 6,
                    Coating = 0.5,
                    CalibrationPeaksList = new[] { new MFLCalibrationPeaks { TopPeak80Value = 200 } },
                    GraphValuesTop = new List<int[]> { new int[0], new int[0], new[] { 1, 2, 3 }, new[] { 4, 5 } },
                    GraphValuesBottom = new List<int[]> { new int[0], new int[0], new[] { 7, 8 } }
                };
                using (var db = new CalibrationDB())
                {
                    db.Add(calibration);
                    db.Save(path);
                }

                using (var db = new CalibrationDB())
                {
                    db.Load(path);
                    var found = db.FindTrace(6.04, 0.46);
                    Assert.NotNull(found);
                    Assert.Equal(6, found.Thickness);
                    Assert.Equal(200, found.CalibrationPeaksList[0].TopPeak80Value);
                    Assert.Equal(new[] { 1, 2, 3 }, found.GraphValuesTop[2]);
                    Assert.Equal(new[] { 4, 5 }, found.GraphValuesTop[3]);
                    Assert.Null(db.FindTrace(6.1, 0.5));
                    Assert.Null(db.FindTrace(6, 0.6));
                }
            }
        }
    }
}
