using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class ScanLayoutInfoMap : EntityTypeConfiguration<ScanLayoutInfo> {
        public ScanLayoutInfoMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("ScanLayoutInfo");
            this.HasRequired(t => t.Scan).WithMany().HasForeignKey(t => t.ScanId);
        }
    }
}
