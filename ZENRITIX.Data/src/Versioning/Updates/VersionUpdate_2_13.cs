/*
 * Script (2, 13): adds a ViewId int column to Shapes, passing false and 0, then calls base.Apply.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_13 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 13;

        public override void Apply()
        {
            this.AddColumn<int>("Shapes", "ViewId", false, 0);
            base.Apply();
        }
    }
}
