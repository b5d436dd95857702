/*
 * A report data source for one filter parameter. It exposes the name and the value under two
 * property names each, and keeps the layout and filter it belongs to.
 */
namespace ZENRITIX.CoreModules.Reporting.Model
{
	public class ReportFilterParameter : BaseDataSource
	{
		internal ReportLayout Layout { get; private set; }
		internal ReportFilter Filter { get; private set; }

		private string name;
		private string value;

		public ReportFilterParameter(ReportLayout reportLayout, ReportFilter filter, string name, string value)
			: base("Parameter")
		{
			Layout = reportLayout;
			Filter = filter;
			this.name = name;
			this.value = value;
		}

		public string Name => name;
		public string ParameterName => name;
		public string Value => value;
		public string ParameterValue => value;
	}
}
