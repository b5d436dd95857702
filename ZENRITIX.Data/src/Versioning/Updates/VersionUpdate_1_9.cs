/*
 * Script 1.9 adds nullable double threshold columns to Areas; new double?() is null, which makes T
 * double? and passes null as the default.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_1_9 : VersionUpdate
    {
        public override int ApplicationVersion
        {
            get { return 1; }
        }

        public override int ScriptNumber
        {
            get { return 9; }
        }

        public override void Apply()
        {
            AddColumn("Areas", "MinimumThreshold", true, new double? ());
            AddColumn("Areas", "MaximumThreshold", true, new double? ());
            base.Apply();
        }
    }
}
