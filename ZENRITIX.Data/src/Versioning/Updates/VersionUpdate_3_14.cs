/*
 * Script (3, 14): replaces the ScanLayoutInfo render columns by dropping RenderStart, RenderEnd
 * and the four X/Y columns, then adding the four X/Y columns back as int with default 0.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_3_14 : VersionUpdate
    {
        public override int ApplicationVersion => 3;

        public override int ScriptNumber => 14;

        public override void Apply()
        {
            DropColumn("ScanLayoutInfo", "RenderStart");
            DropColumn("ScanLayoutInfo", "RenderEnd");
            DropColumn("ScanLayoutInfo", "RenderStartX");
            DropColumn("ScanLayoutInfo", "RenderStartY");
            DropColumn("ScanLayoutInfo", "RenderEndX");
            DropColumn("ScanLayoutInfo", "RenderEndY");

            // Re-adding comes after every drop, so the four columns are created by these calls
            // with the type and default given here.
            this.AddColumn<int>("ScanLayoutInfo", "RenderStartX", false, 0);
            this.AddColumn<int>("ScanLayoutInfo", "RenderStartY", false, 0);
            this.AddColumn<int>("ScanLayoutInfo", "RenderEndX", false, 0);
            this.AddColumn<int>("ScanLayoutInfo", "RenderEndY", false, 0);

            base.Apply();
        }
    }
}
