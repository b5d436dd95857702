using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class AppointmentMap : EntityTypeConfiguration<Appointment> {
        public AppointmentMap() {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("Appointments");
        }
    }
}
