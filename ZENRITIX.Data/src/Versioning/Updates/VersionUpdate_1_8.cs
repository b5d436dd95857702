/*
 * Script 1.8 adds a nullable Notes string column capped at 4000 characters to BScans, then records
 * itself as applied.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_1_8 : VersionUpdate
    {
        public override int ApplicationVersion
        {
            get { return 1; }
        }

        public override int ScriptNumber
        {
            get { return 8; }
        }

        public override void Apply()
        {
            AddColumn("BScans", "Notes", true, "", 4000);
            base.Apply();
        }
    }
}
