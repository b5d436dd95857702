/*
 * Declares script 1.0 with an empty Apply that skips base.Apply, so it changes no schema and
 * records no version row.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_1_0 : VersionUpdate
    {
        public override int ApplicationVersion
        {
            get { return 1; }
        }

        public override int ScriptNumber
        {
            get { return 0; }
        }

        public override void Apply()
        {
            //nothing to do.
        }
    }
}
