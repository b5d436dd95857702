using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class AreaMap : EntityTypeConfiguration<Area> {
        public AreaMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("Areas");
            this.Property(t => t.LabelColor).HasColumnName("LabelColour").HasMaxLength(20);
        }
    }
}
