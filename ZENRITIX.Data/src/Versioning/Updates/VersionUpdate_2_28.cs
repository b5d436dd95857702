/*
 * Script 2.28 deletes the param_LockBScanPalette parameter row inserted by script 2.25; ordering
 * by script number runs 2.25 before it.
 */
using System.Linq;

namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_28 : VersionUpdate
    {
        public override int ApplicationVersion
        {
            get { return 2; }
        }

        public override int ScriptNumber
        {
            get { return 28; }
        }

        public override void Apply()
        {
            ExecuteSQL("delete from Parameters where Name = 'param_LockBScanPalette'");

            base.Apply();
        }
    }
}
