/*
 * Tells Entity Framework how to store the Modification entity in the Modifications table, keyed on
 * Id. Most columns share their property's name. Notes, Name and LabelColor get length limits,
 * while CustomMaskPath has no limit set here.
 */
using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class ModificationMap : EntityTypeConfiguration<Modification> {
        public ModificationMap() {
            // Primary Key
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("Modifications");
            this.Property(t => t.Id).HasColumnName("Id");
            this.Property(t => t.StartX).HasColumnName("StartX");
            this.Property(t => t.StartY).HasColumnName("StartY");
            this.Property(t => t.EndX).HasColumnName("EndX");
            this.Property(t => t.EndY).HasColumnName("EndY");
            // The columns are spelled GroupID and LayoutID, unlike the properties. The strings
            // here must match the database spelling, not the property names.
            this.Property(t => t.GroupId).HasColumnName("GroupID");
            this.Property(t => t.LayoutId).HasColumnName("LayoutID");
            this.Property(t => t.CreatedBy).HasColumnName("CreatedBy");
            this.Property(t => t.CreatedDate).HasColumnName("CreatedDate");
            this.Property(t => t.ZIndex).HasColumnName("ZIndex");
            // The property LabelColor is stored in a column spelled LabelColour, so this string
            // must keep the database spelling.
            this.Property(t => t.LabelColor).HasColumnName("LabelColour").HasMaxLength(20);
            this.Property(t => t.Notes).HasColumnName("Notes").HasMaxLength(4000);
            this.Property(t => t.Name).HasColumnName("Name").HasMaxLength(200);
            this.Property(t => t.ViewId).HasColumnName("ViewId");
            this.Property(t => t.Intensity).HasColumnName("Intensity");
            this.Property(t => t.Offset).HasColumnName("Offset");
            this.Property(t => t.MaskType).HasColumnName("MaskType");
            this.Property(t => t.ModificationType).HasColumnName("ModificationType");
            this.Property(t => t.CustomMaskPath).HasColumnName("CustomMaskPath");

        }
    }
}
