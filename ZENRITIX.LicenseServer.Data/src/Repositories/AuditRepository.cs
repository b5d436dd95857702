/*
 * Stores one audit entry and saves it at once through the shared context.
 */
using ZENRITIX.LicenseServer.Data.Model;

namespace ZENRITIX.LicenseServer.Data.Repositories
{
    public class AuditRepository : DataRepository
    {
        public void AddAudit(Audit _audit)
        {
            this.Context.Audit.Add(_audit);
            this.Context.SaveChanges();
        }
    }
}
