/*
 * Maps the PatchPlate entity to the PatchPlates table, keyed on Id. Every property goes to a
 * column with its own name. No length or other facets are set, so column types follow the
 * conventions for each property's type.
 */
using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class PatchPlateMap : EntityTypeConfiguration<PatchPlate> {
        public PatchPlateMap() {
            // Primary Key
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("PatchPlates");

            // Because each column name is given as a string, renaming a property keeps its old
            // column. Without these calls, the conventions would follow the new property name.
            this.Property(t => t.Id).HasColumnName("Id");
            this.Property(t => t.LayoutId).HasColumnName("LayoutId");
            this.Property(t => t.GroupId).HasColumnName("GroupId");
            this.Property(t => t.PatchPlateType).HasColumnName("PatchPlateType");
            this.Property(t => t.PositionX).HasColumnName("PositionX");
            this.Property(t => t.PositionY).HasColumnName("PositionY");
            this.Property(t => t.Rotation).HasColumnName("Rotation");
            this.Property(t => t.Width).HasColumnName("Width");
            this.Property(t => t.Height).HasColumnName("Height");
            this.Property(t => t.CornerRadius).HasColumnName("CornerRadius");
            this.Property(t => t.ArcRadius).HasColumnName("ArcRadius");
            this.Property(t => t.Thickness).HasColumnName("Thickness");
            this.Property(t => t.ZIndex).HasColumnName("ZIndex");
            
        }
    }
}
