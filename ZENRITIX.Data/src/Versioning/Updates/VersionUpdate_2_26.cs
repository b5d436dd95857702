/*
 * Script 2.26 inserts a boolean parameter definition, param_AutoOpenSections in module and group
 * Layout with default 'true', into Parameters, then records the version as applied.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_26 : VersionUpdate
    {
        public override int ApplicationVersion
        {
            get { return 2; }
        }

        public override int ScriptNumber
        {
            get { return 26; }
        }

        public override void Apply()
        {
            ExecuteSQL("insert into Parameters (Name, ModuleName, GroupName, DefaultValue, ParameterType)" +
                            "values ('param_AutoOpenSections','Layout','Layout','true','boolean')");

            base.Apply();
        }
    }
}
