using ZENRITIX.Data.EF;
using System.Collections.Generic;

namespace ZENRITIX.Data.Model
{
    public class ScanLayerComparer : IEqualityComparer<ScanLayer>
    {
        public bool Equals(ScanLayer x, ScanLayer y)
        {
            return x.GateName == y.GateName;
        }

        // If Equals() returns true for a pair of objects,
        // GetHashCode must return the same value for these objects.

        public int GetHashCode(ScanLayer obj)
        {
            return obj.GateName == null ? 0 : obj.GateName.GetHashCode();
        }
    }
}
