/*
 * Script (3, 3): creates ScanGroupLayers, whose columns pair a ScanGroupId with a LayerName of
 * size 200 and a MeasurementType, beside its own Id.
 */
namespace ZENRITIX.Data.Versioning.Updates
{
    public class VersionUpdate_3_3 : VersionUpdate
    {
        public override int ApplicationVersion => 3;

        public override int ScriptNumber => 3;

        public override void Apply()
        {
            AddTable("ScanGroupLayers");
            this.AddColumn<int>("ScanGroupLayers", "Id", false, 0);
            this.AddColumn<int>("ScanGroupLayers", "ScanGroupId", false, 0);
            this.AddColumn<string>("ScanGroupLayers", "LayerName", false, "", 200);
            this.AddColumn<int>("ScanGroupLayers", "MeasurementType", false, 0);
            base.Apply();
        }
    }
}
