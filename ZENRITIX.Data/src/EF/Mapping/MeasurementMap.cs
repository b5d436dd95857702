using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class MeasurementMap : EntityTypeConfiguration<Measurement> {
        public MeasurementMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("Measurements");
        }
    }
}
