/*
 * Declares registration of filters, a List of the available ones, and lookup by name.
 */
using System.Collections.Generic;
using ZENRITIX.Core.Graphics.Filters;

namespace ZENRITIX.Core.Services
{
    public interface IFilterPipelineService
    {
        List<Filter> AvailableFilters { get; }

        void RegisterFilter(Filter filter);

        Filter FindFilter(string name);
    }
}
