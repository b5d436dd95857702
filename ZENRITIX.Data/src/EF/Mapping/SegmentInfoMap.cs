/*
 * Maps the SegmentInfo entity to a table named Segments, keyed on Id. Its columns hold the ids
 * that link a segment to a layout, a ScanLayoutInfo, a group, a plate and a track, plus its
 * z-order and name.
 */
using System.Data.Entity.ModelConfiguration;

namespace ZENRITIX.Data.EF.Mapping {
    public class SegmentInfoMap : EntityTypeConfiguration<SegmentInfo> {
        public SegmentInfoMap() {
            // Table & Column Mappings
            this.ToTable("Segments");
            // Primary Key
            // Primary Key
            this.HasKey(t => t.Id);

            this.Property(t => t.Id).HasColumnName("Id");
            this.Property(t => t.LayoutId).HasColumnName("LayoutId");
            this.Property(t => t.ScanLayoutInfoId).HasColumnName("ScanLayoutInfoId");
            this.Property(t => t.GroupId).HasColumnName("GroupId");
            this.Property(t => t.PlateId).HasColumnName("PlateId");
            this.Property(t => t.TrackId).HasColumnName("TrackId");
            this.Property(t => t.ZIndex).HasColumnName("ZIndex");
            // Name has no length limit set, unlike the Name columns in the other maps.
            this.Property(t => t.Name).HasColumnName("Name");
        }
    }
}
