/*
 * Reads and writes users and roles through the context shared by every repository, saving after
 * each change. Lookups by name or id use Single, so a missing or duplicated match throws
 * InvalidOperationException rather than returning null.
 */
using ZENRITIX.LicenseServer.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENRITIX.LicenseServer.Data.Repositories
{
    public class AccountRepository : DataRepository
    {
        public void ResetContext()
        {
        }
        public User GetUser(string _username)
        {
            return this.Context.Users.Single(u => u.Username == _username);
        }
        public User GetUser(int _id)
        {
            return this.Context.Users.Single(u => u.Id == _id);
        }
        public Role GetRole(string _roleName)
        {
            return this.Context.Roles.Single(r => r.Name == _roleName);
        }
        public List<User> ListUsers()
        {
            return this.Context.Users.ToList();
        }
        public void AddUser(User _user)
        {
            this.Context.Users.Add(_user);
            this.Context.SaveChanges();
        }
        public void UpdateUser(User _user)
        {
            // Marking the whole entity Modified writes every scalar column from _user, unlike the
            // other repositories, which copy chosen fields onto a tracked entity.
            this.Context.Entry(_user).State = System.Data.Entity.EntityState.Modified;
            this.Context.SaveChanges();
        }
        public List<Role> ListRoles()
        {
            return this.Context.Roles.ToList();
        }
        public List<Role> ListRoles(User _user)
        {
            // Reloads the user by id so that the Roles collection comes from the tracked entity
            // rather than from the caller's copy.
            User user = this.GetUser(_user.Id);
            return user.Roles;
        }
        /// <summary>
        /// A _userId of 0 checks a new name; otherwise the user with that id is excluded, so user 5
        /// keeping its own name gives false.
        /// </summary>
        public bool UserExists(string _username, int _userId = 0)
        {
            if (_userId == 0)
            {
                return this.Context.Users.Count(u => u.Username == _username) > 0;
            }
            else
            {
                return this.Context.Users.Count(u => u.Username == _username && u.Id != _userId) > 0;
            }
        }
    }
}
