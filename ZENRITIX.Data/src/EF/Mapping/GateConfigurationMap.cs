/*
 * Maps the GateConfiguration entity to the GateConfigurations table with Entity Framework fluent
 * configuration. Id is the key, each property goes to a column of the same name, and GateDiagram
 * is capped at 4000 characters.
 */
using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class GateConfigurationMap : EntityTypeConfiguration<GateConfiguration> {
        public GateConfigurationMap() {
            // Primary Key
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("GateConfigurations");
            this.Property(t => t.Id).HasColumnName("Id");
            this.Property(t => t.ScanId).HasColumnName("ScanId");
            this.Property(t => t.ViewId).HasColumnName("ViewId");
            this.Property(t => t.ViewLayerId).HasColumnName("ViewLayerId");
            this.Property(t => t.GateDiagram).HasColumnName("GateDiagram").HasMaxLength(4000);

        }
    }
}
