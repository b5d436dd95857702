/*
 * Script 1.12 adds a non-null bool FlipRGBChannels column, default false, to both Scans and
 * ScanLayoutInfo, then records the version as applied.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_1_12 : VersionUpdate
    {
        public override int ApplicationVersion
        {
            get { return 1; }
        }

        public override int ScriptNumber
        {
            get { return 12; }
        }

        public override void Apply()
        {
            AddColumn("Scans", "FlipRGBChannels", false, false);
            AddColumn("ScanLayoutInfo", "FlipRGBChannels", false, false);
            base.Apply();
        }
    }
}
