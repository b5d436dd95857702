/*
 * Script (2, 17): adds MinimumDataPoint and MaximumDataPoint double columns to Views, with
 * defaults of 0 and 100, so the two defaults span 0 to 100.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_17 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 17;

        public override void Apply()
        {
            this.AddColumn<double>("Views",  "MinimumDataPoint" , false, 0);
            this.AddColumn<double>("Views",  "MaximumDataPoint" , false, 100);
            base.Apply();
        }
    }
}
