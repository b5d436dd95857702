/*
 * Serves as the base for the data controllers. Each instance owns its own context, built over a
 * DbConnection taken from the service manager or passed in. Pending changes are saved when the
 * controller is disposed, so edits that derived controllers only stage are written on Dispose.
 */
using ZENRITIX.Data.EF;
using Milabex.WPF.Services;
using System;
using System.Data.Common;

namespace ZENRITIX.Data.Controllers
{
    
    public abstract class DataController : IDisposable
    {
        public ZENRITIXDataContext Entities;
        public DataController()
        {
            DbConnection connection = ServiceManager.GetService<DbConnection>();
            Entities = new ZENRITIXDataContext(connection);
            // Only the default constructor turns off change detection, validation on save and
            // proxy creation; the constructor that takes a connection keeps the context defaults.
            Entities.Configuration.AutoDetectChangesEnabled = false;
            Entities.Configuration.ValidateOnSaveEnabled = false;
            Entities.Configuration.ProxyCreationEnabled = false;
        }

        public DataController(DbConnection connection)
        {
            Entities = new ZENRITIXDataContext(connection);
        }

        public void SaveChanges()
        {
            Entities.SaveChanges();
        }

        public void Dispose()
        {
            
            Dispose(true);
        }

        /// <summary>
        /// Saves before disposing the context. Entities is then null, so any later call that
        /// touches it throws.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            
            SaveChanges();
            Entities.Dispose();
            Entities = null;
        }
        
    }
}
