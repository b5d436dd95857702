/*
 * Handles three kinds of layout geometry: segments, tracks and plates. Each kind is stored in its
 * own entity set and tied to a layout by LayoutId. All three kinds share the same list, add, get,
 * remove and update methods. Add writes through Entities.SaveChanges at once, remove and update
 * only change the tracked entity state, and get throws unless exactly one row has the id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Milabex.WPF;
using Milabex.WPF.Services;
using ZENRITIX.Data.EF;
using System.Data.Entity;

namespace ZENRITIX.Data.Controllers
{
    public class PlateController : DataController
    {
        public PlateController()
            : base()
        {
        }

        public List<SegmentInfo> ListSegments(Layout layout)
        {
            // Each list call runs one query filtered on the layout id and reads it in full, so the
            // result is a snapshot.
            return Entities.Segments.Where(t => t.LayoutId == layout.Id).ToList();
        }

        public List<TrackInfo> ListTracks(Layout layout)
        {
            return Entities.Tracks.Where(t => t.LayoutId == layout.Id).ToList();
        }

        public List<PlateInfo> ListPlates(Layout layout)
        {
            return Entities.Plates.Where(p => p.LayoutId == layout.Id).ToList();
        }

        public void AddSegment(SegmentInfo segment)
        {
            Entities.Segments.Add(segment);
            Entities.SaveChanges();
        }
        public void AddTrack(TrackInfo track)
        {
            Entities.Tracks.Add(track);
            Entities.SaveChanges();
        }
        public void AddPlate(PlateInfo plate)
        {
            Entities.Plates.Add(plate);
            Entities.SaveChanges();
        }

        public SegmentInfo GetSegment(int id)
        {
            // Single throws when no segment, or more than one, has this id.
            return Entities.Segments.Single(t => t.Id == id);
        }
        public TrackInfo GetTrack(int id)
        {
            return Entities.Tracks.Single(t => t.Id == id);
        }
        public PlateInfo GetPlate(int id)
        {
            return Entities.Plates.Single(t => t.Id == id);
        }

        public void RemoveSegment(SegmentInfo segment)
        {
            // Remove needs a tracked entity, so a detached segment is attached before it is marked
            // deleted; the deletion is written only at the next save.
            if (Entities.Entry(segment).State == EntityState.Detached)
            {
                Entities.Segments.Attach(segment);
            }
            Entities.Segments.Remove(segment);
        }
        public void RemoveTrack(TrackInfo track)
        {
            if (Entities.Entry(track).State == EntityState.Detached)
            {
                Entities.Tracks.Attach(track);
            }
            Entities.Tracks.Remove(track);
        }
        public void RemovePlate(PlateInfo plate)
        {
            if (Entities.Entry(plate).State == EntityState.Detached)
            {
                Entities.Plates.Attach(plate);
            }
            Entities.Plates.Remove(plate);
        }

        public void UpdateSegment(SegmentInfo segment)
        {
            // The entry is taken before Attach but reads the live state, so after attaching it
            // reports Unchanged.
            System.Data.Entity.Infrastructure.DbEntityEntry entry = Entities.Entry(segment);
            if (entry.State == EntityState.Detached)
            {
                Entities.Segments.Attach(segment);
            }
            // Forcing Modified writes every column on save; an Added segment keeps its state so it
            // is inserted, not updated.
            if (entry.State != EntityState.Added)
            {
                entry.State = System.Data.Entity.EntityState.Modified;
            }
        }
        public void UpdateTrack(TrackInfo track)
        {
            System.Data.Entity.Infrastructure.DbEntityEntry entry = Entities.Entry(track);
            if (entry.State == EntityState.Detached)
            {
                Entities.Tracks.Attach(track);
            }
            if (entry.State != EntityState.Added)
            {
                entry.State = System.Data.Entity.EntityState.Modified;
            }
        }
        public void UpdatePlate(PlateInfo plate)
        {
            System.Data.Entity.Infrastructure.DbEntityEntry entry = Entities.Entry(plate);
            if (entry.State == EntityState.Detached)
            {
                Entities.Plates.Attach(plate);
            }
            // As with segments, an Added plate is left as it is.
            if (entry.State != EntityState.Added)
            {
                entry.State = System.Data.Entity.EntityState.Modified;
            }
        }
    }
}
