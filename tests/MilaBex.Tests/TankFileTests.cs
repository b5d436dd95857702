using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Threading;
using MilaBex.FileFormats.FMTank;
using MilaBex.SignalProcessing;
using Xunit;

namespace MilaBex.Tests
{
    public class TankFileTests
    {
        internal static Tank MakeTank()
        {
            return new Tank
            {
                TankID = "T1",
                Customer = "Acme",
                Date = new DateTime(2020, 3, 5),
                Diameter = 20000,
                CalibrationFile = new List<string> { "cal.fm3cal" },
                Plates = new List<Plate>()
            };
        }

        /// <summary>
        /// A 2000 x 1000 plate with one scanned track along X; the filtered TOP and BOTTOM data
        /// hold one bright spot at line 5, channel 10 of every 64-channel block.
        /// </summary>
        internal static RectangularPlate MakePlate()
        {
            var plate = new RectangularPlate(1, 2, 2000, 1000, Plate.PlateOrientation.Horizontal, Plate.PlateReference.BottomLeft)
            {
                Calibration = new ConfigDetails(0, "cal.fm3cal", Enumerable.Range(0, 4).Select(i => new[] { 20, 40, 60, 80, 25, 45, 65, 85 }).ToList())
            };
            var sandbox = new FilterSandbox();
            foreach (var set in new[] { "TOP", "BOTTOM", "TOPBOTTOM" })
            {
                var data = new byte[20, 256];
                for (var block = 0; block < 4; block++)
                    data[5, block * 64 + 10] = 200;
                sandbox.ProcessedStoredData.Add(set, data);
            }
            var track = new Track { Position = new PointF(0, 500), End = new PointF(2000, 500) };
            track.Segments.Add(new TrackDataSet { StartX = 100, ScannedLength = 40, RawData = new byte[20, 256], filterSandbox = sandbox });
            plate.Tracks.Add(track);
            var path = new GraphicsPath();
            path.AddRectangle(new RectangleF(10, 20, 30, 40));
            plate.ProveUps.Add(new ProveUp { Number = 1, Comment = "pit", Item = ProveUpType.TopSurfacePits, Location = path, Percentage = 42.5f, Date = new DateTime(2020, 3, 6) });
            return plate;
        }

        [Fact]
        public void SavedInspectionLoadsBackWithPlateTrackAndProveUp()
        {
            using (var folder = new TempFolder())
            {
                var tank = MakeTank();
                tank.Plates.Add(MakePlate());
                TankFileHelper.SaveFullTank(folder.Path, tank, false);

                var loaded = TankFileHelper.LoadFullTank(tank.FileLocation, false);
                Assert.Equal("Acme", loaded.Customer);
                var plate = Assert.IsType<RectangularPlate>(Assert.Single(loaded.Plates));
                Assert.Equal("R2-P1", plate.Name);

                var withTracks = TankFileHelper.LoadPlate<RectangularPlate>(TankFileHelper.GetPlateFileName(folder.Path, loaded, plate), true);
                var segment = withTracks.Tracks[0].Segments.Single();
                Assert.Equal(100, segment.StartX);
                Assert.Equal(200, segment.filterSandbox.GetData(FilterSandbox.FilteredSet.TOP)[5, 74]);

                var proveUp = Assert.Single(withTracks.ProveUps);
                Assert.Equal(ProveUpType.TopSurfacePits, proveUp.Item);
                Assert.Equal(42.5f, proveUp.Percentage);
                Assert.Equal(new RectangleF(10, 20, 30, 40), proveUp.Location.GetBounds());
            }
        }

        [Fact]
        public void ProveUpBinaryCopyKeepsShapeAndPercentage()
        {
            var proveUp = MakePlate().ProveUps[0];
            var copy = BinarySerialize.DeepClone(proveUp);
            Assert.Equal(42.5f, copy.Percentage);
            Assert.Equal("pit", copy.Comment);
            Assert.Equal(new RectangleF(10, 20, 30, 40), copy.Location.GetBounds());
        }

        [Fact]
        public void ProveUpXmlSaveThatFailsKeepsItsShape()
        {
            using (var folder = new TempFolder())
            {
                var proveUp = MakePlate().ProveUps[0];
                Assert.False(ProveUp.XmlSerializer(Path.Combine(folder.Path, "missing", "ProveUp_1" + TankFileHelper.FileExtProveUp), proveUp));
                Assert.Equal(new RectangleF(10, 20, 30, 40), proveUp.Location.GetBounds());
            }
        }

        [Fact]
        public void MissingPlateFileLoadsAsNothingAndCorruptTankAsNull()
        {
            using (var folder = new TempFolder())
            {
                Assert.Null(TankFileHelper.LoadPlate<RectangularPlate>(Path.Combine(folder.Path, "none.fm3rectangular"), true));
                var bad = Path.Combine(folder.Path, "bad.fm3insp");
                File.WriteAllText(bad, "not xml");
                Assert.Null(TankFileHelper.LoadEmptyTank(bad, false));
                Assert.Throws<FileNotFoundException>(() => TankFileHelper.LoadEmptyTank(Path.Combine(folder.Path, "gone.fm3insp"), false));
            }
        }

        [Fact]
        public void DeletingAPlateRemovesItsFolderWithTheProveUps()
        {
            using (var folder = new TempFolder())
            {
                var tank = MakeTank();
                var plate = MakePlate();
                tank.Plates.Add(plate);
                TankFileHelper.SaveFullTank(folder.Path, tank, false);
                var plateFolder = Path.Combine(TankFileHelper.GetPlateDir(folder.Path, tank), plate.Name);
                Assert.True(File.Exists(Path.Combine(plateFolder, "ProveUp_1" + TankFileHelper.FileExtProveUp)));

                TankFileHelper.DeletePlate(folder.Path, tank, plate);
                Assert.False(Directory.Exists(plateFolder));
            }
        }

        [Fact]
        public void ExportWritesIvsAndPlateTextFiles()
        {
            using (var folder = new TempFolder())
            {
                var tank = MakeTank();
                tank.Plates.Add(MakePlate());
                TankFileHelper.SaveFullTank(folder.Path, tank, false);
                var output = Path.Combine(folder.Path, "export");
                Directory.CreateDirectory(output);

                var worker = new Thread(TankFileHelper.ExportFileQueue2Queue);
                worker.Start();
                TankFileHelper.ExportToReporting(output, tank, folder.Path, false);
                Assert.True(worker.Join(TimeSpan.FromSeconds(30)));

                var ivs = File.ReadAllText(Path.Combine(output, "tank.ivs"));
                Assert.Contains("TankID = T1", ivs);
                Assert.Contains("Customer = Acme", ivs);

                var top = File.ReadAllLines(Path.Combine(output, "R2P1.FM3top"));
                Assert.Equal("Row:2", top[0]);
                Assert.Equal("Number:1", top[1]);
                Assert.Contains("Tracks:4", top);   // a 1000 mm wide plate is laid out in four 300 mm tracks
                Assert.Contains("Total Samples :20", top);
                Assert.True(File.Exists(Path.Combine(output, "R2P1.FM3bot")));
            }
        }
    }
}
