/*
 * Uses the Entity Framework fluent API to map User to the Users table with Id as key. Username is
 * required with at most 30 characters, PasswordHash is required with at most 100, and Salt is
 * optional with at most 100. Each property maps to the column of the same name.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZENRITIX.Data.EF.Mapping
{
    public  class UserMap : EntityTypeConfiguration<User>
    {
        public UserMap()
        {
            // Primary Key
            this.HasKey(t => t.Id);

            // Properties
            this.Property(t => t.Username)
                .IsRequired()
                .HasMaxLength(30);

            this.Property(t => t.PasswordHash)
                .IsRequired()
                .HasMaxLength(100);

            this.Property(t => t.Salt)
                .HasMaxLength(100);

            // Table & Column Mappings
            this.ToTable("Users");
            this.Property(t => t.Id).HasColumnName("Id");
            this.Property(t => t.Username).HasColumnName("Username");
            this.Property(t => t.PasswordHash).HasColumnName("PasswordHash");
            this.Property(t => t.Salt).HasColumnName("Salt");
        }
    }
}
