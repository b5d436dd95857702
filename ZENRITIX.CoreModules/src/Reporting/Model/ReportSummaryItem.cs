/*
 * A report summary entry with a name, its notes and per-layer summary items. Both lists are
 * created in the constructor and cannot be replaced from outside.
 */
namespace ZENRITIX.CoreModules.Reporting.Model
{
	public class ReportSummaryItem : BaseDataSource
	{
		public string Name { get; set; }
		public ItemList<ReportNote> Notes { get; private set; }
		public ItemList<ReportSummaryViewItem> SummaryLayers { get; private set; }

		public ReportSummaryItem() : base("SummaryItem")
		{
			Notes = new ItemList<ReportNote>("Notes");
			SummaryLayers = new ItemList<ReportSummaryViewItem>("SummaryLayers");
		}
	}
}
