using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class MarkerMap : EntityTypeConfiguration<Marker> {
        public MarkerMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("Markers");
        }
    }
}
