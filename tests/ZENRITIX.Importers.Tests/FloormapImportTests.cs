using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using MilaBex.FileFormats.FMTank;
using MilaBex.SignalProcessing;
using Milabex.WPF.Services;
using Xunit;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.Data.Tests;
using ZENRITIX.Floormap.Services.Importers;

namespace ZENRITIX.Importers.Tests
{
	// The Floormap import jobs on a database made from the schema script. The import services
	// cannot load under Mono (their options page is a WPF control), so each test runs the steps
	// that the service's ImportFiles runs: the tank importer, then FloormapCommon's layout.
	public class FloormapImportTests : IDisposable
	{
		private readonly TestDatabase database = new TestDatabase();
		private readonly Inspection inspection;
		private readonly Layout layout;

		public FloormapImportTests()
		{
			// The program is an exe and MipRenderer finds its content beside the entry assembly,
			// which the test host's domain lacks: running this assembly's empty Main makes it that.
			if (Assembly.GetEntryAssembly() == null)
				AppDomain.CurrentDomain.ExecuteAssembly(typeof(FloormapImportTests).Assembly.Location);
			ServiceManager.AddService(typeof(IFileManagerService), new FileManagerService());
			ServiceManager.AddService(typeof(IEventAggregator), new EventAggregator());
			Location asset;
			using (var controller = new LocationController())
			{
				asset = new Location { ParentId = controller.GetRootLocation().Id, Name = "Tank 1", Type = (int)ObjectType.Equipment };
				controller.AddLocation(asset);
			}
			inspection = new Inspection { Name = "2024", LocationId = asset.Id, StartDate = new DateTime(2024, 5, 1) };
			using (var controller = new InspectionController())
				controller.AddInspection(inspection);
			layout = new Layout { Name = "Floor", InspectionId = inspection.Id };
			using (var controller = new LayoutController())
				controller.AddLayout(layout);
		}

		public void Dispose() => database.Dispose();

		public static void Main() { }

		private ImportResult PlaceTank(Tank tank)
		{
			var result = new ImportResult { Inspection = inspection, Layout = layout };
			FloormapCommon.GenerateMissingPlates(tank);
			AnnularPlateLayoutProcessor.Process(tank);
			RectangularPlateLayoutProcessor.Process(tank);
			FloormapCommon.CreateTank(layout, tank);
			var plateGroups = FloormapCommon.CreatePlates(layout, tank);
			FloormapCommon.CreateTracks(layout, tank, plateGroups);
			FloormapCommon.CreateSegments(inspection, layout, tank, plateGroups, result, false);
			return result;
		}

		private void AssertEveryScanPlaced(List<Scan> scans, ImportResult result)
		{
			Assert.Equal(scans.Select(s => s.Id).OrderBy(id => id), result.LayoutItems.Cast<ScanLayoutInfo>().Select(i => i.ScanId).OrderBy(id => id));
			using (var controller = new LayoutController())
				Assert.Equal(scans.Count, controller.ListScanLayoutInfos(layout).Count);
		}

		[Fact]
		public void Floormap3DTankWrittenByMilaBex_EverySegmentFromTheFirstPassAt0mmIsPlaced()
		{
			// One track of two 40 mm passes (20 lines), the first starting at 0 mm as 020 scans it.
			var plate = new RectangularPlate(1, 1, 2000, 1000, Plate.PlateOrientation.Horizontal, Plate.PlateReference.BottomLeft);
			var track = new Track { Position = new PointF(0, 500), End = new PointF(2000, 500) };
			foreach (var startX in new[] { 0, 40 })
			{
				var sandbox = new FilterSandbox();
				sandbox.ProcessedStoredData.Add("BSF", new byte[20, 256]);
				track.Segments.Add(new TrackDataSet { StartX = startX, ScannedLength = 40, RawData = new byte[20, 256], filterSandbox = sandbox });
			}
			plate.Tracks.Add(track);
			var tank = new Tank { TankID = "T1", Customer = "Acme", Date = new DateTime(2024, 5, 1), Diameter = 20000, CalibrationFile = new List<string>(), Plates = { plate } };
			TankFileHelper.SaveFullTank(database.Folder, tank, false);

			var importer = new FM3DTankImporter();
			var result = PlaceTank(importer.Import(layout, tank.FileLocation));

			Assert.Equal(2, importer.ImportedScans.Count);
			Assert.All(importer.ImportedScans, s => Assert.Equal(20, s.DataHeight));
			AssertEveryScanPlaced(importer.ImportedScans, result);
		}

