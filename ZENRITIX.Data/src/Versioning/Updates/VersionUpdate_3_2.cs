/*
 * Script (3, 2): adds a ScanId int column, passing false and 0, to the GateConfigurations table
 * created in (3, 1).
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_3_2 : VersionUpdate
    {
        public override int ApplicationVersion => 3;

        public override int ScriptNumber => 2;

        public override void Apply()
        {
            this.AddColumn<int>("GateConfigurations", "ScanId", false, 0);
            base.Apply();
        }
    }
}
