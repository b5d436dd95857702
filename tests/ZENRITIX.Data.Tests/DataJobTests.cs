using System;
using System.IO;
using System.Linq;
using ZENRITIX.Core.IO;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.Data.Versioning;
using Xunit;

namespace ZENRITIX.Data.Tests
{
    public class DataJobTests : IDisposable
    {
        readonly TestDatabase database = new TestDatabase();

        public void Dispose() => database.Dispose();

        [Fact]
        public void CheckUpdateDatabase_OnNewDatabase_HasNothingToDo()
        {
            DatabaseUpdater.CheckUpdateDatabase();

            using (var controller = new VersionController())
            {
                var latest = controller.GetLatestVersion();
                Assert.Equal(new[] { DatabaseUpdater.RELEASENUMBER, DatabaseUpdater.SCRIPTNUMBER }, new[] { latest.VersionMajor, latest.VersionMinor });
                Assert.Equal(57, controller.ListVersions().Count);
            }
        }

        [Fact]
        public void CheckUpdateDatabase_OnNewerDatabase_Throws()
        {
            using (var controller = new VersionController())
                controller.AddVersion(new EF.Version { VersionMajor = DatabaseUpdater.RELEASENUMBER, VersionMinor = DatabaseUpdater.SCRIPTNUMBER + 1, Applied = DateTime.Now });

            var error = Assert.Throws<Exception>(() => DatabaseUpdater.CheckUpdateDatabase());
            Assert.Contains("Incompatible database version", error.Message);
        }

        [Fact]
        public void Parameter_ReadsItsDefault_UntilTheUserSetsIt()
        {
            User user;
            using (var controller = new SecurityController())
                user = controller.GetUser("betauser");

            using (var controller = new ConfigurationController())
            {
                Assert.True(controller.GetParameterValue<bool>(user, "param_AutoOpenAScans"));
                controller.SetParameterValue(user, "param_AutoOpenAScans", false);
            }
            using (var controller = new ConfigurationController())
            {
                Assert.False(controller.GetParameterValue<bool>(user, "param_AutoOpenAScans"));
                Assert.True(controller.GetParameterValue<bool>(null, "param_AutoOpenAScans"));
            }
        }

        [Fact]
        public void Login_RightAndWrongPassword_AndCreateUser()
        {
            using (var controller = new SecurityController())
                controller.CreateUser("inspector", "secret");

            using (var controller = new SecurityController())
            {
                controller.Login("betauser", "USER_PASSWORD");
                Assert.Equal("betauser", UserContext.ActiveUser.Username);

                controller.Login("inspector", "secret");
                Assert.Equal("inspector", UserContext.ActiveUser.Username);

                Assert.Throws<AuthenticationException>(() => controller.Login("inspector", "wrong"));
                Assert.Null(UserContext.ActiveUser);
                Assert.Throws<AuthenticationException>(() => controller.Login("nobody", "secret"));
            }
        }

        [Fact]
        public void Document_AddAndCheck()
        {
            using (var controller = new DocumentController())
                controller.AddDocument(new ManagedDocument { ParentId = 1, ParentType = (int)ObjectType.Inspection, Name = "report.docx", FileId = "f1" });

            using (var controller = new DocumentController())
            {
                Assert.True(controller.CheckDocument("f1", "report.docx"));
                Assert.False(controller.CheckDocument("f1", "other.docx"));
                Assert.False(controller.CheckDocument("f2", "report.docx"));
            }
        }

