using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MilaBex.USBManager
{
    public enum UsbStateChange
    {
        Added,
        Removed
    }

    public delegate void UsbStateChangedEventHandler(UsbStateChangedEventArgs e);

    /// <summary>
    /// A removable disk: its root (Name) and space.
    /// </summary>
    public class UsbDisk
    {
        public UsbDisk(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public string Volume { get; set; }
        public ulong FreeSpace { get; set; }
        public ulong Size { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Lists the removable disks that are ready (from DriveInfo, as WMI is not there on every
    /// platform) and raises StateChanged when one comes or goes, checked each time the list is
    /// read.
    /// </summary>
    public class UsbManager
    {
        private List<string> known = new List<string>();

        public event UsbStateChangedEventHandler StateChanged;

        public UsbDiskCollection GetAvailableDisks()
        {
            var disks = new UsbDiskCollection();
            foreach (var drive in DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Removable && d.IsReady))
                disks.Add(new UsbDisk(drive.RootDirectory.FullName)
                {
                    Volume = drive.VolumeLabel,
                    FreeSpace = (ulong)drive.AvailableFreeSpace,
                    Size = (ulong)drive.TotalSize
                });

            var names = disks.Select(d => d.Name).ToList();
            var handler = StateChanged;
            if (handler != null)
            {
                foreach (var disk in disks.Where(d => !known.Contains(d.Name)))
                    handler(new UsbStateChangedEventArgs(UsbStateChange.Added, disk));
                foreach (var name in known.Where(n => !names.Contains(n)))
                    handler(new UsbStateChangedEventArgs(UsbStateChange.Removed, new UsbDisk(name)));
            }
            known = names;
            return disks;
        }
    }
}
