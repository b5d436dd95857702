/*
 * Wraps a filter applied to a view as a one-row mail-merge record that exposes its name twice plus
 * a Parameters table. It uses the base constructor that loads no tags.
 */
using ZENRITIX.Core.Graphics.Filters;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;

namespace ZENRITIX.CoreModules.Reporting.Model
{
    public class ReportFilter : BaseDataSource
    {
        internal View View { get; private set; }
        internal ReportLayout Layout { get; private set; }
        internal Filter Filter { get; private set; }

        /// <summary>
        /// Starts empty; nothing in this class adds parameters.
        /// </summary>
        public ItemList<ReportFilterParameter> Parameters { get; } = new ItemList<ReportFilterParameter>("Parameters");

        public ReportFilter(View view, ReportLayout reportLayout, Filter filter) : base("Filter")
        {
            View = view;
            Layout = reportLayout;
            Filter = filter;
        }

        public string Name { get { return Filter.Name; } }

        public string FilterName { get { return Filter.Name; } }
    }
}
