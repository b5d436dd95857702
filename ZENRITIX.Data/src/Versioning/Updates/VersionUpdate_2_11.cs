/*
 * Script (2, 11): creates ScanGroups with layout, device, name, session index and a LayerNames
 * string of size 500, then links Scans to it through a new column.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_11 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 11;

        public override void Apply()
        {
            AddTable("ScanGroups");
            this.AddColumn<int>("ScanGroups", "LayoutId", false, 0);
            this.AddColumn<int>("ScanGroups", "DeviceId", false, 0);
            this.AddColumn<string>("ScanGroups", "Name", false, "", 200);
            this.AddColumn<int>("ScanGroups", "SessionIndex", false, 0);
            this.AddColumn<string>("ScanGroups", "LayerNames", false, "", 500);

            // This column goes on the existing Scans table rather than on ScanGroups, so it needs
            // no AddTable call.
            this.AddColumn<int>("Scans", "ScanGroupId", false, 0);

            base.Apply();
        }
    }
}
