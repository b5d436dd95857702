/*
 * Maps the Prefab entity to the Prefabs table, keyed on Id, with Name limited to 260 characters.
 */
using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class PrefabMap : EntityTypeConfiguration<Prefab> {
        public PrefabMap() {
            // Primary Key
            // Primary Key
            this.HasKey(t => t.Id);

            // Properties
            this.Property(t => t.Name)
                .HasMaxLength(260);

            // Table & Column Mappings
            this.ToTable("Prefabs");
            this.Property(t => t.Id).HasColumnName("Id");
            this.Property(t => t.ParentId).HasColumnName("ParentId");
            // This configures the same Name property as the length rule above. The two calls
            // combine, so Name gets both the column name and the 260 limit.
            this.Property(t => t.Name).HasColumnName("Name");
            this.Property(t => t.ListType).HasColumnName("ListType");
            this.Property(t => t.PrefabType).HasColumnName("PrefabType");
        }
    }
}
