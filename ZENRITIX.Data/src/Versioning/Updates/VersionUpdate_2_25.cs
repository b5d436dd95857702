/*
 * Script 2.25 inserts a boolean parameter definition, param_LockBScanPalette in module Scan and
 * group BScan with default 'true', into Parameters; script 2.28 deletes it again.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_25 : VersionUpdate
    {
        public override int ApplicationVersion
        {
            get { return 2; }
        }

        public override int ScriptNumber
        {
            get { return 25; }
        }

        public override void Apply()
        {
            ExecuteSQL("insert into Parameters (Name, ModuleName, GroupName, DefaultValue, ParameterType)" +
                            "values ('param_LockBScanPalette','Scan','BScan','true','boolean')");

            base.Apply();
        }
    }
}
