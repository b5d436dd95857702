/*
 * Script (2, 21): inserts the boolean Parameters row param_DisableMissingAlpha under module
 * General and group Layout, defaulting to 'false', then calls base.Apply.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_21 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 21;

        public override void Apply()
        {
            this.ExecuteSQL(
@"insert into Parameters (Name, ModuleName, GroupName, DefaultValue, ParameterType)values ('param_DisableMissingAlpha','General','Layout','false','boolean')");

            base.Apply();
        }
    }
}