		[Fact]
		public void VS2iTank_SegmentsArePlacedAlongTheirTrack()
		{
			// Plate r1p1: one track from X1 = 100; readings 100..139 and, after a gap, 200..239.
			string folder = Path.Combine(database.Folder, "vs2i");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "t.ivs"), "[Setup]\nOperator=A\n");
			var lines = new List<string> { "Tracks:1", "Transverse Tracks:0", "Width:2000", "Length:6000", "Horizontal:False", "Scan pattern:1", "Start Corner:3",
				"************ TrackData ************", "X1: 100", "Y1: 125", "Transverse: False", "FromDatum: True", "Readings:" };
			string row = string.Join(" ", Enumerable.Repeat("7", 15));
			lines.AddRange(Enumerable.Range(100, 40).Concat(Enumerable.Range(200, 40)).Select(offset => offset + " | " + row));
			lines.AddRange(new[] { "Total Samples: 80", "" });
			File.WriteAllLines(Path.Combine(folder, "r1p1.fm2"), lines);

			var importer = new FMVS2iTankImporter();
			var result = PlaceTank(importer.Import(layout, Path.Combine(folder, "t.ivs")));

			Assert.Equal(2, importer.ImportedScans.Count);
			Assert.All(importer.ImportedScans, s => Assert.Equal(40, s.DataHeight));
			AssertEveryScanPlaced(importer.ImportedScans, result);
		}

		[Fact]
		public void TankOfThreeRows_PlatesOfTheWiderLastRowArePlaced()
		{
			// Rows 1 and 2: one 2000 mm plate each; row 3: three 3000 mm plates, the outer two beside the rows above.
			var plates = new List<RectangularPlate>();
			for (int row = 1; row <= 2; row++)
				plates.Add(new RectangularPlate(1, row, 2000, 1000, Plate.PlateOrientation.Horizontal, Plate.PlateReference.BottomLeft));
			for (int num = 1; num <= 3; num++)
				plates.Add(new RectangularPlate(num, 3, 3000, 1000, Plate.PlateOrientation.Horizontal, Plate.PlateReference.BottomLeft));
			var tank = new Tank { TankID = "T3", Diameter = 20000 };
			tank.Plates.AddRange(plates);

			PlaceTank(tank);

			Assert.Equal(new[] { 500f, -500f, -1500f, -1500f, -1500f }, plates.Select(p => p.Position.Y));
		}

		[Fact]
		public void VS2iTank_SetupFileWithBlankLinesAndRepeatedKeysIsImported()
		{
			string folder = Path.Combine(database.Folder, "vs2i");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "t.ivs"), "[Setup]\r\nOperator=A\r\n\r\n[Annular]\r\nOperator=B\r\n");

			var tank = new FMVS2iTankImporter().Import(layout, Path.Combine(folder, "t.ivs"));

			Assert.Empty(tank.Plates);
		}

		[Fact]
		public void AutoTiler_RepeatsAfterTheGivenNumberOfScans_WhenEachScanIsSplitIntoSegments()
		{
			// Three files of two segments each (as CSV and RScanScorpion imports split long scans),
			// tiled horizontally two scans a row: the second scan sits beside the first, the third starts the next row.
			var result = new ImportResult { Inspection = inspection, Layout = layout };
			using (var scans = new ScanController())
			using (var layouts = new LayoutController())
				for (int file = 0; file < 3; file++)
					for (int segment = 0; segment < 2; segment++)
					{
						var scan = new Scan { FileId = Guid.NewGuid(), InspectionId = inspection.Id, Name = "File " + file + "_" + segment, SourceType = Scan.CScanSource, LastWriteTime = new DateTime(2024, 5, 1), Width = 100, Height = 50 };
						scans.AddScan(scan);
						var item = new ScanLayoutInfo { LayoutId = layout.Id, ScanId = scan.Id, FileId = scan.FileId, ScaleX = 100, ScaleY = 50, SourceType = scan.SourceType, ScanLastWriteTime = scan.LastWriteTime, SegmentCount = 2, SegmentIndex = segment };
						layouts.AddScanLayoutInfo(item);
						item.Scan = scan;
						result.LayoutItems.Add(item);
					}
			var options = new ImportOptions { AutoTile = true, Orientation = "Horizontal", TileRepeat = true, RepeatCount = 2 };

			AutoTiler.TileScans(options, result);

			List<System.Windows.Point> positions;
			using (var controller = new LayoutController())
				positions = controller.ListScanLayoutInfos(layout).OrderBy(i => i.Id).Select(i => i.Position).ToList();
			Assert.Equal(new[] { 50.0, 50, 150, 150, 50, 50 }, positions.Select(p => p.X));
			Assert.Equal(new[] { -25.0, -75, -25, -75, -125, -175 }, positions.Select(p => p.Y));
		}
	}
}
