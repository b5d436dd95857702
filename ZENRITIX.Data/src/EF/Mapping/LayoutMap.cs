using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class LayoutMap : EntityTypeConfiguration<Layout> {
        public LayoutMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("Layouts");
        }
    }
}
