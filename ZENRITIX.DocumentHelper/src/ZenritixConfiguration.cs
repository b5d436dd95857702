/*
 * Registers SqlCeProviderServices as the Entity Framework provider for the SQL Server Compact 4.0
 * invariant name; Main installs this configuration at startup.
 */
using System.Data.Entity;
using System.Data.Entity.SqlServerCompact;
using System.Data.Entity.Core.Common;

namespace ZENRITIX.DocumentHelper
{
    public class ZenritixConfiguration : DbConfiguration
    {
        public ZenritixConfiguration()
        {
            SetProviderServices(
                "System.Data.SqlServerCe.4.0",
                SqlCeProviderServices.Instance);
        }
    }
}
