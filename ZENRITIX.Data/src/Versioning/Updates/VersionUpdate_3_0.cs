namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_3_0 : VersionUpdate
    {
        public override int ApplicationVersion => 3;

        public override int ScriptNumber => 0;

        public override void Apply()
        {
            // Simply baselines the DB to the appropriate version
            base.Apply();
        }
    }
}
