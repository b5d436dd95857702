/*
 * Script (3, 4): adds the ImportedLayer bool column to ScanGroupLayers, with false as both the
 * third argument and the default.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_3_4 : VersionUpdate
    {
        public override int ApplicationVersion => 3;

        public override int ScriptNumber => 4;

        public override void Apply()
        {
            this.AddColumn<bool>("ScanGroupLayers", "ImportedLayer", false, false);
            base.Apply();
        }
    }
}
