/*
 * Exposes a scan group to scripts for creating scans and layers in it. Each new record takes this
 * group's id, is saved through a controller and is wrapped in a new facade; scans also take the
 * inspection id from the layout manager. Name cannot be read or set and throws
 * NotSupportedException.
 */
using ZENRITIX.Core.Scripting;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using System;
using System.Windows;

namespace ZENRITIX.CoreModules.Scripting.Facades
{
    public class ScanGroupScriptFacade : IScanGroupScriptFacade
    {
        private LayoutManager layoutManager;
        private ScanGroup scanGroup;
        public ScanGroupScriptFacade(LayoutManager layoutManager, ScanGroup scanGroup)
        {
            this.layoutManager = layoutManager;
            this.scanGroup = scanGroup;
        }

        public string Name
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public IScanScriptFacade CreateScan(string name, Size actualSize, Size dataSize)
        {
            using (var controller = new Data.Controllers.ScanController())
            {
                // Width and Height take the physical size, and DataWidth and DataHeight take the
                // data grid size; AddScan in the layout facade later copies these as scale and
                // size. FileId is a fresh GUID and LastWriteTime the current local time.
                var scan = new Scan()
                {
                    Name = name,
                    Width = actualSize.Width,
                    Height = actualSize.Height,
                    DataWidth = dataSize.Width,
                    DataHeight = dataSize.Height,
                    ScanGroupId = this.scanGroup.Id,
                    LastWriteTime = DateTime.Now,
                    SourceType = Scan.CScanSource,
                    FileId = Guid.NewGuid(),
                    InspectionId = this.layoutManager.Inspection.Id
                };
                controller.AddScan(scan);
                // No layout placement is passed here; LayoutScriptFacade.AddScan sets one on the
                // facade.
                return new ScanScriptFacade(this.layoutManager, scan);
            }
        }

        public IScanGroupLayerScriptFacade CreateLayer(string name)
        {
            using (var controller = new Data.Controllers.LayoutController())
            {
                // A layer created here is marked as imported, with measurement type Unknown.
                var scanGroupLayer = new ScanGroupLayer()
                {
                    ImportedLayer = true,
                    LayerName = name,
                    MeasurementType = (int)ZENRITIX.Data.MeasurementDataType.Unknown,
                    ScanGroupId = this.scanGroup.Id
                };
                controller.AddScanGroupLayer(scanGroupLayer);
                return new ScanGroupLayerScriptFacade(scanGroupLayer);
            }
        }
    }
}
