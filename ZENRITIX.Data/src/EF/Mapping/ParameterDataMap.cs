using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class ParameterDataMap : EntityTypeConfiguration<ParameterData> {
        public ParameterDataMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("ParameterData");
        }
    }
}
