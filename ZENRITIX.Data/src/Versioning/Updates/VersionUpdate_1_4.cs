/*
 * Script 1.4 adds AScanId with the same nullable 100-character definition used in script 1.2, plus
 * non-null double DataWidth and DataHeight columns defaulting to 0.0.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_1_4 : VersionUpdate
    {
        public override int ApplicationVersion
        {
            get { return 1; }
        }

        public override int ScriptNumber
        {
            get { return 4; }
        }

        public override void Apply()
        {
            AddColumn("Scans", "AScanId", true, "", 100);
            AddColumn("Scans", "DataWidth", false, 0.0);
            AddColumn("Scans", "DataHeight", false, 0.0);
            
            base.Apply();
        }
    }
}
