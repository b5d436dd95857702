/*
 * Keeps an in-memory list of filter objects that callers can look up by name, and opens the filter
 * pipeline editor as a tool window. Filters stay in the order they were registered.
 * RegisterCoreFilters adds a threshold filter and a grow-defect filter, and FindFilter scans the
 * list from the front.
 */
using ZENRITIX.Core.Graphics.Filters;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Graphics.Filters;
using ZENRITIX.CoreModules.ViewModels.Tools;
using Milabex.WPF.Services;
using System.Collections.Generic;

namespace ZENRITIX.CoreModules.Services
{
    public class FilterPipelineService : Service, IFilterPipelineService
    {
        private FilterPipelineEditorViewModel filterPipelineEditorViewModel;
        private List<Filter> availableFilters = new List<Filter>();

        public FilterPipelineService( )
        {
        }

        #region IFilterPipelineService

        /// <summary>
        /// Each call builds a fresh editor view model and gives it to the window manager service
        /// taken from ServiceManager. The field keeps only the latest view model.
        /// </summary>
        internal void CreateWindow()
        {
            filterPipelineEditorViewModel = new FilterPipelineEditorViewModel();

            ServiceManager.GetService<IWindowManagerService>().AddTool(filterPipelineEditorViewModel, true);
        }

        public List<Filter> AvailableFilters
        {
            get
            {
                return availableFilters;
            }
            set
            {
                availableFilters = value;
            }
        }

        public void RegisterCoreFilters()
        {
            RegisterFilter( new ThresholdFilter() );
            RegisterFilter( new GrowDefectFilter() );
        }

        public void RegisterFilter( Filter filter )
        {
            availableFilters.Add( filter );
        }

        /// <summary>
        /// This is a linear search that returns the first filter whose Name equals name by string
        /// equality, or null when none matches. RegisterFilter does not check for duplicate names,
        /// so a later filter with the same name is never returned.
        /// </summary>
        public Filter FindFilter( string name )
        {
            foreach(var filter in AvailableFilters)
            {
                if ( filter.Name == name )
                    return filter;
            }

            return null;
        }

        #endregion
    }
}
