/*
 * Maps the Version entity to the Version table with Id as primary key, and maps VersionMajor,
 * VersionMinor and Applied each to the column of the same name. No length or required rules are
 * set.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZENRITIX.Data.EF.Mapping
{
    public class VersionMap : EntityTypeConfiguration<Version>
    {
        public VersionMap()
        {
            // Primary Key
            this.HasKey(t => t.Id);

            // Table & Column Mappings
            this.ToTable("Version");
            this.Property(t => t.Id).HasColumnName("Id");
            this.Property(t => t.VersionMajor).HasColumnName("VersionMajor");
            this.Property(t => t.VersionMinor).HasColumnName("VersionMinor");
            this.Property(t => t.Applied).HasColumnName("Applied");
        }
    }
}
