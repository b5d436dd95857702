/*
 * Script (2, 15): inserts a Parameters row named param_RootImportFolder, in module General and
 * group Import, of type string with an empty default.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_15 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 15;

        public override void Apply()
        {
            this.ExecuteSQL(
@"insert into Parameters (Name, ModuleName, GroupName, DefaultValue, ParameterType)values ('param_RootImportFolder','General','Import','','string')");
            base.Apply();
        }
    }
}
