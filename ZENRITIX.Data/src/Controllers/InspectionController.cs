/*
 * Manages the inspections of a location and removes everything that hangs off one when it is
 * deleted. RemoveInspection walks the scans to clear user settings, stored files and attribute
 * tags, and deletes the scans with raw SQL. It then removes layouts and documents through their
 * own controllers, deletes the inspection itself and saves. The attachment helpers delete each
 * stored file through the file manager service and mark the Attachment row for removal in this
 * context. Adding saves at once; updating only marks the entity as modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Milabex.WPF;
using Milabex.WPF.Services; 
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using System.Data.Entity;
using ZENRITIX.Core.Services;

namespace ZENRITIX.Data.Controllers
{
    public class InspectionController : DataController
    {
        public InspectionController() : base() 
        {
        }

        public List<Inspection> ListInspections(Location location)
        {
            return Entities.Inspections.Where(i => i.LocationId == location.Id).ToList();
        }

        public void AddInspection(Inspection inspection)
        {
            Entities.Inspections.Add(inspection);
            Entities.SaveChanges();
        }

        /// <summary>
        /// Each attachment's file is removed first, then its row is attached if needed and marked
        /// deleted; nothing is saved here.
        /// </summary>
        private void RemoveAttachments(IEnumerable<Attachment> attachments)
        {
            IFileManagerService fileManager = ServiceManager.GetService<IFileManagerService>();
            foreach (Attachment attachment in attachments)
            {
                fileManager.RemoveAttachment(attachment);
                if (Entities.Entry(attachment).State == EntityState.Detached)
                {
                    Entities.Attachments.Attach(attachment);
                }
                Entities.Attachments.Remove(attachment);
            }
        }

        private void RemoveInspectionScanAttachments(Inspection inspection)
        {
            var scanQuery = Entities.Scans.Where(s => s.InspectionId == inspection.Id);
            // scanQuery stays an IQueryable, so the scan ids are matched inside one database
            // query; ToList reads the result in full before the loop changes the context.
            RemoveAttachments(Entities.Attachments
                .Where(a => a.ObjectType == (int)ObjectType.Scan && scanQuery.Select(s => s.Id).Contains(a.ParentId)).ToList());
        }

        private void RemoveInspectionDocuments(Inspection inspection)
        {
            // A separate DocumentController is created and disposed here; the inspection's folders
            // are cleared before its documents.
            using (var dc = new DocumentController())
            {
                foreach (var folder in dc.ListFolders(inspection))
                {
                    dc.RemoveFolder(folder);
                }
                foreach (var doc in dc.ListDocumentsForInspection(inspection))
                {
                    dc.RemoveDocument(doc);
                }
            }
        }

        public void RemoveInspection(Inspection inspection)
        {
            IFileManagerService fileManager = ServiceManager.GetService<IFileManagerService>();
            using (var scanController = new ScanController())
            using (LayoutController layoutController = new LayoutController())            
            using (ConfigurationController configController = new ConfigurationController())
            {
                // remove the attributes
                foreach (var scan in scanController.ListScans(inspection))
                {
                    // User settings stored under the scan id with the Scan object type are removed
                    // before the scan rows go.
                    configController.RemoveUserSettings(scan.Id, (int)ObjectType.Scan);
                    fileManager.RemoveScanFiles(scan);                    
                    // ExecuteSqlCommand runs at once against the database, outside change
                    // tracking, with the scan id and type bound as @p0 and @p1.
                    Entities.Database.ExecuteSqlCommand("delete from AttributeTags where ParentId = @p0 and ParentType = @p1", scan.Id, (int)ObjectType.Scan);
                }
                // The scan list above was read before this delete; if the order were reversed, no
                // scans would be left to clean up.
                Entities.Database.ExecuteSqlCommand("delete from Scans where InspectionId = @p0", inspection.Id);
                foreach (var plan in layoutController.ListLayouts(inspection))
                {
                    layoutController.RemoveLayout(plan);
                }
                RemoveInspectionDocuments(inspection);
                if (Entities.Entry(inspection).State == EntityState.Detached)
                {
                    Entities.Inspections.Attach(inspection);
                }
                Entities.Inspections.Remove(inspection);
                // This save writes the inspection removal; the raw SQL deletes above have already
                // run.
                Entities.SaveChanges();
            }
        }

        public Inspection GetInspection(Int32 locationId, String name)
        {
            // Single throws unless exactly one inspection in the location has this name.
            return Entities.Inspections.Single(i => i.LocationId == locationId && i.Name == name);
        }

        public Inspection GetInspection(Int32 inspectionId)
        {
            return Entities.Inspections.Single(i => i.Id == inspectionId); 
        }

        public void UpdateInspection(Inspection inspection)
        {
            System.Data.Entity.Infrastructure.DbEntityEntry entry = Entities.Entry(inspection);
            if (entry.State == EntityState.Detached)
            {
                Entities.Inspections.Attach(inspection);
            }
            // An entity still Added keeps that state so it is inserted rather than updated.
            if (entry.State != EntityState.Added)
            {
                entry.State = System.Data.Entity.EntityState.Modified;
            }
        }
    }
}
