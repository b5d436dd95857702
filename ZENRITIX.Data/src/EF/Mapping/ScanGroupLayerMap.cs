using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class ScanGroupLayerMap : EntityTypeConfiguration<ScanGroupLayer> {
        public ScanGroupLayerMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("ScanGroupLayers");
        }
    }
}
