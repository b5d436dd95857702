/*
 * Script (2, 19): adds a RenderLayer int column to ScanLayoutInfo whose default is 1, not 0 like
 * most columns in these scripts.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_19 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 19;

        public override void Apply()
        {
            this.AddColumn<int>("ScanLayoutInfo", "RenderLayer", false, 1);
            base.Apply();
        }
    }
}
