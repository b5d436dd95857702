/*
 * Script (3, 6): adds a LabelColour string column of size 20 to Areas, passing true and a null
 * default.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_3_6 : VersionUpdate
    {
        public override int ApplicationVersion => 3;

        public override int ScriptNumber => 6;

        public override void Apply()
        {
            this.AddColumn<string>("Areas", "LabelColour", true, null, 20);
            base.Apply();
        }
    }
}
