/*
 * Deletes a set of selected layout items, on screen and in the database, and can undo the
 * deletion. The constructor snapshots every shape's and scan's ZIndex. ExecuteCore then walks the
 * selection on a background task. RemoveShape and RemoveScan recurse through groups and linked
 * shapes, taking each item off the renderer and deleting its notes, attachments and entity record.
 * The deleted notes and attachments are kept in fields. UnExecuteCore uses them, through AddShape
 * and AddScan, to re-insert every record under a fresh Id, re-point the notes and attachments at
 * it, and write the stored ZIndex values back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using ZENRITIX.Core.Services;
using Milabex.WPF.Core.UndoRedo;

using ZENRITIX.Core.Events;
using ZENRITIX.CoreModules.Events;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class RemoveSelectionAction : LayoutAction
    {
        /// <summary>
        /// Holds selection.Clone() rather than the caller's object. ExecuteCore clears
        /// LayoutManager.Selection at the end, while UnExecuteCore still has to walk the removed
        /// items.
        /// </summary>
        Selection selection;
        /// <summary>
        /// ZIndex of every shape and scan when the action was built, keyed by the shape or
        /// ScanLayoutInfo object itself. UnExecuteCore writes these back so the re-added items get
        /// the stacking they had before removal.
        /// </summary>
        Dictionary<Object, int> storedZIndex = new Dictionary<object, int>();
        /// <summary>
        /// Attachment records deleted during ExecuteCore, still carrying their old ParentId.
        /// RestoreAttachments matches them against each entity's pre-undo Id.
        /// </summary>
        List<ManagedDocument> attachments = new List<ManagedDocument>();
        /// <summary>
        /// Note records deleted during ExecuteCore, matched by RestoreNotes the same way.
        /// </summary>
        List<Note> notes = new List<Note>();

        public RemoveSelectionAction(LayoutManager layoutManager, Selection selection)
            : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate
        ("Remove_selection");
            this.selection = selection.Clone();
            StoreZIndexes();
        }

        private void StoreZIndexes()
        {
            foreach (IShape shape in LayoutManager.Renderer.ShapeManager.ListShapes(true))
                storedZIndex[shape] = shape.ZIndex;

            foreach (ScanLayoutInfo scanLayoutInfo in LayoutManager.Renderer.ScanManager.ListScans())
                storedZIndex[scanLayoutInfo] = scanLayoutInfo.ZIndex;
        }

        private void RestoreZIndexes()
        {
            // Only shapes present in the snapshot are reset; a shape created after this action was
            // built has no entry and keeps its current ZIndex.
            foreach (IShape shape in LayoutManager.Renderer.ShapeManager.ListShapes(true))
            {
                if (storedZIndex.ContainsKey(shape))
                    shape.ZIndex = storedZIndex[shape];
            }

            foreach (ScanLayoutInfo scanLayoutInfo in LayoutManager.Renderer.ScanManager.ListScans())
                scanLayoutInfo.ZIndex = storedZIndex[scanLayoutInfo];
        }

        /// <summary>
        /// Takes the shape off the renderer. When it has a persisted Entity, this also deletes its
        /// attachments and notes and then the entity record, through the controller that matches
        /// its ObjectType. ExecuteCore opens the controllers once and passes them down, so the
        /// recursive calls for group members and linked shapes share them. A shape whose Entity is
        /// null is only taken off the renderer, and its group members are not visited.
        /// </summary>
        private void RemoveShape(LayoutController layoutController, ShapeController shapeController, PlateController plateController, GroupController groupController, DocumentController documentController, NoteController noteController, IShape item)
        {
            BaseShape shape = (BaseShape)item;
            LayoutManager.Renderer.RemoveShape(shape);

            if (shape.Entity != null)
            {
                // Attachments and notes are listed by the entity's current Id and type, so this
                // must run before anything changes that Id. AddShape later uses the same old Id to
                // find them.
                if (shape is IHasAttachments)
                    RemoveAttachments(documentController, shape.Entity);

                RemoveNotes(noteController, shape.Entity);

                // Marker and PinShape both go to RemoveMarker. Shape and SightDraw both go to
                // RemoveShape. PlateImage, PlateScan and CScanPlaceholder go to RemovePlate. Types
                // not listed fall to default: their entity record stays, although their notes and
                // attachments were already deleted above.
                switch (shape.ObjectType)
                {
                    case ObjectType.Area:
                        shapeController.RemoveArea(shape.Entity as Area);
                        break;
                    case ObjectType.Marker:
                    case ObjectType.PinShape:
                        shapeController.RemoveMarker(shape.Entity as Marker);
                        break;
                    case ObjectType.BScan:
                        shapeController.RemoveBScan(shape.Entity as BScan);
                        break;
                    case ObjectType.Shape:
                    case ObjectType.SightDraw:
                        shapeController.RemoveShape(shape.Entity as Shape);
                        break;
                    case ObjectType.Measurement:
                        shapeController.RemoveMeasurement(shape.Entity as Measurement);
                        break;
                    case ObjectType.PlateImage:
                    case ObjectType.PlateScan:
                    case ObjectType.CScanPlaceholder:
                        plateController.RemovePlate(shape.Entity as PlateInfo);
                        break;
                    case ObjectType.TrackImage:
                        plateController.RemoveTrack(shape.Entity as TrackInfo);
                        break;
                    case ObjectType.Group:
                        // Each member, shape or scan, is removed recursively before the group
                        // record itself is deleted.
                        foreach (IGroupable child in (shape as GroupShape).GroupedItems)
                        {
                            if (child is IShape)
                                RemoveShape(layoutController, shapeController, plateController, groupController, documentController, noteController, child as IShape);
                            else
                                RemoveScan(layoutController, shapeController, plateController, groupController, documentController, noteController, child as ScanLayoutInfo);
                        }
                        groupController.RemoveGroup(shape.Entity as Group);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Lists the host's documents by Id and ObjectType and records them unchanged, old ParentId
        /// included, for undo. Then it deletes each one.
        /// </summary>
        private void RemoveAttachments(DocumentController documentController, IShapeEntity attachmentHost)
        {
            List<ManagedDocument> documents = documentController.ListDocuments(attachmentHost.Id, attachmentHost.ObjectType);
            attachments.AddRange(documents);
            foreach (var doc in documents)
                documentController.RemoveDocument(doc);
        }

        private void RemoveNotes(NoteController noteController, IShapeEntity entity)
        {
            // This local list shadows the field of the same name, which is why the field is
            // reached through this.notes.
            List<Note> notes = noteController.ListNotes(entity.Id, entity.ObjectType);

            this.notes.AddRange(notes);
            foreach (var note in notes)
                noteController.RemoveNote(note);
        }

        /// <summary>
        /// Deletes the scan's layout record and drops the scan from the ScanManager. Then it
        /// removes any linked shape together with that shape's entity, notes and attachments.
        /// </summary>
        private void RemoveScan(LayoutController layoutController, ShapeController shapeController, PlateController plateController, GroupController groupController, DocumentController documentController, NoteController noteController, ScanLayoutInfo scanLayoutInfo)
        {
            layoutController.RemoveScanLayoutInfo(scanLayoutInfo);
            LayoutManager.Renderer.ScanManager.RemoveScanLayoutInfo(scanLayoutInfo);

            if (scanLayoutInfo.LinkedShape != null)
                RemoveShape(layoutController, shapeController, plateController, groupController, documentController, noteController, scanLayoutInfo.LinkedShape);
        }

        /// <summary>
        /// Shows a wait message and performs every removal on a thread-pool task. Only after the
        /// await does it hide the message and update targets, selection, pins and drawing. The
        /// nested controllers are disposed once the whole selection has been processed.
        /// </summary>
        protected async override void ExecuteCore()
        {
            ServiceManager.GetService<IWindowManagerService>().ShowWaitMessage("Removing", false, false, true);
            await Task.Run(() =>
            {
                // If ExecuteCore runs again after an undo, clearing first keeps records gathered
                // by the earlier run from being restored twice by the next undo.
                attachments.Clear();
                notes.Clear();

                using (ShapeController shapeController = new ShapeController())
                {
                    using (PlateController plateController = new PlateController())
                    {
                        using (GroupController groupController = new GroupController())
                        {
                            using (LayoutController layoutController = new LayoutController())
                            {
                                using (DocumentController documentController = new DocumentController())
                                {
                                    using (NoteController noteController = new NoteController())
                                    {
                                        try
                                        {
                                            foreach (ISelectable item in selection.SelectedItems)
                                            {
                                                if (item is IShape)
                                                    RemoveShape(layoutController, shapeController, plateController, groupController, documentController, noteController, item as IShape);
                                                else
                                                    RemoveScan(layoutController, shapeController, plateController, groupController, documentController, noteController, item as ScanLayoutInfo);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            throw ex;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            });
            ServiceManager.GetService<IWindowManagerService>().HideWaitMessage();

            ClearTargets();

            // The removed items are reported through the action's own selection copy before the
            // live selection is emptied.
            NotifySelectionModified(selection);
            LayoutManager.Selection.Clear();
            LayoutManager.Renderer.ShapeManager.RenumberPins();
            LayoutManager.ForceDraw();
        }

        /// <summary>
        /// Publishes the property-target and attachment-target activation events with a null
        /// target, telling subscribers that no item is active.
        /// </summary>
        private void ClearTargets()
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(new PropertyTargetActivatedEventArgs(null));
            ServiceManager.GetService<IEventAggregator>().GetEvent<AttachmentTargetActivatedEvent>().Publish(new AttachmentTargetActivatedEventArgs(null));
        }

        /// <summary>
        /// Reverses RemoveShape. It puts the shape back in the renderer, re-inserts its entity as a
        /// new record, and re-attaches the notes and attachments deleted with it. Example: an Area
        /// with entity Id 42 gets Id 0 and is added through AddArea. If the controller leaves 57 in
        /// Entity.Id, every stored note and attachment with ParentId 42 and the Area type is
        /// rewritten to 57 and added again.
        /// </summary>
        private void AddShape(LayoutController layoutController, ShapeController shapeController, PlateController plateController, GroupController groupController, DocumentController documentController, NoteController noteController, IShape item)
        {
            BaseShape shape = (BaseShape)item;
            // Read before the Id is zeroed below, because it is the key the stored notes and
            // attachments still carry. It is 0 when there is no entity, and then nothing further
            // is restored.
            int oldId = shape.Entity != null ? shape.Entity.Id : 0;

            LayoutManager.Renderer.AddShape(shape, false);

            if (shape.Entity != null)
            {
                // Zeroed so that the Add calls insert a new record. The Id read back after the
                // switch is whatever the controller leaves in Entity.Id.
                shape.Entity.Id = 0;

                switch (shape.ObjectType)
                {
                    case ObjectType.Area:
                        shapeController.AddArea(shape.Entity as Area);
                        break;
                    case ObjectType.Marker:
                    case ObjectType.PinShape:
                        shapeController.AddMarker(shape.Entity as Marker);
                        break;
                    case ObjectType.BScan:
                        shapeController.AddBScan(shape.Entity as BScan);
                        break;
                    case ObjectType.Shape:
                    case ObjectType.SightDraw:
                        shapeController.AddShape(shape.Entity as Shape);
                        break;
                    case ObjectType.Measurement:
                        shapeController.AddMeasurement(shape.Entity as Measurement);
                        break;
                    case ObjectType.PlateImage:
                    case ObjectType.PlateScan:
                    case ObjectType.CScanPlaceholder:
                        plateController.AddPlate(shape.Entity as PlateInfo);
                        break;
                    case ObjectType.TrackImage:
                        plateController.AddTrack(shape.Entity as TrackInfo);
                        break;
                    case ObjectType.Group:
                        // Members are re-added before the group record, the same order in which
                        // RemoveShape deleted them.
                        foreach (IGroupable child in (shape as GroupShape).GroupedItems)
                        {
                            if (child is IShape)
                                AddShape(layoutController, shapeController, plateController, groupController, documentController, noteController, child as IShape);
                            else
                                AddScan(layoutController, shapeController, plateController, groupController, documentController, noteController, child as ScanLayoutInfo);
                        }
                        groupController.AddGroup(shape.Entity as Group);
                        break;
                    default:
                        break;
                }

                // Runs after the entity was added, because the restored records need its new Id as
                // their parent.
                if (shape is IHasAttachments)
                    RestoreAttachments(documentController, oldId, shape.Entity.Id, shape.Entity.ObjectType);

                RestoreNotes(noteController, oldId, shape.Entity.Id, shape.Entity.ObjectType);
            }
        }

        /// <summary>
        /// Re-inserts each stored attachment whose parent matches both the old Id and the object
        /// type. The type check keeps a record of another entity kind that shares the same numeric
        /// Id from being moved. Each matched record's Id is zeroed so it is inserted as new.
        /// </summary>
        private void RestoreAttachments(DocumentController documentController, int oldId, int newId, ObjectType objectType)
        {
            foreach (ManagedDocument doc in attachments)
            {
                if (doc.ParentId == oldId && doc.ParentType == (int)objectType)
                {
                    doc.ParentId = newId;
                    doc.Id = 0;
                    documentController.AddDocument(doc);
                }
            }
        }

        /// <summary>
        /// Same matching and re-insertion as RestoreAttachments, applied to the stored notes,
        /// comparing each note's ObjectType with the given type.
        /// </summary>
        private void RestoreNotes(NoteController noteController, int oldId, int newId, ObjectType objectType)
        {
            foreach (var note in notes)
            {
                if (note.ParentId == oldId && note.ObjectType == (int)objectType)
                {
                    note.ParentId = newId;
                    note.Id = 0;

                    noteController.AddNote(note);
                }
            }
        }

        /// <summary>
        /// Reverses RemoveScan. It zeroes the scan's Id, adds its layout record, returns it to the
        /// ScanManager and re-adds any linked shape through AddShape.
        /// </summary>
        public void AddScan(LayoutController layoutController, ShapeController shapeController, PlateController plateController, GroupController groupController, DocumentController documentController, NoteController noteController, ScanLayoutInfo scanLayoutInfo)
        {
            scanLayoutInfo.Id = 0;
            layoutController.AddScanLayoutInfo(scanLayoutInfo);
            LayoutManager.Renderer.ScanManager.AddScanLayoutInfo(scanLayoutInfo);

            if (scanLayoutInfo.LinkedShape != null)
                AddShape(layoutController, shapeController, plateController, groupController, documentController, noteController, scanLayoutInfo.LinkedShape);
        }

        /// <summary>
        /// Mirrors ExecuteCore by re-adding every item of the cloned selection on a background task
        /// with one shared set of controllers. The notes and attachments lists are not cleared
        /// here, since the restore calls read from them.
        /// </summary>
        protected async override void UnExecuteCore()
        {
            ServiceManager.GetService<IWindowManagerService>().ShowWaitMessage("Restoring", false, false, true);
            await Task.Run(() =>
                {
                    using (ShapeController shapeController = new ShapeController())
                    {
                        using (PlateController plateController = new PlateController())
                        {
                            using (GroupController groupController = new GroupController())
                            {
                                using (LayoutController layoutController = new LayoutController())
                                {
                                    using (DocumentController documentController = new DocumentController())
                                    {
                                        using (NoteController noteController = new NoteController())
                                        {
                                            foreach (ISelectable item in selection.SelectedItems)
                                            {
                                                if (item is IShape)
                                                    AddShape(layoutController, shapeController, plateController, groupController, documentController, noteController, item as IShape);
                                                else
                                                    AddScan(layoutController, shapeController, plateController, groupController, documentController, noteController, item as ScanLayoutInfo);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                });
            ServiceManager.GetService<IWindowManagerService>().HideWaitMessage();

            // Z-order is written back only once every item is in the managers again, so all
            // re-added items receive their snapshot values.
            RestoreZIndexes();
            LayoutManager.Renderer.ShapeManager.RenumberPins();
            NotifySelectionModified(selection);
            LayoutManager.ForceDraw();
        }
    }
}
