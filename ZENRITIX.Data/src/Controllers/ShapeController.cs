/*
 * Stores the drawing items of a layout: shapes, areas, b-scans, markers, measurements and
 * modifications. Each kind has add, remove and update methods, and list queries work by layout or
 * by scan. Add methods save at once, while remove and update methods only change tracked state in
 * the shared Entities context, so a later SaveChanges must commit them. RemoveViewShapes clears
 * all six kinds for one layout and view and returns what it marked as IShapeEntity items.
 */
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace ZENRITIX.Data.Controllers
{
    public class ShapeController : DataController
    {
        public ShapeController() : base()
        {

        }

        /// <summary>
        /// Each add saves immediately, so any other pending changes in the context are committed
        /// together with it.
        /// </summary>
        public void AddShape(Shape shape)
        {
            Entities.Shapes.Add(shape);
            Entities.SaveChanges();
        }

        public void AddModification(Modification modification)
        {
            Entities.Modifications.Add(modification);
            Entities.SaveChanges();
        }

        public void AddMarker(Marker marker)
        {
            Entities.Markers.Add(marker);
            Entities.SaveChanges();
        }

        public void AddMeasurement(Measurement measurement)
        {
            Entities.Measurements.Add(measurement);
            Entities.SaveChanges();
        }

        public void AddArea(Area area)
        {
            Entities.Areas.Add(area);
            Entities.SaveChanges();
        }

        /// <summary>
        /// If SaveChanges fails, the b-scan is detached so it does not stay Added in the context
        /// and get inserted again by the next SaveChanges on this context. The exception is then
        /// rethrown unchanged.
        /// </summary>
        public void AddBScan(BScan bscan)
        {
            Entities.BScans.Add(bscan);
            try {
                Entities.SaveChanges();
            }
            catch {
                Entities.Entry(bscan).State = EntityState.Detached;
                throw;
            }
        }


        /// <summary>
        /// Deletion is only marked here, and the rows are deleted when SaveChanges runs.
        /// </summary>
        public List<IShapeEntity> RemoveViewShapes(Layout layout, View view)
        {
            var removedShapes = new List<IShapeEntity>();
            // The query is enumerated twice, once by AddRange and once by RemoveRange. The context
            // resolves both runs to the same tracked instances, so the returned list holds the
            // entities now marked Deleted.
            var shapesToDelete = Entities.Shapes.Where(s => s.LayoutId == layout.Id && s.ViewId == view.Id);
            removedShapes.AddRange(shapesToDelete);

            Entities.Shapes.RemoveRange(shapesToDelete);
            // Areas, b-scans, markers, measurements and modifications follow the same query,
            // collect and remove steps.
            var areasToDelete = Entities.Areas.Where(s => s.LayoutId == layout.Id && s.ViewId == view.Id);
            removedShapes.AddRange(areasToDelete);
            Entities.Areas.RemoveRange(areasToDelete);

            var bscansToDelete = Entities.BScans.Where(s => s.LayoutId == layout.Id && s.ViewId == view.Id);
            removedShapes.AddRange(bscansToDelete);
            Entities.BScans.RemoveRange(bscansToDelete);
            var markersToDelete = Entities.Markers.Where(s => s.LayoutId == layout.Id && s.ViewId == view.Id);
            removedShapes.AddRange(markersToDelete);
            Entities.Markers.RemoveRange(markersToDelete);
            var measurementsToDelete = Entities.Measurements.Where(s => s.LayoutId == layout.Id && s.ViewId == view.Id);
            removedShapes.AddRange(measurementsToDelete);
            Entities.Measurements.RemoveRange(measurementsToDelete);
            var modificationsToDelete = Entities.Modifications.Where(s => s.LayoutId == layout.Id && s.ViewId == view.Id);
            removedShapes.AddRange(modificationsToDelete);
            Entities.Modifications.RemoveRange(modificationsToDelete);
            // The list mixes all six kinds in the order shapes, areas, b-scans, markers,
            // measurements, modifications.
            return removedShapes;
        }

        public List<Shape> ListShapes(Layout layout)
        {
            // ToList runs the query now, so later changes to the set do not alter the returned
            // list.
            return Entities.Shapes.Where(s => s.LayoutId == layout.Id).ToList<Shape>();
        }

        /// <summary>
        /// Listing by layout returns every item of that kind across all views of the layout, unlike
        /// RemoveViewShapes, which targets one view.
        /// </summary>
        public List<Marker> ListMarkers(Layout layout)
        {
            return Entities.Markers.Where(m => m.LayoutId == layout.Id).ToList<Marker>();
        }

        public List<Area> ListAreas(Layout layout)
        {
            return Entities.Areas.Where(m => m.LayoutId == layout.Id).ToList<Area>();
        }

        public List<Measurement> ListMeasurements(Layout layout)
        {
            return Entities.Measurements.Where(m => m.LayoutId == layout.Id).ToList<Measurement>();
        }

        public List<BScan> ListBScans(Layout layout)
        {
            return Entities.BScans.Where(b => b.LayoutId == layout.Id).ToList<BScan>();
        }

        /// <summary>
        /// The scan overloads filter on the scan key instead of the layout, and areas use the
        /// property ScanID.
        /// </summary>
        public List<Marker> ListMarkers(Scan scan)
        {
            return Entities.Markers.Where(m => m.ScanId == scan.Id).ToList();
        }

        public List<Area> ListAreas(Scan scan)
        {
            return Entities.Areas.Where(m => m.ScanID == scan.Id).ToList();
        }

        public List<Measurement> ListMeasurements(Scan scan)
        {
            return Entities.Measurements.Where(m => m.ScanId == scan.Id).ToList();
        }

        public List<Modification> ListModifications(Layout layout)
        {
            return Entities.Modifications.Where(m => m.LayoutId == layout.Id).ToList();
        }

        /// <summary>
        /// Remove needs a tracked entity, so a detached instance is first attached as Unchanged.
        /// The same pattern repeats in each remove method below.
        /// </summary>
        public void RemoveShape(Shape shape)
        {
            if (Entities.Entry(shape).State == EntityState.Detached)
            {
                Entities.Shapes.Attach(shape);
            }
            Entities.Shapes.Remove(shape);
        }

        public void RemoveMarker(Marker marker)
        {
            if (Entities.Entry(marker).State == EntityState.Detached)
            {
                Entities.Markers.Attach(marker);
            }
            Entities.Markers.Remove(marker);
        }

        public void RemoveArea(Area area)
        {
            if (Entities.Entry(area).State == EntityState.Detached)
            {
                Entities.Areas.Attach(area);
            }
            Entities.Areas.Remove(area);
        }

        public void RemoveMeasurement(Measurement measurement)
        {
            if (Entities.Entry(measurement).State == EntityState.Detached)
            {
                Entities.Measurements.Attach(measurement);
            }
            Entities.Measurements.Remove(measurement);
        }

        public void RemoveBScan(BScan bscan)
        {
            if (Entities.Entry(bscan).State == EntityState.Detached)
            {
                Entities.BScans.Attach(bscan);
            }
            Entities.BScans.Remove(bscan);
        }

        public void RemoveModification(Modification modification)
        {
            if (Entities.Entry(modification).State == EntityState.Detached)
            {
                Entities.Modifications.Attach(modification);
            }
            Entities.Modifications.Remove(modification);
        }

        /// <summary>
        /// Single throws when no row has this id, so callers get an exception rather than null.
        /// </summary>
        public Shape GetShape(int id)
        {
            return Entities.Shapes.Single(s => s.Id == id);
        }

        public Marker GetMarker(int id)
        {
            return Entities.Markers.Single(m => m.Id == id);
        }

        public Area GetArea(int id)
        {
            return Entities.Areas.Single(a => a.Id == id);
        }

        public Measurement GetMeasurement(int id)
        {
            return Entities.Measurements.Single(m => m.Id == id);
        }

        public BScan GetBScan(int id)
        {
            return Entities.BScans.Single(b => b.Id == id);
        }

        /// <summary>
        /// Attach sets the entry to Unchanged, and the entry reports that live state, so the second
        /// check then marks it Modified and flags every property for the update. An entry that is
        /// still Added keeps that state so it is inserted rather than updated. Each update method
        /// below follows this pattern.
        /// </summary>
        public void UpdateShape(Shape shape)
        {
            var entry = Entities.Entry(shape);
            if (entry.State == EntityState.Detached)
            {
                Entities.Shapes.Attach(shape);
            }
            if (entry.State != EntityState.Added)
            {
                entry.State = EntityState.Modified;
            }
        }

        public void UpdateMarker(Marker marker)
        {
            var entry = Entities.Entry(marker);
            if (entry.State == EntityState.Detached)
            {
                Entities.Markers.Attach(marker);
            }
            if (entry.State != EntityState.Added)
            {
                entry.State = EntityState.Modified;
            }
        }

        public void UpdateModification(Modification modification)
        {
            var entry = Entities.Entry(modification);
            if (entry.State == EntityState.Detached)
            {
                Entities.Modifications.Attach(modification);
            }
            if (entry.State != EntityState.Added)
            {
                entry.State = EntityState.Modified;
            }
        }

        public void UpdateArea(Area area)
        {
            var entry = Entities.Entry(area);
            if (entry.State == EntityState.Detached)
            {
                Entities.Areas.Attach(area);
            }
            if (entry.State != EntityState.Added)
            {
                entry.State = EntityState.Modified;
            }
        }

        public void UpdateMeasurement(Measurement measurement)
        {
            var entry = Entities.Entry(measurement);
            if (entry.State == EntityState.Detached)
            {
                Entities.Measurements.Attach(measurement);
            }
            if (entry.State != EntityState.Added)
            {
                entry.State = EntityState.Modified;
            }
        }

        public void UpdateBScan(BScan bscan)
        {
            var entry = Entities.Entry(bscan);
            if (entry.State == EntityState.Detached)
            {
                Entities.BScans.Attach(bscan);
            }
            if (entry.State != EntityState.Added)
            {
                entry.State = EntityState.Modified;
            }
        }

    }
}
