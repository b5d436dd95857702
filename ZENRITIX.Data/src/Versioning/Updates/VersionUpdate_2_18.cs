/*
 * Script (2, 18): inserts the boolean Parameters row param_EnableExtendedZoom in module and group
 * Layout, with default text 'false', then calls base.Apply.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_18 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 18;

        public override void Apply()
        {
            this.ExecuteSQL(
@"insert into Parameters (Name, ModuleName, GroupName, DefaultValue, ParameterType)values ('param_EnableExtendedZoom','Layout','Layout','false','boolean')");

            base.Apply();
        }
    }
}
