using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class PlateInfoMap : EntityTypeConfiguration<PlateInfo> {
        public PlateInfoMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("Plates");
            this.Property(t => t.RectangularPlateNum).HasColumnName("RectangularPlateColumn");
        }
    }
}
