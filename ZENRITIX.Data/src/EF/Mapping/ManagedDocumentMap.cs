using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class ManagedDocumentMap : EntityTypeConfiguration<ManagedDocument> {
        public ManagedDocumentMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("Documents");
        }
    }
}
