/*
 * Script (2, 9): adds a CalibrationId string column of size 50 to Scans, passing true and a null
 * default.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_9 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 9;

        public override void Apply()
        {
            this.AddColumn<string>("Scans",  "CalibrationId" , true, null, 50);
            base.Apply();
        }
    }
}
