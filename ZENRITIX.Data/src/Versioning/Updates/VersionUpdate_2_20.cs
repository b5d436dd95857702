/*
 * Script (2, 20): adds a ViewId int column, passing false and 0, to each of Areas, BScans, Markers
 * and Measurements, the same column Shapes got in (2, 13).
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_20 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 20;

        public override void Apply()
        {
            this.AddColumn<int>("Areas", "ViewId", false, 0);
            this.AddColumn<int>("BScans", "ViewId", false, 0);
            this.AddColumn<int>("Markers", "ViewId", false, 0);
            this.AddColumn<int>("Measurements", "ViewId", false, 0);

            base.Apply();
        }
    }
}
