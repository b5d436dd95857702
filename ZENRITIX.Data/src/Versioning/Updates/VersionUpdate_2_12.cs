/*
 * Script (2, 12): creates ViewLayers, whose rows tie a ViewId and a ScanGroupId to a GateName of
 * size 200 and a MeasurementType, then calls base.Apply.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_2_12 : VersionUpdate
    {
        public override int ApplicationVersion => 2;

        public override int ScriptNumber => 12;

        public override void Apply()
        {
            AddTable("ViewLayers");
            this.AddColumn<int>("ViewLayers", "ViewId", false, 0);
            this.AddColumn<int>("ViewLayers", "ScanGroupId", false, 0);
            this.AddColumn<string>("ViewLayers", "GateName", false, "", 200);
            this.AddColumn<int>("ViewLayers", "MeasurementType", false, 0);

            base.Apply();
        }
    }
}
