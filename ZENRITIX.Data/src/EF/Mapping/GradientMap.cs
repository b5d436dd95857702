using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class GradientMap : EntityTypeConfiguration<Gradient> {
        public GradientMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("Gradients");
        }
    }
}
