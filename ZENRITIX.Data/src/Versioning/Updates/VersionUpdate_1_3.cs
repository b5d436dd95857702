/*
 * Script 1.3 has an empty Apply that skips base.Apply, so it makes no change and writes no version
 * row.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_1_3 : VersionUpdate
    {
        public override int ApplicationVersion
        {
            get { return 1; }
        }

        public override int ScriptNumber
        {
            get { return 3; }
        }

        public override void Apply()
        {
            //nothing to do.
        }
    }
}
