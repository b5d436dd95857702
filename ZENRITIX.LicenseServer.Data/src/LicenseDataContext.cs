/*
 * Entity Framework context bound to the "LiveLicenseDatabase" connection string, with one set per
 * license-server table. The constructor turns off the database initializer, so EF never creates or
 * migrates the schema, and opens the connection straight away. RollBack discards pending tracked
 * changes: modified entries get their original values back, added entries are detached, and
 * deleted entries become unchanged.
 */
using ZENRITIX.LicenseServer.Data.Model;
using System.Configuration;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;

namespace ZENRITIX.LicenseServer.Data
{
    public class LicenseDataContext : DbContext
    {
        public LicenseDataContext()
            : base(ConfigurationManager.ConnectionStrings["LiveLicenseDatabase"].ConnectionString)
        {
            Database.SetInitializer<LicenseDataContext>(null);
            Database.Connection.Open();

            RollBack();
        }

        public DbSet<License> Licenses { get; set; }

        public DbSet<LicensedModule> LicensedModules { get; set; }

        public DbSet<Module> Modules { get; set; }

        public DbSet<Product> Products { get; set; }

        public DbSet<LicenseType> LicenseTypes { get; set; }

        public DbSet<User> Users { get; set; }

        public DbSet<Role> Roles
        {
            get;
            set;
        }

        public DbSet<Client> Clients { get; set; }

        public DbSet<Distributor> Distributors { get; set; }

        public DbSet<Audit> Audit { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            // With cascade delete off, deleting a Product that still has Modules is rejected by
            // the database rather than removing those modules.
            modelBuilder.Entity<Module>().HasRequired<Product>(r => r.Product).WithMany().WillCascadeOnDelete(false);
        }

        public void RollBack()
        {
            // The entries are copied to a list first, so changing their states below does not
            // disturb enumeration of the change tracker.
            var entries = ChangeTracker.Entries().Where(x => x.State != EntityState.Unchanged).ToList();

            // Revert modified 
            foreach (var entry in entries.Where(x => x.State == EntityState.Modified))
            {
                // The original values are copied back before the entry is marked Unchanged,
                // because changing the state alone would leave the edited values in the entity.
                entry.CurrentValues.SetValues(entry.OriginalValues);
                entry.State = EntityState.Unchanged;
            }
            // Revert added
            foreach (var entry in entries.Where(x => x.State == EntityState.Added))
                entry.State = EntityState.Detached;

            // Revert deleted
            foreach (var entry in entries.Where(x => x.State == EntityState.Deleted))
            {
                entry.State = EntityState.Unchanged;
            }
        }
    }
}
