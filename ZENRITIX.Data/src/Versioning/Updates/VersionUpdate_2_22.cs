/*
 * Script (2, 22): inserts the boolean Parameters row param_OpenFirstView under module General and
 * group Layout, defaulting to 'false', then calls base.Apply.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_22 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 22;

        public override void Apply()
        {
            this.ExecuteSQL(
@"insert into Parameters (Name, ModuleName, GroupName, DefaultValue, ParameterType)values ('param_OpenFirstView','General','Layout','false','boolean')");

            base.Apply();
        }
    }
}
