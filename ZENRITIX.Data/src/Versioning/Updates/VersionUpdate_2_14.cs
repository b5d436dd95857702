/*
 * Script (2, 14): adds the OverrideCalculatedUnits bool column to Views, with false as both the
 * third argument and the default.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_14 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 14;

        public override void Apply()
        {
            this.AddColumn<bool>("Views",  "OverrideCalculatedUnits" , false, false);
            base.Apply();
        }
    }
}
