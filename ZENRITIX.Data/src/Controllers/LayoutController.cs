/*
 * Reads and changes inspection layouts and the records that hang off them, through the Entities
 * context reached via the DataController base. Lookups filter by the parent's Id. Whether they end
 * in ToList, Single, SingleOrDefault or FirstOrDefault decides if a missing row throws, yields
 * null or yields an empty list. Add methods save at once. Update and Remove methods only set
 * change-tracker state, so their effect reaches the database on the next SaveChanges of the same
 * context. RemoveLayout uses both styles: direct SQL deletes that run immediately, tracked
 * removals of views, view layers and scan groups, and a closing SaveChanges that applies them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.Core;
using MoreLinq;

namespace ZENRITIX.Data.Controllers
{
    /// <summary>
    /// Holds no state of its own. Every method works on the one Entities context, so entities
    /// returned by its queries stay tracked and can be passed back to its Update and Remove methods
    /// without needing to be attached.
    /// </summary>
    public class LayoutController : DataController
    {
        public LayoutController()
        {

        }

        public List<ScanGroupLayer> ListScanGroupLayers(ScanGroup scanGroup)
        {
            // Returns every layer row whose ScanGroupId matches the group, and an empty list
            // rather than null when the group has none.
            return (from l in Entities.ScanGroupLayers
                    where l.ScanGroupId == scanGroup.Id
                    select l).ToList();
        }

        public void AddScanGroupLayer(ScanGroupLayer scanGroupLayer)
        {
            Entities.ScanGroupLayers.Add(scanGroupLayer);
            Entities.SaveChanges();
        }

        public ScanGroupLayer GetScanGroupLayer(ScanGroup scanGroup, ViewLayer viewLayer)
        {
            // Pairs a scan group layer with a view layer by comparing LayerName to the view
            // layer's GateName. SingleOrDefault yields null when nothing matches and throws if two
            // rows in the group share that name.
            return (from l in Entities.ScanGroupLayers
                    where l.ScanGroupId == scanGroup.Id && l.LayerName == viewLayer.GateName
                    select l).SingleOrDefault();
        }

        public ScanLayoutInfo GetScanLayoutInfo(ZENRITIX.Data.EF.Scan scan, Layout layout)
        {
            // Single throws when the scan is not linked to the layout, or is linked more than
            // once.
            return (from s in Entities.ScanLayoutInfoes
                    where s.ScanId == scan.Id && s.LayoutId == layout.Id
                    select s).Single();
        }

        public ScanLayoutInfo GetScanLayoutInfo(int scanId, int layoutId)
        {
            // Unlike the overload above, this one tolerates a missing link and returns null. With
            // duplicates it returns an arbitrary row, since no ordering is applied.
            return (from s in Entities.ScanLayoutInfoes
                    where s.ScanId == scanId && s.LayoutId == layoutId
                    select s).FirstOrDefault();
        }

        public Layout GetLayout(int id)
        {
            // Single throws InvalidOperationException when no layout has this id.
            return (from l in Entities.Layouts
                    where l.Id == id
                    select l).Single();
        }

        public View GetView(int id)
        {
            return (from v in Entities.Views
                    where v.Id == id
                    select v).Single();
        }

        public View GetView(Layout layout, string name)
        {
            // Compares against the stored Name, which AddView and UpdateView overwrite with
            // ViewNameHelper.MakeSafeName output. Single throws when the layout has no view of
            // that name.
            return (from v in Entities.Views
                    where v.LayoutId == layout.Id && v.Name == name
                    select v).Single();
        }

        public ScanGroup GetScanGroup(int scanGroupId)
        {
            // Unlike GetLayout and GetView, this returns null for an unknown id instead of
            // throwing.
            return (from sg in Entities.ScanGroups
                    where sg.Id == scanGroupId
                    select sg).SingleOrDefault();
        }

        public List<Layout> ListLayouts(Inspection inspection)
        {
            return (from l in Entities.Layouts
                    where l.InspectionId == inspection.Id
                    select l).ToList();
        }

        public List<ScanLayer> ListScanLayers(Layout layout)
        {
            // Joins each scan linked to the layout with that scan's layers, so a layer appears
            // once per linking row. Everything up to Select runs as one database query. MoreLINQ's
            // DistinctBy then works in memory and keeps the first layer seen for each GateName.
            // Example: two linked scans, each with layers A and B, give four joined rows and a
            // result of two layers, carrying the ScanId of whichever scan the database returned
            // first.
            return (from scanLayoutInfo in Entities.ScanLayoutInfoes
                    join scanLayer in Entities.ScanLayers on scanLayoutInfo.ScanId equals scanLayer.ScanId
                    where scanLayoutInfo.LayoutId == layout.Id
                    select new { scanLayoutInfo, scanLayer }).Where(s => s.scanLayoutInfo.LayoutId == layout.Id).Select(x => x.scanLayer).DistinctBy(x=>x.GateName).ToList();
        }

        public List<ScanLayoutInfo> ListScanLayoutInfos(Layout layout)
        {
            // Include loads each link's Scan in the same query, so callers can read sl.Scan
            // without a further round trip.
            return (from sl in Entities.ScanLayoutInfoes.Include("Scan")
                    where sl.LayoutId == layout.Id
                    select sl).ToList();
        }

        public void AddLayout(Layout layout)
        {
            // SaveChanges here also flushes any other pending changes on the shared context, such
            // as earlier Update or Remove calls.
            Entities.Layouts.Add(layout);
            Entities.SaveChanges();
        }

        public void CheckScan(Scan scan)
        {
            Entities.Entry(scan);
        }

        public void AddScanLayoutInfo(ScanLayoutInfo scanLayoutInfo)
        {
            Entities.ScanLayoutInfoes.Add(scanLayoutInfo);
            Entities.SaveChanges();
        }

        void RemoveLayoutAttachments(Layout layout)
        {
            // A separate AttachmentController is created for this call and disposed as soon as
            // RemoveAttachments returns or throws. Attachments are selected by the layout Id
            // together with ObjectType.Layout.
            using (var attachmentController = new AttachmentController())
            {
                attachmentController.RemoveAttachments(layout.Id, ObjectType.Layout);
            }
        }

        public void RemoveLayout(Layout layout)
        {
            // Each ExecuteSqlCommand runs at once as its own statement, outside the change
            // tracker. layout.Id is bound to @p0 as a parameter rather than spliced into the SQL
            // text.
            Entities.Database.ExecuteSqlCommand("delete from Areas where LayoutId = @p0", layout.Id);
            // Tables shared by several owner kinds are filtered by both the owning id and the
            // ObjectType.Layout code, so rows with the same id that belong to other object types
            // are kept.
            Entities.Database.ExecuteSqlCommand("delete from AttributeTags where ParentId = @p0 and ParentType = @p1", layout.Id, (int)ObjectType.Layout);
            Entities.Database.ExecuteSqlCommand("delete from BScans where LayoutId = @p0", layout.Id);
            // Group is bracketed because it is a reserved word in SQL.
            Entities.Database.ExecuteSqlCommand("delete from [Group] where LayoutId = @p0", layout.Id);
            Entities.Database.ExecuteSqlCommand("delete from Markers where LayoutId = @p0", layout.Id);
            Entities.Database.ExecuteSqlCommand("delete from Measurements where LayoutId = @p0", layout.Id);
            Entities.Database.ExecuteSqlCommand("delete from Notes where ParentId = @p0 and ObjectType = @p1", layout.Id, (int)ObjectType.Layout);
            Entities.Database.ExecuteSqlCommand("delete from PatchPlates where LayoutId = @p0", layout.Id);
            Entities.Database.ExecuteSqlCommand("delete from Plates where LayoutId = @p0", layout.Id);
            Entities.Database.ExecuteSqlCommand("delete from ScanLayoutInfo where LayoutId = @p0", layout.Id);
            Entities.Database.ExecuteSqlCommand("delete from Segments where LayoutId = @p0", layout.Id);
            Entities.Database.ExecuteSqlCommand("delete from Shapes where LayoutId = @p0", layout.Id);
            Entities.Database.ExecuteSqlCommand("delete from Tracks where LayoutId = @p0", layout.Id);
            // From here the views, their view layers and the scan groups are only marked Deleted
            // in the context. They reach the database through the SaveChanges at the end.
            RemoveViews(layout);
            RemoveLayoutAttachments(layout);
            RemoveScanGroups(layout);
            // The parameter order is reversed here: @p0 is the owner type and @p1 is the layout
            // id.
            Entities.Database.ExecuteSqlCommand("delete from UserSettings where OwnerType = @p0 and OwnerId=@p1", (int)ObjectType.Layout, layout.Id);
            Entities.Database.ExecuteSqlCommand("delete from Layouts where Id = @p0", layout.Id);
            // Applies the removals queued by RemoveViews and RemoveScanGroups, plus any other
            // pending changes on the shared context.
            Entities.SaveChanges();
        }

        public void RemoveScanLayoutInfo(ScanLayoutInfo scanLayoutInfo)
        {
            // A detached instance is attached first so that Remove can mark it Deleted. The row is
            // deleted only on a later SaveChanges.
            if(Entities.Entry(scanLayoutInfo).State == System.Data.Entity.EntityState.Detached)
            {
                Entities.ScanLayoutInfoes.Attach(scanLayoutInfo);
            }
            Entities.ScanLayoutInfoes.Remove(scanLayoutInfo);
        }

        public void UpdateLayout(Layout layout)
        {
            // The entry reads its state live, so after Attach it reports Unchanged. Detached and
            // unchanged entities are then forced to Modified, which makes SaveChanges write every
            // property. An entity still in the Added state is left alone, so it is inserted rather
            // than updated. Nothing is saved here.
            var entry = Entities.Entry(layout);
            if (entry.State == System.Data.Entity.EntityState.Detached)
            {
                Entities.Layouts.Attach(layout);
            }
            if (entry.State != System.Data.Entity.EntityState.Added)
            {
                entry.State = System.Data.Entity.EntityState.Modified;
            }
        }

        public void UpdateScanLayoutInfo(ScanLayoutInfo scanLayoutInfo)
        {
            // Follows the same attach-then-mark-Modified steps as UpdateLayout. The update is
            // written only when SaveChanges next runs on the context.
            var entry = Entities.Entry(scanLayoutInfo);
            if (entry.State == System.Data.Entity.EntityState.Detached)
            {
                Entities.ScanLayoutInfoes.Attach(scanLayoutInfo);
            }
            if (entry.State != System.Data.Entity.EntityState.Added)
            {
                entry.State = System.Data.Entity.EntityState.Modified;
            }
        }

        public void AddScanGroup(ScanGroup scanGroup)
        {
            Entities.ScanGroups.Add(scanGroup);
            Entities.SaveChanges();
        }

        public List<ScanGroup> ListScanGroups(Layout layout)
        {
            return (from g in Entities.ScanGroups
                    where g.LayoutId == layout.Id
                    select g).ToList();
        }

        /// <summary>
        /// Narrows the query above to a single device. Both overloads return an empty list when
        /// nothing matches.
        /// </summary>
        public List<ScanGroup> ListScanGroups(Layout layout, int deviceId)
        {
            return (from g in Entities.ScanGroups
                    where g.LayoutId == layout.Id && g.DeviceId == deviceId
                    select g).ToList();
        }

        public void RemoveScanGroups(Layout layout)
        {
            // The listed groups come from this context and are already tracked, so RemoveScanGroup
            // only marks each one Deleted. Nothing is saved here.
            var scanGroups = ListScanGroups(layout);
            foreach (ScanGroup scanGroup in scanGroups)
            {
                RemoveScanGroup(scanGroup);
            }
        }

        public void RemoveScanGroup(ScanGroup scanGroup)
        {
            if (Entities.Entry(scanGroup).State == System.Data.Entity.EntityState.Detached)
            {
                Entities.ScanGroups.Attach(scanGroup);
            }
            Entities.ScanGroups.Remove(scanGroup);
        }

        public void UpdateScanGroup(ScanGroup scanGroup)
        {
            // Uses the same state handling as UpdateLayout: an Added group stays an insert, and
            // any other group becomes a full-row update.
            var entry = Entities.Entry(scanGroup);
            if (entry.State == System.Data.Entity.EntityState.Detached)
            {
                Entities.ScanGroups.Attach(scanGroup);
            }
            if (entry.State != System.Data.Entity.EntityState.Added)
            {
                entry.State = System.Data.Entity.EntityState.Modified;
            }
        }

        public void UpdateScanGroupLayer(ScanGroupLayer scanGroupLayer)
        {
            // Uses the same state handling as UpdateLayout, with no save.
            var entry = Entities.Entry(scanGroupLayer);
            if (entry.State == System.Data.Entity.EntityState.Detached)
            {
                Entities.ScanGroupLayers.Attach(scanGroupLayer);
            }
            if (entry.State != System.Data.Entity.EntityState.Added)
            {
                entry.State = System.Data.Entity.EntityState.Modified;
            }
        }

        public void AddView(View view)
        {
            // The name is replaced by MakeSafeName output before the insert, and the caller's
            // object keeps the changed name.
            view.Name = ViewNameHelper.MakeSafeName(view.Name);
            Entities.Views.Add(view);
            Entities.SaveChanges();
        }

        public void RemoveViews(Layout layout)
        {
            // ListViews materialises its results first, so removing views inside the loop does not
            // change a collection that is being enumerated.
            List<View> views = ListViews(layout);
            foreach (var view in views)
            {
                RemoveView(layout, view);
            }
        }

        public List<View> ListViews(Layout layout)
        {
            return (from v in Entities.Views
                    where v.LayoutId == layout.Id
                    select v).ToList();
        }

        public void RemoveView(Layout layout, View view)
        {
            if (Entities.Entry(view).State == System.Data.Entity.EntityState.Detached)
            {
                Entities.Views.Attach(view);
            }
            // The layers are marked Deleted before the view, so both are removed in the same later
            // SaveChanges.
            RemoveViewLayers(view);
            Entities.Views.Remove(view);
        }

        public void RemoveViewLayers(View view)
        {
            var viewLayers = ListViewLayers(view);
            // RemoveRange marks every listed layer Deleted in one call. An empty list changes
            // nothing.
            Entities.ViewLayers.RemoveRange(viewLayers);
        }

        public void RemoveViewLayer(View view, ScanGroup scanGroup)
        {
            // Only the first match is removed. Any further layers with the same view and scan
            // group are kept.
            var viewLayer = (from v in Entities.ViewLayers
                             where view.Id == v.ViewId && scanGroup.Id == v.ScanGroupId
                             select v).FirstOrDefault();
            if (viewLayer != null)
            {
                RemoveViewLayer(viewLayer);
            }
        }

        public void RemoveViewLayer(string dataSourceName, ScanGroup scanGroup)
        {
            // Matches dataSourceName exactly against GateName, which AddViewLayer and
            // UpdateViewLayer store after passing it through MakeSafeName.
            var viewLayer = (from v in Entities.ViewLayers
                             where v.GateName == dataSourceName && scanGroup.Id == v.ScanGroupId
                             select v).FirstOrDefault();
            if (viewLayer != null)
            {
                RemoveViewLayer(viewLayer);
            }
        }

        public void UpdateView(View view)
        {
            // The name is made safe before the state change, so the altered value is included in
            // the Modified write.
            view.Name = ViewNameHelper.MakeSafeName(view.Name);
            var entry = Entities.Entry(view);
            if (entry.State == System.Data.Entity.EntityState.Detached)
            {
                Entities.Views.Attach(view);
            }
            if (entry.State != System.Data.Entity.EntityState.Added)
            {
                entry.State = System.Data.Entity.EntityState.Modified;
            }
        }

        public ViewLayer GetViewLayer(int viewId, int scanGroupId)
        {
            // Returns the first layer for the view and scan group pair, or null when there is
            // none. With duplicates, which one is returned is not defined, since no ordering is
            // applied.
            return (from vl in Entities.ViewLayers
                    where vl.ViewId == viewId && vl.ScanGroupId == scanGroupId
                    select vl).FirstOrDefault();
        }

        public void AddViewLayer(ViewLayer viewLayer)
        {
            // The GateName is stored in its MakeSafeName form, the same form that UpdateViewLayer
            // writes.
            viewLayer.GateName = ViewNameHelper.MakeSafeName(viewLayer.GateName);
            Entities.ViewLayers.Add(viewLayer);
            Entities.SaveChanges();
        }

        void RemoveExistingViewLayer(int viewId, int scanGroupId)
        {
            // Marks every layer for the view and scan group pair as Deleted. An empty result does
            // nothing.
            var viewLayers = (from vl in Entities.ViewLayers
                              where vl.ViewId == viewId && vl.ScanGroupId == scanGroupId
                              select vl).ToList();
            foreach (var viewLayer in viewLayers)
            {
                RemoveViewLayer(viewLayer);
            }
        }

        void RemoveDuplicateViewLayer(ViewLayer viewLayer)
        {
            // Keeps the given layer and marks every other row with the same ViewId and ScanGroupId
            // as Deleted. Example: with rows 7, 9 and 12 for one pair, a call with row 9 removes 7
            // and 12.
            var viewLayers = (from vl in Entities.ViewLayers
                              where vl.ViewId == viewLayer.ViewId && vl.ScanGroupId == viewLayer.ScanGroupId
                              select vl).ToList();
            foreach (var vl in viewLayers)
            {
                if (vl.Id != viewLayer.Id)
                {
                    RemoveViewLayer(vl);
                }
            }
        }

        public List<ViewLayer> ListViewLayers(View view)
        {
            return (from l in Entities.ViewLayers
                    where l.ViewId == view.Id
                    select l).ToList();
        }

        public void RemoveViewLayer(ViewLayer viewLayer)
        {
            // The other RemoveViewLayer overloads call this one. It attaches a detached instance
            // so Remove can mark it Deleted, pending SaveChanges.
            if (Entities.Entry(viewLayer).State == System.Data.Entity.EntityState.Detached)
            {
                Entities.ViewLayers.Attach(viewLayer);
            }
            Entities.ViewLayers.Remove(viewLayer);
        }

        public void UpdateViewLayer(ViewLayer viewLayer)
        {
            // The name is made safe before the state change, as in UpdateView.
            viewLayer.GateName = ViewNameHelper.MakeSafeName(viewLayer.GateName);
            var entry = Entities.Entry(viewLayer);
            if (entry.State == System.Data.Entity.EntityState.Detached)
            {
                Entities.ViewLayers.Attach(viewLayer);
            }
            if (entry.State != System.Data.Entity.EntityState.Added)
            {
                entry.State = System.Data.Entity.EntityState.Modified;
            }
        }

        public List<ScanGroup> ListEmptyScanGroups(Layout layout)
        {
            var scanGroups = from scanGroup in Entities.ScanGroups
                             where scanGroup.LayoutId == layout.Id
                             select scanGroup;
            var emptyGroups = new List<ScanGroup>();
            // MoreLINQ's ForEach enumerates the group query, and each group then issues its own
            // Count query against Scans, so a layout with n groups costs n+1 queries. A group
            // counts as empty when no Scan row carries its Id.
            scanGroups.ForEach(scanGroup =>
                {
                    if ((from scan in Entities.Scans
                         where scan.ScanGroupId == scanGroup.Id
                         select scan).Count() == 0)
                    {
                        emptyGroups.Add(scanGroup);
                    }
                });
            return emptyGroups;
        }

        public Layout GetLayout(Inspection inspection, string name)
        {
            // Returns null when the inspection has no layout with that name, and throws if the
            // name occurs twice within one inspection.
            return (from l in Entities.Layouts
                    where l.InspectionId == inspection.Id && l.Name == name
                    select l).SingleOrDefault();
        }
    }
}
