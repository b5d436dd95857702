using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class ScanLayerMap : EntityTypeConfiguration<ScanLayer> {
        public ScanLayerMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("ScanLayers");
        }
    }
}
