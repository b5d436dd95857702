/*
 * Maps ScanGroup to the ScanGroups table, keyed on Id, and caps Name at 200 and LayerNames at 500
 * characters.
 */
using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class ScanGroupMap : EntityTypeConfiguration<ScanGroup> {
        public ScanGroupMap() {
            // Table & Column Mappings
            this.ToTable("ScanGroups");
            // Primary Key
            // Primary Key
            this.HasKey(t => t.Id);

            // Id gets no explicit column name, so its column comes from the naming convention,
            // which uses the property name.
            this.Property(t => t.LayoutId).HasColumnName("LayoutId");
            this.Property(t => t.DeviceId).HasColumnName("DeviceId");
            this.Property(t => t.Name).HasColumnName("Name").HasMaxLength(200);
            this.Property(t => t.SessionIndex).HasColumnName("SessionIndex");
            this.Property(t => t.LayerNames).HasColumnName("LayerNames").HasMaxLength(500);            
        }
    }
}
