/*
 * Script 1.14 repeats the 1.13 segment columns on ScanLayoutInfo: SegmentCount defaults to 1 and
 * SegmentIndex to 0, both non-null ints.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_1_14 : VersionUpdate
    {
        public override int ApplicationVersion
        {
            get { return 1; }
        }

        public override int ScriptNumber
        {
            get { return 14; }
        }

        public override void Apply()
        {   //segment support
            AddColumn("ScanLayoutInfo", "SegmentCount", false, 1);
            AddColumn("ScanLayoutInfo", "SegmentIndex", false, 0);
            base.Apply();
        }
    }
}
