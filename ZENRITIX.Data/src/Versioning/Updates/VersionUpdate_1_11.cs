/*
 * Script 1.11 adds two non-null double filter cutoff columns to Scans, defaulting the high-pass
 * value to 0.0 and the low-pass value to 25000.0, then records itself.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_1_11 : VersionUpdate
    {
        public override int ApplicationVersion
        {
            get { return 1; }
        }

        public override int ScriptNumber
        {
            get { return 11; }
        }

        public override void Apply()
        {
            AddColumn("Scans", "HighPassFilterCutoff", false, 0.0);
            AddColumn("Scans", "LowPassFilterCutoff", false, 25000.0);
            base.Apply();
        }
    }
}
