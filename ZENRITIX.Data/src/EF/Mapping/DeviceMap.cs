using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class DeviceMap : EntityTypeConfiguration<Device> {
        public DeviceMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("Devices");
        }
    }
}
