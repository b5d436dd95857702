/*
 * Script (3, 5): inserts the boolean Parameters row param_ShowOtherScansWhenReprocessing in module
 * and group Layout with default 'false', then calls base.Apply.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_3_5 : VersionUpdate
    {
        public override int ApplicationVersion => 3;

        public override int ScriptNumber => 5;

        public override void Apply()
        {
            this.ExecuteSQL(
@"insert into Parameters (Name, ModuleName, GroupName, DefaultValue, ParameterType)values ('param_ShowOtherScansWhenReprocessing','Layout','Layout','false','boolean')");

            base.Apply();
        }
    }
}
