using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class BScanMap : EntityTypeConfiguration<BScan> {
        public BScanMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("BScans");
        }
    }
}
