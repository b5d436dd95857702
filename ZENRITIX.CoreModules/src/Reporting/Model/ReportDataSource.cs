/*
 * Acts as the root that Aspose.Words asks for top-level tables. It offers exactly two one-item
 * tables, "Reports" holding the report context and "Headers" holding the header, and throws for
 * any other name.
 */
using Aspose.Words.Reporting;

namespace ZENRITIX.CoreModules.Reporting.Model
{
    public class ReportDataSource : IMailMergeDataSourceRoot
    {
        private ItemList<ReportContext> reports;
        private ItemList<ReportHeader> headers;

        public ReportDataSource(ReportHeader header, ReportContext report)
        {
            reports = new ItemList<ReportContext>("Reports");
            reports.AddItem(report);

            headers = new ItemList<ReportHeader>("Headers");
            headers.AddItem(header);
        }

        /// <summary>
        /// Returns the same list instances on every call, so each list's cursor carries over
        /// between regions that use the same table name.
        /// </summary>
        public IMailMergeDataSource GetDataSource(string tableName)
        {
            switch (tableName)
            {
                case "Reports":
                    {
                        return reports;
                    }
                case "Headers":
                    {
                        return headers;
                    }
                default:
                    {
                        throw new System.Exception("Invalid table name");
                    }
            }
        }
    }
}
