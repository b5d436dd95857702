/*
 * Edits the note attached to a layout item through a dialog and stores it; undo writes the earlier
 * note back. The constructor finds the item's first note or creates one, seeding its body from
 * text kept on the item's own area, marker or BScan record. The first execute shows the editor.
 * After the edit is accepted the copy is kept, so redo stores it again without asking, and undo
 * restores the original only if an edit was made.
 */
using System;
using System.Linq;
using Milabex.WPF.Core.UndoRedo;
using ZENRITIX.Data.Model;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Controllers;
using Milabex.WPF.Localization;
using ZENRITIX.CoreModules.ViewModels.Dialogs;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class EditItemNotesAction : LayoutAction
    {
        private Note originalNote;
        private Note modifiedNote;

        public EditItemNotesAction(LayoutManager layoutManager, ObjectType itemType, int itemId) : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Edit_notes");

            using (NoteController nc = new NoteController())
            {
                // Only the first note returned is used when an item has several.
                this.originalNote = nc.ListNotes(itemId, itemType).FirstOrDefault();
                if (this.originalNote == null)
                {
                    this.originalNote = new Note()
                    {
                        ObjectType = (int)itemType,
                        ParentId = itemId,
                    };

                    // An item without a note record gets its legacy text as the starting body;
                    // unsupported item types start with an empty string.
                    this.originalNote.Body = GetLegacyNoteText(itemType, itemId);

                    nc.AddNote(this.originalNote);
                }
            }


        }

        private string GetLegacyNoteText(ObjectType itemType, int itemId)
        {
            switch (itemType)
            {
                case ObjectType.Area:
                    return GetLegacyAreaNoteText(itemId);
                case ObjectType.Marker:
                // Markers and area tags share one lookup, which reads the marker's Text.
                case ObjectType.AreaTag:
                    return GetLegacyMarkerNoteText(itemId);
                case ObjectType.BScan:
                    return GetLegacyBScanNoteText(itemId);
                default:
                    return "";
            }
        }

        private string GetLegacyBScanNoteText(int id)
        {
            using (ShapeController sc = new ShapeController())
            {
                var bscan = sc.GetBScan(id);
                if (bscan != null)
                    return bscan.Notes;
                else
                    return "";
            }
        }

        private string GetLegacyAreaNoteText(int id)
        {
            using (ShapeController sc = new ShapeController())
            {
                var area = sc.GetArea(id);
                if (area != null)
                    return area.Notes;
                else
                    return "";
            }
        }

        private string GetLegacyMarkerNoteText(int id)
        {
            using (ShapeController sc = new ShapeController())
            {
                var marker = sc.GetMarker(id);
                if (marker != null)
                    return marker.Text;
                else
                    return "";
            }
        }
        protected override void ExecuteCore()
        {
            using (NoteController ctl = new NoteController())
            {

                // A null modifiedNote means no edit has been accepted yet, including after a
                // cancelled dialog, so the dialog opens again on the next execute.
                if (this.modifiedNote == null)
                {
                    NoteEditorDialogViewModel dialog = new NoteEditorDialogViewModel();
                    dialog.Notes = originalNote.Body;

                    bool? result = Milabex.WPF.Services.ServiceManager.GetService<ZENRITIX.Core.Services.IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Edit_notes"), "Views/Images/Toolbar/comment_edit.png", dialog);
                    if (result.HasValue && result.Value == true)
                    {
                        this.modifiedNote = this.originalNote.Clone();
                        // The Id is set after cloning so that the update targets the original
                        // note's record.
                        this.modifiedNote.Id = this.originalNote.Id;
                        this.modifiedNote.Body = dialog.Notes;
                        // The date marks the accepted edit; undo stores originalNote again with
                        // its earlier values.
                        this.modifiedNote.Date = DateTime.Now;
                        ctl.UpdateNote(this.modifiedNote);
                    }
                }
                else
                    ctl.UpdateNote(this.modifiedNote);


            }
        }

        protected override void UnExecuteCore()
        {
            // With no accepted edit there is nothing to revert.
            if (this.modifiedNote != null)
            {
                using (NoteController ctl = new NoteController())
                    ctl.UpdateNote(this.originalNote);
            }
        }
    }
}
