/*
 * Script 2.24 inserts a boolean parameter definition, param_EnableBScanProfileSnap in module and
 * group Layout with default 'false', into Parameters, then records the version as applied.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_24 : VersionUpdate
    {
        public override int ApplicationVersion
        {
            get { return 2; }
        }

        public override int ScriptNumber
        {
            get { return 24; }
        }

        public override void Apply()
        {
            ExecuteSQL("insert into Parameters (Name, ModuleName, GroupName, DefaultValue, ParameterType)" +
                            "values ('param_EnableBScanProfileSnap','Layout','Layout','false','boolean')");

            base.Apply();
        }
    }
}
