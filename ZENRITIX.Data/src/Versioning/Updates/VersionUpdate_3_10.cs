/*
 * Script (3, 10): adds RenderStart and RenderEnd int columns to ScanLayoutInfo, defaulting to 0;
 * (3, 14) later drops both.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_3_10 : VersionUpdate
    {
        public override int ApplicationVersion => 3;

        public override int ScriptNumber => 10;

        public override void Apply()
        {
            this.AddColumn<int>("ScanLayoutInfo", "RenderStart", false, 0);
            this.AddColumn<int>("ScanLayoutInfo", "RenderEnd", false, 0);
            base.Apply();
        }
    }
}
