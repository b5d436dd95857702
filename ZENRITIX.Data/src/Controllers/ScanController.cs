/*
 * Reads and writes scans, scan layers and scan layout info through the Entities context inherited
 * from DataController. Queries run at once through Single, SingleOrDefault, Count or ToList.
 * AddScan and AddScanLayer save immediately. The Update and Remove methods only change tracked
 * state, so nothing reaches the database until SaveChanges is called on the context. RemoveScan is
 * different: it deletes dependent rows with direct SQL straight away, removes settings,
 * attachments and files, and only then marks the scan itself for deletion.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENRITIX.Data.Controllers
{
    public class ScanController : DataController
    {
        public ScanController()
        {
        }

        public Scan GetScan(int scanId)
        {
            // Single throws when no scan has this id.
            return Entities.Scans.Single(s => s.Id == scanId);
        }

        public List<Scan> ListScans(ScanGroup scanGroup)
        {
            return Entities.Scans.Where(s => s.ScanGroupId == scanGroup.Id).ToList();
        }

        public List<Scan> ListScans(Inspection inspection)
        {
            return Entities.Scans.Where(s => s.InspectionId == inspection.Id).ToList();
        }

        public ScanLayer GetScanLayer(Scan scan, int layerNumber)
        {
            // Single throws when the scan has no layer with this number.
            return Entities.ScanLayers.Single(l => l.ScanId == scan.Id && l.LayerNumber == layerNumber);
        }

        public ScanLayer GetScanLayer(Scan scan, string layerName)
        {
            // Looks a layer up by gate name; returns null when none matches, and throws if two
            // layers of the scan share the name.
            return Entities.ScanLayers.SingleOrDefault(l => l.ScanId == scan.Id && l.GateName == layerName);
        }

        public bool ExistsScanLayer(ScanLayer scanLayer)
        {
            // A layer counts as existing when it has the same ScanId and LayerNumber; its own Id
            // is not compared.
            return Entities.ScanLayers.Count(l => l.ScanId == scanLayer.ScanId && l.LayerNumber == scanLayer.LayerNumber) > 0;
        }

        public void AddScanLayer(ScanLayer scanLayer)
        {
            // Throws before adding, so a duplicate is neither added nor saved.
            if (ExistsScanLayer(scanLayer))
                throw new Exception("Scan layer already exists in database");

            Entities.ScanLayers.Add(scanLayer);
            // Saves every pending change in the shared context, not only this layer.
            Entities.SaveChanges();
        }

        public void RemoveScanLayer(ScanLayer scanLayer)
        {
            var entry = Entities.Entry(scanLayer);
            // Entry reports Detached for an object the context does not track; it is attached
            // first because Remove works on tracked entities. The row is deleted on the next
            // SaveChanges.
            if (entry.State == System.Data.Entity.EntityState.Detached)
                Entities.ScanLayers.Attach(scanLayer);
            Entities.ScanLayers.Remove(scanLayer);
        }

        public void UpdateScanLayer(ScanLayer scanLayer)
        {
            var entry = Entities.Entry(scanLayer);
            if (entry.State == System.Data.Entity.EntityState.Detached)
                Entities.ScanLayers.Attach(scanLayer);
            // The entry reflects the state after Attach (Unchanged). Added entities stay Added so
            // they are inserted; anything else is marked Modified so all its columns are written.
            if (entry.State != System.Data.Entity.EntityState.Added)
                entry.State = System.Data.Entity.EntityState.Modified;
        }

        public int GetLayerCount(Scan scan)
        {
            return Entities.ScanLayers.Count(sl => sl.ScanId == scan.Id);
        }

        public List<ScanLayer> ListScanLayers(Scan scan)
        {
            return Entities.ScanLayers.Where(l => l.ScanId == scan.Id).ToList();
        }

        public List<ScanLayer> ListScanLayers(ScanLayoutInfo scanLayoutInfo)
        {
            // Filters by the layout info's ScanId, so this returns every layer of that scan.
            return Entities.ScanLayers.Where(l => l.ScanId == scanLayoutInfo.ScanId).ToList();
        }

        public List<ScanLayoutInfo> ListScanLayoutInfo(Scan scan)
        {
            return Entities.ScanLayoutInfoes.Where(i => i.ScanId == scan.Id).ToList();
        }

        public void AddScan(Scan scan)
        {
            Entities.Scans.Add(scan);
            Entities.SaveChanges();
        }

        public void RemoveScanLayoutInfo(ScanLayoutInfo scanLayoutInfo)
        {
            var entry = Entities.Entry(scanLayoutInfo);
            if (entry.State == System.Data.Entity.EntityState.Detached)
                Entities.ScanLayoutInfoes.Attach(scanLayoutInfo);
            Entities.ScanLayoutInfoes.Remove(scanLayoutInfo);
        }

        public void RemoveScan(Scan scan)
        {
            // Remove related records
            Entities.Database.ExecuteSqlCommand("delete from Measurements where ScanId = @p0", scan.Id);
            Entities.Database.ExecuteSqlCommand("delete from Markers where ScanId = @p0", scan.Id);
            Entities.Database.ExecuteSqlCommand("delete from ScanLayoutInfo where ScanId= @p0", scan.Id);
            Entities.Database.ExecuteSqlCommand("delete from ScanLayers where ScanId= @p0", scan.Id);
            // Tags are keyed by ParentID plus ParentType, so scan tags are matched on the Scan
            // value of ObjectType cast to int, as TagController stores it.
            Entities.Database.ExecuteSqlCommand("delete from AttributeTags where ParentID = @p0 and ParentType = @p1", scan.Id, (int)ObjectType.Scan);
            // Each helper controller is disposed by its using block once its work is done.
            using (ConfigurationController controller = new ConfigurationController())
                controller.RemoveUserSettings(scan.Id, (int)ObjectType.Scan);
            using (AttachmentController controller = new AttachmentController())
            {
                foreach (var attachment in controller.ListAttachments(scan.Id, ObjectType.Scan))
                    controller.RemoveAttachment(attachment);
            }

            // Files are removed through the registered file manager service before the scan row is
            // marked for deletion.
            ServiceManager.GetService<IFileManagerService>().RemoveScanFiles(scan);

            // Remove record from database
            var scanEntry = Entities.Entry(scan);
            // Same attach-then-remove step as RemoveScanLayer; the row is deleted on the next
            // SaveChanges.
            if (scanEntry.State == System.Data.Entity.EntityState.Detached)
                Entities.Scans.Attach(scan);
            Entities.Scans.Remove(scan);
        }

        public void UpdateScan(Scan scan)
        {
            var entry = Entities.Entry(scan);
            if (entry.State == System.Data.Entity.EntityState.Detached)
                Entities.Scans.Attach(scan);
            // Same rule as UpdateScanLayer: Added stays Added, anything else becomes Modified.
            if (entry.State != System.Data.Entity.EntityState.Added)
                entry.State = System.Data.Entity.EntityState.Modified;
        }
    }
}
