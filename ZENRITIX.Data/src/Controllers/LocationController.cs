/*
 * Reads and edits a tree of Location rows whose root has a null ParentId. Adds save at once, while
 * removals and updates only change tracked state until the next SaveChanges. The GetPath overloads
 * climb from a layout through its inspection and location up to the root.
 */
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;


namespace ZENRITIX.Data.Controllers
{
    public class LocationController : DataController
    {
        public LocationController() : base()
        {

        }


        /// <summary>
        /// Single throws unless exactly one location has no parent, so the tree must have a single
        /// root.
        /// </summary>
        public Location GetRootLocation()
        {
            return Entities.Locations.Single(l => l.ParentId == null);

        }

        /// <summary>
        /// Returns null when the parent has no child of that name, and SingleOrDefault throws if
        /// two siblings share the name.
        /// </summary>
        public Location GetLocation(Location parentLocation, string name)
        {
            return Entities.Locations.SingleOrDefault(l => l.ParentId == parentLocation.Id && l.Name == name);
        }

        public List<Location> ListChildLocations(Location parentLocation)
        {
            return Entities.Locations.Where(l => l.ParentId == parentLocation.Id).OrderBy(l => l.Name).ToList();
        }

        public List<Location> ListLocations(ObjectType locationType)
        {
            return Entities.Locations.Where(l => l.Type == (int)locationType).ToList();
        }


        public void AddLocation(Location location)
        {
            Entities.Locations.Add(location);
            Entities.SaveChanges();
        }

        /// <summary>
        /// Deletes depth-first: first the location's inspections, then each child subtree, then the
        /// location itself, so nothing is removed while its dependents remain.
        /// </summary>
        public void RemoveLocation(Location location)
        {
            using (InspectionController ic = new InspectionController())
            {
                foreach (var inspection in ic.ListInspections(location))
                {
                    ic.RemoveInspection(inspection);
                }
            }

            foreach (var child in ListChildLocations(location))
            {
                RemoveLocation(child);
            }

            // Remove needs a tracked instance, so a detached one is attached first.
            if (Entities.Entry(location).State == EntityState.Detached)
            {
                Entities.Locations.Attach(location);
            }
            Entities.Locations.Remove(location);
        }

        public void UpdateLocation(Location location)
        {
            var entry = Entities.Entry(location);
            if (entry.State == EntityState.Detached)
            {
                Entities.Locations.Attach(location);
            }
            // An entry that is still Added is left alone so it is inserted rather than updated;
            // any other entry is marked Modified, which flags every property.
            if (entry.State != EntityState.Added)
            {
                entry.State = EntityState.Modified;
            }
        }

        public Location GetLocation(int locationId)
        {
            return Entities.Locations.Single(l => l.Id == locationId);
        }

        /// <summary>
        /// Each step up inserts at index 0, so the list ends root-first: layout L1 in inspection I1
        /// at Tank under root Site gives Site, Tank, I1, L1.
        /// </summary>
        public void GetPath(Layout layout, List<string> path)
        {
            path.Insert(0, layout.Name);
            using (InspectionController ic = new InspectionController())
            {
                var inspection = ic.GetInspection(layout.InspectionId);
                GetPath(inspection, path);
            }
        }

        public void GetPath(Inspection inspection, List<string> path)
        {
            path.Insert(0, inspection.Name);
            var location = GetLocation(inspection.LocationId);
            GetPath(location, path);
        }

        public void GetPath(Location location, List<string> path)
        {
            path.Insert(0, location.Name);

            // Recursion stops at the root, whose ParentId is null.
            if (location.ParentId.HasValue)
            {
                var parent = GetLocation(location.ParentId.Value);
                GetPath(parent, path);
            }
        }
    }
}
