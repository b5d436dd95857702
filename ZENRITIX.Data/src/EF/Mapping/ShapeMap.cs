using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class ShapeMap : EntityTypeConfiguration<Shape> {
        public ShapeMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("Shapes");
            this.Property(t => t.FillColor).HasColumnName("FillColour").HasMaxLength(20);
            this.Property(t => t.StrokeColor).HasColumnName("StrokeColour").HasMaxLength(20);
        }
    }
}
