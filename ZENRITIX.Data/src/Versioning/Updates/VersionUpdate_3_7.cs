/*
 * Script (3, 7): adds a Name string column of size 200 to BScans, passing true and a null default.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_3_7 : VersionUpdate
    {
        public override int ApplicationVersion => 3;

        public override int ScriptNumber => 7;

        public override void Apply()
        {
            this.AddColumn<string>("BScans",  "Name" , true, null, 200);
            base.Apply();
        }
    }
}
