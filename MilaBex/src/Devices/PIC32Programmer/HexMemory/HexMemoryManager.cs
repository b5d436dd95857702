/*
 * Collects parsed bytes as a list of HexRegion runs and is the XML root when serialized. AddData
 * extends a run that ends exactly where the new bytes start, and otherwise opens a new run. Merge
 * sorts the runs by start and feeds them back through AddData so that touching runs fuse.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace MilaBex.Devices.PIC32Programmer.HexMemory
{
    [XmlRoot("Memory")]
    [XmlInclude(typeof(HexRegion))]
    public class HexMemoryManager
    {
        public String DeviceName;
        public String PCBName;
        [XmlArray("Regions")]
        [XmlArrayItem("Region")]
        public List<HexRegion> Regions = new List<HexRegion>();

        public HexMemoryManager()
        {

        }

        public void AddData( uint startAddress, byte[] data )
        {
            if ( Regions.Count > 0 )
            {
                foreach ( HexRegion region in Regions )
                {
                    // Only an exact end-to-start match counts: a region at 0x100 with 0x10 bytes
                    // absorbs data at 0x110, but not at 0x108 or 0x111.
                    if ( region.Start + region.Data.Length == startAddress )
                    {
                        region.Append( data );
                        return;
                    }
                }
            }
            Regions.Add(new HexRegion( startAddress, data ));
        }

        internal void Merge()
        {
            if ( Regions.Count > 1 )
            {
                // Sorting first matters because AddData only appends at a run's end, so each run
                // must be re-added after the run that precedes it.
                List<HexRegion> orderedRegions = Regions.OrderBy( o=>o.Start ).ToList<HexRegion> ();
                Regions.Clear();
                foreach ( HexRegion r in orderedRegions )
                {
                    AddData( r.Start, r.Data );
                }
            }
        }
    }
}
