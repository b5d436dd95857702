/*
 * Manages documents and folders whose owner is either an inspection or a folder, identified by
 * ParentId plus a ParentType taken from ObjectType. Folders form a tree. Removing a folder walks
 * that tree depth first: subfolders go first, then the folder's documents along with their stored
 * files, then the folder itself. The listing helpers collect documents for one level or
 * recursively through subfolders. Adds save at once, while updates and removals are staged until
 * SaveChanges or Dispose.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.Data.EF;
using System.Collections.Generic;
using System.Linq;

namespace ZENRITIX.Data.Controllers
{
    public class DocumentController : DataController
    {
        public DocumentController()
        {
        }

        public void AddDocument(ManagedDocument document)
        {
            Entities.ManagedDocuments.Add(document);
            Entities.SaveChanges();
        }

        public void UpdateDocument(ManagedDocument document)
        {
            var entry = Entities.Entry(document);
            if (entry.State == System.Data.Entity.EntityState.Detached)
            {
                Entities.ManagedDocuments.Attach(document);
            }

            if (entry.State != System.Data.Entity.EntityState.Added)
            {
                entry.State = System.Data.Entity.EntityState.Modified;
            }
        }

        public void AddFolder(DocumentFolder folder)
        {
            Entities.DocumentFolders.Add(folder);
            SaveChanges();
        }

        /// <summary>
        /// Returns true only when exactly one document has this file id and name; zero matches and
        /// duplicates both give false.
        /// </summary>
        public bool CheckDocument(string fileId, string fileName)
        {
            return (Entities.ManagedDocuments.Count(d => d.FileId == fileId && d.Name == fileName) == 1);
        }

        /// <summary>
        /// The row is marked Deleted before the file is removed, and any error from the file
        /// manager is swallowed, so the row deletion still goes ahead on save.
        /// </summary>
        public void RemoveDocument(ManagedDocument document)
        {
            if (Entities.Entry(document).State == System.Data.Entity.EntityState.Detached)
            {
                Entities.ManagedDocuments.Attach(document);
            }
            Entities.ManagedDocuments.Remove(document);
            var fileManager = Milabex.WPF.Services.ServiceManager.GetService<IFileManagerService>();
            try
            {
                fileManager.RemoveDocument(document.FileId);
            }
            catch (System.Exception)
            {
                // ignore if the file doesn't exist
            }
        }

        public void RemoveFolder(DocumentFolder folder)
        {
            // Children are removed before their parent, so no subfolder or document is left
            // pointing at a deleted folder.
            foreach (var subfolder in ListFolders(folder))
            {
                RemoveFolder(subfolder);
            }

            foreach (var document in ListDocumentsForFolder(folder))
            {
                RemoveDocument(document);
            }

            if (Entities.Entry(folder).State == System.Data.Entity.EntityState.Detached)
            {
                Entities.DocumentFolders.Attach(folder);
            }
            Entities.DocumentFolders.Remove(folder);
        }


        public List<DocumentFolder> ListFolders(Inspection inspection)
        {
            return Entities.DocumentFolders.Where(f => f.ParentId == inspection.Id && f.ParentType == (int)Model.ObjectType.Inspection).ToList();
        }

        public List<DocumentFolder> ListFolders(DocumentFolder parent)
        {
            return Entities.DocumentFolders.Where(f => f.ParentId == parent.Id && f.ParentType == (int)Model.ObjectType.DocumentFolder).ToList();
        }

        public List<ManagedDocument> ListDocumentsForFolder(DocumentFolder parent)
        {
            return Entities.ManagedDocuments.Where(d => d.ParentId == parent.Id && d.ParentType == (int)Model.ObjectType.DocumentFolder).ToList();
        }

        /// <summary>
        /// Builds the list depth first: this folder's documents, then each subfolder's. For
        /// example, folder A holding d1 with subfolder B holding d2 gives [d1, d2].
        /// </summary>
        public List<ManagedDocument> ListDocumentsForFolderAndSubFolders(DocumentFolder parent)
        {
            List<ManagedDocument> result = ListDocumentsForFolder(parent);
            foreach(var folder in ListFolders(parent))
            {
                result.AddRange(ListDocumentsForFolderAndSubFolders(folder));
            }
            return result;
        }

        public List<ManagedDocument> ListDocumentsForInspection(Inspection inspection)
        {
            return Entities.ManagedDocuments.Where(d => d.ParentId == inspection.Id && d.ParentType == (int)Model.ObjectType.Inspection).ToList();
        }

        /// <summary>
        /// Returns the documents attached directly to the inspection, followed by those in each
        /// top-level folder and its subfolders.
        /// </summary>
        public List<ManagedDocument> ListDocumentsForInspectionAndSubFolders(Inspection inspection)
        {
            var result = Entities.ManagedDocuments.Where(d => d.ParentId == inspection.Id && d.ParentType == (int)Model.ObjectType.Inspection).ToList();
            foreach(var folder in ListFolders(inspection))
            {
                result.AddRange(ListDocumentsForFolderAndSubFolders(folder));
            }

            return result;
        }

        public List<ManagedDocument> ListDocuments(int parentId, Model.ObjectType objectType)
        {
            return Entities.ManagedDocuments.Where(d => d.ParentId == parentId && d.ParentType == (int)objectType).ToList();
        }
    }
}
