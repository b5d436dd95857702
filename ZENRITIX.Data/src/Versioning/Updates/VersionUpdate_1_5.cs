/*
 * Script 1.5 creates the BScans table with non-null columns: int LayoutId, GroupId and ZIndex
 * defaulting to 0, and double StartX, StartY, EndX and EndY defaulting to 0.0; scripts 1.7 and 1.8
 * extend it.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_1_5 : VersionUpdate
    {
        public override int ApplicationVersion
        {
            get { return 1; }
        }

        public override int ScriptNumber
        {
            get { return 5; }
        }

        public override void Apply()
        {
            AddTable("BScans");
            AddColumn("BScans", "LayoutId", false, 0);
            AddColumn("BScans", "GroupId", false, 0);
            AddColumn("BScans", "StartX", false, 0.0);
            AddColumn("BScans", "StartY", false, 0.0);
            AddColumn("BScans", "EndX", false, 0.0);
            AddColumn("BScans", "EndY", false, 0.0);
            AddColumn("BScans", "ZIndex", false, 0);
            
            base.Apply();
        }
    }
}
