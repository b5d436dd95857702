/*
 * Script (2, 16): adds a ScanGroupId int column to ScanLayoutInfo, passing false and 0, then calls
 * base.Apply.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_16 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 16;

        public override void Apply()
        {
            this.AddColumn<int>("ScanLayoutInfo", "ScanGroupId", false, 0);
            base.Apply();
        }
    }
}
