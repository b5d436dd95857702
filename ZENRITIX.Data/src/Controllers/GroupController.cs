/*
 * Manages the Group entities of a layout through the shared Entities context. AddGroup saves at
 * once, while RemoveGroup and UpdateGroup only mark the tracked entity and leave the save to the
 * caller.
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
    public class GroupController : DataController
    {
        public GroupController()
            : base()
        {
        }

        public void RemoveGroup(Group group)
        {
            // Remove needs a tracked entity, so a detached group is attached first.
            if (Entities.Entry(group).State == EntityState.Detached)
            {
                Entities.Groups.Attach(group);
            }
            Entities.Groups.Remove(group);
        }

        public void AddGroup(Group group)
        {
            Entities.Groups.Add(group);
            SaveChanges();
        }

        public Group GetGroup(int id)
        {
            // Single throws when no group, or more than one, has this id.
            return Entities.Groups.Single(group => group.Id == id);
        }

        public void UpdateGroup(Group group)
        {
            System.Data.Entity.Infrastructure.DbEntityEntry entry = Entities.Entry(group);
            if (entry.State == EntityState.Detached)
            {
                Entities.Groups.Attach(group);
            }
            // Setting Modified causes every property to be written on save; an Added group is
            // skipped so it is still inserted.
            if (entry.State != EntityState.Added)
            {
                entry.State = System.Data.Entity.EntityState.Modified;
            }
        }

        public List<Group> ListGroups(Layout layout)
        {
            return Entities.Groups.Where(g => g.LayoutId == layout.Id).ToList();
        }
    }
}
