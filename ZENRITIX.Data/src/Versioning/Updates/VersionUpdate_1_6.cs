/*
 * Script 1.6 adds a non-null int SampleRate column, default 0, to Scans, then records the version
 * as applied.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_1_6 : VersionUpdate
    {
        public override int ApplicationVersion
        {
            get { return 1; }
        }

        public override int ScriptNumber
        {
            get { return 6; }
        }

        public override void Apply()
        {
            AddColumn("Scans", "SampleRate", false, 0);
            base.Apply();
        }
    }
}
