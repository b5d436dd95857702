/*
 * Reads and writes attachment rows through the data context inherited from DataController,
 * filtering by parent id, parent object type and, in one overload, attachment type. Adding saves
 * at once, while updates and removals only change entity states and reach the database on a later
 * SaveChanges or on Dispose. Removal first asks the file manager service to delete the stored
 * file, then marks the row Deleted.
 */
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.WPF.Services;
using ZENRITIX.Core.Services;
using System.Collections.Generic;
using System.Linq;

namespace ZENRITIX.Data.Controllers
{
    public class AttachmentController : DataController
    {
        public AttachmentController()
        {
        }

        public List<Attachment> ListAttachments(IHasAttachments host, AttachmentType attachmentType)
        {
            return Entities.Attachments.Where(a => a.ParentId == host.Id && a.ObjectType == (int)(host.ObjectType) && a.Type == (int)attachmentType).ToList();
        }

		public List<Attachment> ListAttachments(int parentId, ObjectType objectType)
		{
			return Entities.Attachments.Where(a => a.ParentId == parentId && a.ObjectType == (int)objectType).ToList();
		}

		public Attachment GetAttachment(int id)
		{
			return Entities.Attachments.SingleOrDefault(a => a.Id == id);
		}

        public void AddAttachment(Attachment attachment)
        {
            Entities.Attachments.Add(attachment);
            SaveChanges();
        }

        /// <summary>
        /// A detached attachment is attached, then marked Modified unless it is still pending as
        /// Added, so a new unsaved attachment stays an insert; nothing is saved here.
        /// </summary>
        public void UpdateAttachment(Attachment attachment)
        {
            var entry = Entities.Entry(attachment);
            if (entry.State == System.Data.Entity.EntityState.Detached)
            {
                Entities.Attachments.Attach(attachment);
            }

            if (entry.State != System.Data.Entity.EntityState.Added)
            {
                entry.State = System.Data.Entity.EntityState.Modified;
            }
            
        }

        /// <summary>
        /// The stored file goes first, so if the file manager throws, the row is never marked for
        /// deletion.
        /// </summary>
        public void RemoveAttachment(Attachment attachment)
        {
            var fileManager = ServiceManager.GetService<IFileManagerService>();
            fileManager.RemoveAttachment(attachment);
            if (Entities.Entry(attachment).State == System.Data.Entity.EntityState.Detached)
            {
                Entities.Attachments.Attach(attachment);
            }
            Entities.Attachments.Remove(attachment);
        }

        public void RemoveAttachments(int parentId, ObjectType parentType)
        {

            // ListAttachments returns a finished list, so marking rows Deleted inside the loop
            // does not disturb the enumeration.
            foreach (var attachment in ListAttachments(parentId, parentType))
            { 
                RemoveAttachment(attachment);
            }
        }


    }
}
