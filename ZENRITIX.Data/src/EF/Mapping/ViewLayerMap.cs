using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class ViewLayerMap : EntityTypeConfiguration<ViewLayer> {
        public ViewLayerMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("ViewLayers");
        }
    }
}
