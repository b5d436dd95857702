using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class AttachmentMap : EntityTypeConfiguration<Attachment> {
        public AttachmentMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("Attachments");
        }
    }
}
