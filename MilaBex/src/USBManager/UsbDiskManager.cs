/*
 * Keeps a bindable list of UsbDisk entries that can be checked and pruned by Name, carries a state
 * change together with its disk to event handlers, and gives WMI searchers a First shortcut.
 * Because the list derives from ObservableCollection, removing by name raises the same change
 * notifications as removing the object itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management;
using MilaBex.USBManager;
using NLog;
namespace MilaBex.USBManager {
    /// <summary>
    /// Collection of UsbDisk objects.
    /// </summary>
    public class UsbDiskCollection : ObservableCollection<UsbDisk> {
        public bool Contains(string name) {
            // Name comparison uses string equality, so it is exact and case-sensitive.
            return this.Any(d => d.Name == name);
        }

        public bool Remove(string name) {
            // Only the first disk with a matching name is removed; when none matches the method
            // returns false and the list is unchanged.
            var disk = this.Where(d => d.Name == name).Select(d => d).FirstOrDefault();
            return disk != null && base.Remove(disk);
        }
    }

    /// <summary>
    /// Event Args for UsbStateChanged events
    /// </summary>
    public class UsbStateChangedEventArgs : EventArgs {
        public UsbStateChangedEventArgs(UsbStateChange state, UsbDisk disk) {
            State = state;
            Disk = disk;
        }

        public UsbDisk Disk { get; private set; }

        public UsbStateChange State { get; private set; }
    }

    /// <summary>
    /// Extensions to WMI class
    /// </summary>
    public static class WmiExtensions {
        public static ManagementObject First(this ManagementObjectSearcher searcher) {
            ManagementObject obj = null;

            try {
                // Stops after the first result, so the query's order decides which object comes
                // back; an empty result or any exception from the query yields null rather than an
                // error.
                using (ManagementObjectCollection results = searcher.Get()) {
                    foreach (ManagementObject mObj in results) {
                        obj = mObj;
                        break;
                    }
                }
            } catch {
                obj = null;
            }

            return obj;
        }
    }
}
