/*
 * Holds one report's inspection together with its summary and header lists; it is a plain holder
 * whose properties ItemList reaches by reflection.
 */
namespace ZENRITIX.CoreModules.Reporting.Model
{
    public class ReportContext
    {
        public ReportInspection Inspection { get; set; }

        public ItemList<ReportSummaryItem> SummaryItems { get; } = new ItemList<ReportSummaryItem>("SummaryItems");

        public ItemList<ReportHeader> Headers { get; } = new ItemList<ReportHeader>("Headers");
    }
}
