/*
 * Script (2, 8): deletes the Parameters rows with Id 1 to 8, then inserts three boolean rows: two
 * in the AScan Viewer Tools group defaulting to 'true' and one Layout row defaulting to 'false'.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_8 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 8;

        public override void Apply()
        {
            // The delete runs before the inserts, so it cannot remove the three new rows, whatever
            // Id they receive.
            ExecuteSQL("delete from Parameters where Id in (1,2,3,4,5,6,7,8)");

            ExecuteSQL(
@"insert into Parameters (Name, ModuleName, GroupName, DefaultValue, ParameterType)values ('param_ShowAScanScale','AScan Viewer','Tools','true','boolean')");

            ExecuteSQL(
@"insert into Parameters (Name, ModuleName, GroupName, DefaultValue, ParameterType)values ('param_ShowAScanGates','AScan Viewer','Tools','true','boolean')");

            ExecuteSQL(
@"insert into Parameters (Name, ModuleName, GroupName, DefaultValue, ParameterType)values ('param_InvertScrollWheelZoom','Layout','Layout','false','boolean')");

            base.Apply();
        }
    }
}
