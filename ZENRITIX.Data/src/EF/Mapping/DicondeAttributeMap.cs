using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class DicondeAttributeMap : EntityTypeConfiguration<DicondeAttribute> {
        public DicondeAttributeMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("DicondeAttributes");
        }
    }
}
