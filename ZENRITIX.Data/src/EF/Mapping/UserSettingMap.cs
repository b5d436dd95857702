/*
 * Maps UserSetting to the UserSettings table with Id as key, each property going to the column of
 * the same name. Name is required with at most 100 characters and Value is required with at most
 * 4000, so the string forms that ConfigurationController writes must fit those limits and must not
 * be null.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZENRITIX.Data.EF.Mapping
{
    public class UserSettingMap : EntityTypeConfiguration<UserSetting>
    {
        public UserSettingMap()
        {
            // Primary Key
            this.HasKey(t => t.Id);

            // Properties
            this.Property(t => t.Name)
                .IsRequired()
                .HasMaxLength(100);

            this.Property(t => t.Value)
                .IsRequired()
                .HasMaxLength(4000);

            // Table & Column Mappings
            this.ToTable("UserSettings");
            this.Property(t => t.Id).HasColumnName("Id");
            this.Property(t => t.OwnerId).HasColumnName("OwnerId");
            this.Property(t => t.OwnerType).HasColumnName("OwnerType");
            this.Property(t => t.Name).HasColumnName("Name");
            this.Property(t => t.Value).HasColumnName("Value");
            this.Property(t => t.UserId).HasColumnName("UserId");
        }
    }
}
