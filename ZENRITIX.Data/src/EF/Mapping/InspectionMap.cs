using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class InspectionMap : EntityTypeConfiguration<Inspection> {
        public InspectionMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("Inspections");
        }
    }
}
