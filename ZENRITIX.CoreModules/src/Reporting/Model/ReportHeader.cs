/*
 * A one-row record with settable asset and inspection names; no tags are loaded.
 */
namespace ZENRITIX.CoreModules.Reporting.Model
{
    public class ReportHeader : BaseDataSource
    {
        public ReportHeader()
            : base("Header")
        {
        }

        public string AssetName { get; set; }

        public string InspectionName { get; set; }
    }
}
