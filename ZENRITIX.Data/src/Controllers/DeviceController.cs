/*
 * Fetches, lists, adds, updates and removes device rows through the inherited context. Only
 * AddDevice saves at once; the other writes are staged for a later SaveChanges or Dispose.
 */
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.WPF.Services;
using Milabex.Core.IO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENRITIX.Data.Controllers
{
    public class DeviceController : DataController
    {
        public DeviceController()
        {
        }

        public Device GetDevice(int deviceId)
        {
            // Single throws when no device has the id.
            return Entities.Devices.Single(d => d.Id == deviceId);
        }

        public List<Device> ListDevices()
        {
            return Entities.Devices.ToList();
        }

        public void AddDevice(Device device)
        {          
            Entities.Devices.Add(device);
            Entities.SaveChanges();
        }

        public void RemoveDevice(Device device)
        {

            // A detached device is attached first so that Remove can mark it Deleted.
            if (Entities.Entry(device).State == System.Data.Entity.EntityState.Detached)
            {
                Entities.Devices.Attach(device);
            }
            Entities.Devices.Remove(device);
        }

        public void UpdateDevice(Device device)
        {
            var entry = Entities.Entry(device);
            if (entry.State == System.Data.Entity.EntityState.Detached)
            {
                Entities.Devices.Attach(device);
            }

            // Leaves an added but unsaved device as an insert instead of turning it into an
            // update.
            if (entry.State != System.Data.Entity.EntityState.Added)
            {
                entry.State = System.Data.Entity.EntityState.Modified;
            }
        }
    }
}
