/*
 * Manages prefabs, which form a tree through ParentId and are split by ListType into categories
 * and criteria lists. The listing methods return results ordered by name. RemovePrefab deletes a
 * whole subtree. AddPrefab saves at once, while update and remove leave the save to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Milabex.WPF;
using Milabex.WPF.Services;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using System.Data.Entity;

namespace ZENRITIX.Data.Controllers
{
    public class PrefabController : DataController
    {
        public PrefabController() : base()
        {
        }

        public Prefab GetPrefab(Int32 id)
        {
            return Entities.Prefabs.Single(prefab => prefab.Id == id);
        }

        public Prefab GetPrefab(String name)
        {
            // Single throws if no prefab, or several, share this name.
            return Entities.Prefabs.Single(prefab => prefab.Name == name);
        }

        public List<Prefab> ListChildPrefabs(Int32 categoryId)
        {
            return Entities.Prefabs.Where(l => l.ParentId == categoryId).OrderBy(l => l.Name).ToList();
        }

        /// <summary>
        /// Without an id, this returns every criteria list whatever its parent.
        /// </summary>
        public List<Prefab> ListChildPrefabs()
        {
            return Entities.Prefabs.Where(l => l.ListType == (int)PrefabListType.CriteriaList).OrderBy(l => l.Name).ToList();
        }

        public List<Prefab> ListCategories()
        {
            return Entities.Prefabs.Where(l => l.ListType == (int)PrefabListType.Category).OrderBy(l => l.Name).ToList();
        }

        public void RemovePrefab(Prefab prefab)
        {
            // This DbSet query reads from the database, so children that were added but not yet
            // saved are not found.
            var childPrefabs = this.ListChildPrefabs(prefab.Id);
            foreach (Prefab childPrefab in childPrefabs)
            {
                // The recursion reaches grandchildren first, so each subtree is marked deleted
                // from the leaves up before its parent.
                RemovePrefab(childPrefab);
            }
            if (Entities.Entry(prefab).State == EntityState.Detached)
            {
                Entities.Prefabs.Attach(prefab);
            }
            Entities.Prefabs.Remove(prefab);
        }

        public void AddPrefab(Prefab prefab)
        {
            Entities.Prefabs.Add(prefab);
            this.SaveChanges();
        }

        public void UpdatePrefab(Prefab prefab)
        {
            System.Data.Entity.Infrastructure.DbEntityEntry entry = Entities.Entry(prefab);
            if (entry.State == EntityState.Detached)
            {
                Entities.Prefabs.Attach(prefab);
            }
            if (entry.State != EntityState.Added)
            {
                entry.State = System.Data.Entity.EntityState.Modified;
            }
        }
    }
}
