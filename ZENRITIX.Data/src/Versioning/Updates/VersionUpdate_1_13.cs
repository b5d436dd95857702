/*
 * Script 1.13 adds SegmentCount (default 1) and SegmentIndex (default 0) as non-null int columns
 * on Scans, then records itself as applied.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_1_13 : VersionUpdate
    {
        public override int ApplicationVersion
        {
            get { return 1; }
        }

        public override int ScriptNumber
        {
            get { return 13; }
        }

        public override void Apply()
        {   //segment support
            AddColumn("Scans", "SegmentCount", false, 1);
            AddColumn("Scans", "SegmentIndex", false, 0);
            base.Apply();
        }
    }
}