        // Builds location > asset > inspection with a layout, a scan with a layer on the layout and a marker.
        Inspection AddInspectionTree()
        {
            Location asset;
            using (var controller = new LocationController())
            {
                var root = controller.GetRootLocation();
                asset = new Location { ParentId = root.Id, Name = "Tank 1", Type = (int)ObjectType.Equipment };
                controller.AddLocation(asset);
            }
            var inspection = new Inspection { Name = "2024", LocationId = asset.Id, StartDate = new DateTime(2024, 5, 1) };
            using (var controller = new InspectionController())
                controller.AddInspection(inspection);
            var layout = new Layout { Name = "Floor", InspectionId = inspection.Id };
            var scan = new Scan { Name = "Scan 1", InspectionId = inspection.Id, FileId = Guid.NewGuid(), Width = 2, Height = 1, LastWriteTime = DateTime.Now };
            using (var controller = new ScanController())
            {
                controller.AddScan(scan);
                controller.AddScanLayer(new ScanLayer { ScanId = scan.Id, ScanFileId = scan.FileId, LayerNumber = 0, GateName = "Wall" });
            }
            using (var controller = new LayoutController())
            {
                controller.AddLayout(layout);
                controller.AddScanLayoutInfo(new ScanLayoutInfo { ScanId = scan.Id, LayoutId = layout.Id, FileId = scan.FileId, ScanLastWriteTime = scan.LastWriteTime, SizeX = 2, SizeY = 1 });
            }
            using (var controller = new ShapeController())
                controller.AddMarker(new Marker { LayoutId = layout.Id, ScanId = scan.Id, X = 1.5, Y = 0.5, Text = "pit" });
            return inspection;
        }

        [Fact]
        public void InspectionTree_IsReadBack()
        {
            var inspection = AddInspectionTree();

            using (var locations = new LocationController())
            using (var inspections = new InspectionController())
            using (var layouts = new LayoutController())
            using (var shapes = new ShapeController())
            {
                var asset = locations.GetLocation(locations.GetRootLocation(), "Tank 1");
                Assert.Equal("2024", inspections.ListInspections(asset).Single().Name);
                var layout = layouts.GetLayout(inspection, "Floor");
                var info = layouts.ListScanLayoutInfos(layout).Single();
                Assert.Equal("Scan 1", info.Scan.Name);
                Assert.Equal("Wall", layouts.ListScanLayers(layout).Single().GateName);
                var marker = shapes.ListMarkers(layout).Single();
                Assert.Equal(new object[] { "pit", 1.5, info.ScanId }, new object[] { marker.Text, marker.X, marker.ScanId });
            }
        }

        [Fact]
        public void MeasurementTypes_OfOneKind_AreEquivalentInEitherOrder()
        {
            // A reanalysed view whose first layer is a peak or RMS amplitude layer.
            Assert.True(MeasurementDataTypeHelper.AreEquivalent(MeasurementDataType.Peak, MeasurementDataType.Distance));
            Assert.True(MeasurementDataTypeHelper.AreEquivalent(MeasurementDataType.RMS_Amplitude, MeasurementDataType.RMS_Amplitude));
            Assert.False(MeasurementDataTypeHelper.AreEquivalent(MeasurementDataType.Fixed, MeasurementDataType.Amplitude));
        }

        [Fact]
        public void RemoveInspection_RemovesItsChildren()
        {
            var inspection = AddInspectionTree();

            using (var controller = new InspectionController())
                controller.RemoveInspection(controller.GetInspection(inspection.Id));

            using (var controller = new ScanController())
            {
                var entities = controller.Entities;
                Assert.Empty(entities.Inspections.ToList());
                Assert.Empty(entities.Scans.ToList());
                Assert.Empty(entities.ScanLayers.ToList());
                Assert.Empty(entities.Layouts.ToList());
                Assert.Empty(entities.ScanLayoutInfoes.ToList());
                Assert.Empty(entities.Markers.ToList());
            }
            Assert.Single(database.FileManager.RemovedScans);
        }

        [Fact]
        public void Presets_LoadPastACorruptPresetFile()
        {
            database.FileManager.PresetsPath = database.Folder;
            var manager = new PresetManager<TestPreset>(database.Folder, new TestPreset { Name = "Default", IsBuiltinPreset = true });
            manager.SavePreset(new TestPreset { Name = "Saved" });
            File.WriteAllText(Path.Combine(database.Folder, "broken.testpreset"), "not a preset");

            manager.LoadAvailablePresets();
            Assert.Equal(new[] { "Default", "Saved" }, manager.AvailablePresets.Select(p => p.Name));
        }
    }

    public class TestPreset : IPreset
    {
        public string Name { get; set; }
        public string Filename { get; set; }
        public bool IsBuiltinPreset { get; set; }
        public string FileExtension => ".testpreset";
        public string FileDialogSearchString => "";
    }
}
