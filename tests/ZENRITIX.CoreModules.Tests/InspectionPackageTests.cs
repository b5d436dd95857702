using System;
using System.IO;
using ZENRITIX.CoreModules.Services.Exporters;
using ZENRITIX.CoreModules.Services.ImportManager;
using ZENRITIX.Data.EF;
using Xunit;

namespace ZENRITIX.CoreModules.Tests
{
    /// <summary>
    /// Inspection packages (ZENRITIXPackage) as InspectionExporter writes them and InspectionImporter reads them.
    /// The exporter and importer themselves report through IWindowManagerService, whose WPF signatures Mono
    /// cannot load: their round trip is followed through the code (README).
    /// </summary>
    public class InspectionPackageTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "zenritix-package-" + Guid.NewGuid().ToString("N"));

        public InspectionPackageTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        static readonly byte[] ScanData = { 31, 139, 8, 0, 1, 2, 3, 250 };

        // The parts the exporter writes for an inspection with one scan, its tags, a layer and the layer's data.
        string WritePackage()
        {
            string path = Path.Combine(folder, "inspection.zip");
            using (var package = new ZENRITIXPackage(path, FileMode.CreateNew, FileAccess.ReadWrite))
            {
                var inspectionPart = package.SerializeToPartXML<Inspection>(new Inspection { Id = 12, Name = "Floor survey" }, "/inspection.xml");
                var scanPart = package.SerializeToPartXML<Scan>(new Scan { Id = 40, Name = "Plate 3" }, "/scan_40.xml");
                package.CreateLink(inspectionPart, scanPart, "scan");
                string[,] tags = { { "HardwareProduct", "Swift" }, { "DataState", "0" }, { "LicenseType", "1" }, { "ExpirationDate", "01/01/2030" } };
                for (int i = 0; i < tags.GetLength(0); i++)
                {
                    var tagPart = package.SerializeToPartXML<AttributeTag>(new AttributeTag { Id = i + 1, Tag = tags[i, 0], Value = tags[i, 1] }, string.Format("/attribute_{0}.xml", i + 1));
                    package.CreateLink(scanPart, tagPart, "attribute");
                }
                var layerPart = package.SerializeToPartXML<ScanLayer>(new ScanLayer { Id = 41, ScanId = 40, GateName = "Thickness" }, "/scanlayer_41.xml");
                package.CreateLink(scanPart, layerPart, "scanlayer");
                string mip = Path.Combine(folder, "mip0.zenritix");
                File.WriteAllBytes(mip, ScanData);
                package.CreateLink(layerPart, package.AddZENRITIXData(mip, "/zenritix_41_0.dat"), "zenritix");
            }
            return path;
        }

        [Fact]
        public void PackageParts_ReadBackThroughTheirLinks()
        {
            string path = WritePackage();

            using (var package = new ZENRITIXPackage(path, FileMode.Open, FileAccess.Read))
            {
                Assert.Equal("Floor survey", package.DeserializeFromPartXML<Inspection>("/inspection.xml").Name);
                var scans = package.DeserializeListFromPartXML<Scan>("/inspection.xml", "scan");
                Assert.Equal(new[] { 40 }, scans.ConvertAll(s => s.Id).ToArray());
                Assert.Equal(4, package.DeserializeListFromPartXML<AttributeTag>("/scan_40.xml", "attribute").Count);
                Assert.Equal("Thickness", package.DeserializeListFromPartXML<ScanLayer>("/scan_40.xml", "scanlayer")[0].GateName);

                string extracted = Path.Combine(folder, "extracted.zenritix");
                package.ExtractScanData("/zenritix_41_0.dat", extracted);
                Assert.Equal(ScanData, File.ReadAllBytes(extracted));
            }
        }

        [Fact]
        public void ScanImport_IsRefused_WhenTheLicenceCheckRefuses()
        {
            string path = WritePackage();

            using (var package = new ZENRITIXPackage(path, FileMode.Open, FileAccess.Read))
            {
                var validator = new ScanValidator();
                Assert.False(validator.CanImportScan(package, "/scan_40.xml"));
                Assert.Equal("No valid license found", validator.ValidationError);
            }
        }
    }
}
