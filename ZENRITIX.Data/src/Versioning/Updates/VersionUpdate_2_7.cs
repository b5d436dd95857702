/*
 * Script (2, 7): creates PatchPlates with Id, LayoutId, GroupId and a PatchPlateType, plus double
 * columns for position, width, height, corner and arc radii and thickness, all passing false and
 * 0, then calls AddColumn for Tracks.PlateId before base.Apply.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_7 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 7;

        public override void Apply()
        {
            // AddTable has to come before the PatchPlates columns that are added to it below.
            AddTable("PatchPlates");
            this.AddColumn<int>("PatchPlates", "Id", false, 0);
            this.AddColumn<int>("PatchPlates", "LayoutId", false, 0);
            this.AddColumn<int>("PatchPlates", "GroupId", false, 0);
            this.AddColumn<int>("PatchPlates", "PatchPlateType", false, 0);
            this.AddColumn<double>("PatchPlates", "PositionX", false, 0);
            this.AddColumn<double>("PatchPlates", "PositionY", false, 0);
            this.AddColumn<double>("PatchPlates", "Width", false, 0);
            this.AddColumn<double>("PatchPlates", "Height", false, 0);
            this.AddColumn<double>("PatchPlates", "CornerRadius", false, 0);
            this.AddColumn<double>("PatchPlates", "ArcRadius", false, 0);
            this.AddColumn<double>("PatchPlates", "Thickness", false, 0);

            this.AddColumn<int>("Tracks", "PlateId", false, 0);

            base.Apply();
        }
    }
}
