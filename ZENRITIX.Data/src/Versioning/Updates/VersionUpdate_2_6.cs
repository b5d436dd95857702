/*
 * Script (2, 6): creates Segments, whose int columns refer to a layout, scan layout info, group,
 * plate and track, plus ZIndex and a Name of size 200, and adds PlateId to Tracks.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_6 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 6;

        public override void Apply()
        {
            AddTable("Segments");
            this.AddColumn<int>("Segments", "Id", false, 0);
            this.AddColumn<int>("Segments", "LayoutId", false, 0);
            this.AddColumn<int>("Segments", "ScanLayoutInfoId", false, 0);
            this.AddColumn<int>("Segments", "GroupId", false, 0);
            this.AddColumn<int>("Segments","PlateId", false, 0);
            this.AddColumn<int>("Segments","TrackId", false, 0);
            this.AddColumn<int>("Segments", "ZIndex", false, 0);
            this.AddColumn<string>("Segments", "Name", true, "", 200);

            // Tracks is the table created in (2, 5); PlateId is added to it after the Segments
            // columns.
            this.AddColumn<int>("Tracks", "PlateId", false, 0);
            base.Apply();
        }
    }
}
