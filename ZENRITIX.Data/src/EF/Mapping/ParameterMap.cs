using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class ParameterMap : EntityTypeConfiguration<Parameter> {
        public ParameterMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("Parameters");
        }
    }
}
