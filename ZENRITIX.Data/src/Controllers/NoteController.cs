/*
 * Stores notes that point at a parent through a ParentId and ObjectType pair, so one table serves
 * several kinds of parent. Adds save at once, while removals and updates wait for the next
 * SaveChanges.
 */
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace ZENRITIX.Data.Controllers
{
    public class NoteController : DataController
    {
        public NoteController() : base()
        {

        }

        public List<Note> ListNotes(int parentId, ObjectType ObjectType)
        {
            // Both fields must match, because equal ids under different object types belong to
            // different parents.
            return Entities.Notes.Where(n => n.ParentId == parentId && n.ObjectType == (int)ObjectType).ToList();
        }

        public void AddNote(Note note)
        {
            Entities.Notes.Add(note);
            Entities.SaveChanges();
        }

        public void RemoveNote(Note note)
        {
            if (Entities.Entry(note).State == EntityState.Detached)
            {
                Entities.Notes.Attach(note);
            }
            Entities.Notes.Remove(note);
        }

        public void UpdateNote(Note note)
        {
            var entry = Entities.Entry(note);
            if (entry.State == EntityState.Detached)
            {
                Entities.Notes.Attach(note);
            }
            if (entry.State != EntityState.Added)
            {
                entry.State = EntityState.Modified;
            }
        }


    }
}
