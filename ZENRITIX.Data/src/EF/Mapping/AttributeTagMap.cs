using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class AttributeTagMap : EntityTypeConfiguration<AttributeTag> {
        public AttributeTagMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("AttributeTags");
            this.Property(t => t.ParentID).HasColumnName("ParentId");
        }
    }
}
