/*
 * Treats two scan layers as equal whenever their GateName matches, two null names included, and
 * hashes in step with that.
 */
using System.Collections.Generic;
using ZENRITIX.Data.EF;

namespace ZENRITIX.Data.Controllers
{
    public class ScanLayerGateComparer : IEqualityComparer<ScanLayer>
    {
        public bool Equals(ScanLayer x, ScanLayer y)
        {
            return x.GateName == y.GateName;
        }

        public int GetHashCode(ScanLayer scanLayer)
        {
            return scanLayer.GateName == null ? 0 : scanLayer.GateName.GetHashCode();
        }
    }
}
