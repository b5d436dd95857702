/*
 * A plain report holder for one view's name, minimum, maximum, average and unit label.
 */
namespace ZENRITIX.CoreModules.Reporting.Model
{
	public class ReportSummaryViewItem : BaseDataSource
	{
		public string Name { get; set; }
		public double Minimum { get; set; }
		public double Maximum { get; set; }
		public double Average { get; set; }
		public string Units { get; set; }

		public ReportSummaryViewItem() : base("SummaryView")
		{
		}
	}
}
