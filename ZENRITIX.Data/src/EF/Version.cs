/*
 * Records a major and minor version pair with the time it was applied.
 */
using System;

namespace ZENRITIX.Data.EF {
    [Serializable]
    public class Version {
        public int Id { get; set; }
        public int VersionMajor { get; set; }
        public int VersionMinor { get; set; }
        public DateTime Applied { get; set; }
    }
}
