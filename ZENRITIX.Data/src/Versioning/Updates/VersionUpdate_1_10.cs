/*
 * Script 1.10 adds a non-null int BufferSize column, default 0, to Scans; numeric ordering by
 * ScriptNumber runs it after 1.9.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_1_10 : VersionUpdate
    {
        public override int ApplicationVersion
        {
            get { return 1; }
        }

        public override int ScriptNumber
        {
            get { return 10; }
        }

        public override void Apply()
        {
            AddColumn("Scans", "BufferSize", false, 0);
            base.Apply();
        }
    }
}
