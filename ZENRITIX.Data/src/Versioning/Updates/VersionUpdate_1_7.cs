/*
 * Script 1.7 adds a non-null int Type column, default 0, to the BScans table created by script
 * 1.5.
 */
using System;

namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_1_7 : VersionUpdate
    {
        public override int ApplicationVersion
        {
            get { return 1; }
        }

        public override int ScriptNumber
        {
            get { return 7; }
        }

        public override void Apply()
        {
            AddColumn("BScans", "Type", false, 0);
            base.Apply();
        }
    }
}
