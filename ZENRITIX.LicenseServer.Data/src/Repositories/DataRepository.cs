/*
 * Base class that gives every repository one static LicenseDataContext, created by the first
 * constructor and reused by all later instances. Dispose saves pending changes rather than
 * disposing the context. Only Close disposes it, which affects every repository at once.
 */
using ZENRITIX.LicenseServer.Data.Model;
using System;

namespace ZENRITIX.LicenseServer.Data.Repositories
{
    public abstract class DataRepository : IDisposable
    {
        private static LicenseDataContext context;
        public DataRepository()
        {
            if (DataRepository.context == null)
            {
                DataRepository.context = new LicenseDataContext();
            }
        }

        public LicenseDataContext Context
        {
            get
            {
                return DataRepository.context;
            }
        } 

        /// <summary>
        /// Saves pending changes in the shared context and lets any exception propagate to the
        /// caller.
        /// </summary>
        public void SaveChanges() {
            try
            {
                DataRepository.context.SaveChanges();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
        }
        public virtual void Dispose(bool _disposing)
        {
            this.SaveChanges();
        }
        public static void Close()
        {
            DataRepository.context.Dispose();
        }
    }
}
