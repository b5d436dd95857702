/*
 * Holds one named layer of a scan group, linked by ScanGroupId, with its measurement type and
 * whether it was imported.
 */
namespace ZENRITIX.Data.EF
{
    public class ScanGroupLayer
    {
        public int Id { get; set; }
        public int ScanGroupId { get; set; }
        public string LayerName { get; set; }
        public int MeasurementType { get; set; }
        public bool ImportedLayer { get; set; }
    }
}
