using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class TrackInfoMap : EntityTypeConfiguration<TrackInfo> {
        public TrackInfoMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("Tracks");
        }
    }
}
