using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class DocumentFolderMap : EntityTypeConfiguration<DocumentFolder> {
        public DocumentFolderMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("DocumentFolders");
        }
    }
}
