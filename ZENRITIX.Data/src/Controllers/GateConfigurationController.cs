/*
 * Reads and writes GateConfiguration rows in the shared Entities context, each row keyed by a
 * scan, a view and a view layer. Adding saves at once. Update and remove only change the tracked
 * state of the entity, so the caller must save later for those changes to reach the database.
 * Lists can be fetched by view or by view layer, and RemoveGateConfigurations reuses the view list
 * to delete the rows as one batch.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ZENRITIX.Data.EF;

namespace ZENRITIX.Data.Controllers
{
    public class GateConfigurationController : DataController
    {
        public GateConfigurationController() : base()
        {
        }

        public GateConfiguration GetGateConfiguration(Scan scan, View view, ViewLayer viewLayer)
        {
            // Without a layer no configuration can match, so null is returned without a query;
            // scan and view are not checked.
            if (viewLayer==null)
            {
                return null;
            }
            // SingleOrDefault gives null when no row matches and throws if two rows share the same
            // scan, view and layer ids.
            return Entities.GateConfigurations.SingleOrDefault(c => c.ScanId == scan.Id && c.ViewId == view.Id && c.ViewLayerId == viewLayer.Id);
        }

        public void AddGateConfiguration(GateConfiguration gateConfiguration)
        {
            Entities.GateConfigurations.Add(gateConfiguration);
            this.SaveChanges();
        }

        public void UpdateGateConfiguration(GateConfiguration gateConfiguration)
        {
            System.Data.Entity.Infrastructure.DbEntityEntry entry = Entities.Entry(gateConfiguration);
            if (entry.State == EntityState.Detached)
            {
                Entities.GateConfigurations.Attach(gateConfiguration);
            }
            // After Attach the entry reads Unchanged; an entity still Added keeps that state so it
            // is inserted rather than updated.
            if (entry.State != EntityState.Added)
            {
                entry.State = System.Data.Entity.EntityState.Modified;
            }
        }

        public void RemoveGateConfiguration(GateConfiguration gateConfiguration)
        {
            if (Entities.Entry(gateConfiguration).State == EntityState.Detached)
            {
                Entities.GateConfigurations.Attach(gateConfiguration);
            }
            Entities.GateConfigurations.Remove(gateConfiguration);
        }

        public void RemoveGateConfigurations(View view)
        {
            List<GateConfiguration> configurations = this.ListConfigurations(view);
            Entities.GateConfigurations.RemoveRange(configurations);
        }

        public List<GateConfiguration> ListConfigurations(ViewLayer viewLayer)
        {
            return Entities.GateConfigurations.Where(c => c.ViewLayerId == viewLayer.Id).ToList();
        }

        public List<GateConfiguration> ListConfigurations(View view)
        {
            return Entities.GateConfigurations.Where(c => c.ViewId == view.Id).ToList();
        }
    }
}
