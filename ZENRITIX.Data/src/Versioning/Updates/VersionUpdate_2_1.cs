/*
 * Script (2, 1): adds a Notes string column of size 1000 to Documents, passing true and an empty
 * default, then calls base.Apply.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_1 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 1;

        public override void Apply()
        {
            this.AddColumn<string>("Documents","Notes", true, "", 1000);
            base.Apply();
        }
    }
}
