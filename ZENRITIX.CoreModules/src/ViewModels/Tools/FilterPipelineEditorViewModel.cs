/*
 * Tool window that shows the filters of whichever filter pipeline is active and adds new filters
 * to it. The active pipeline arrives through FilterPipelineActivatedEvent;
 * FilterPipelineChangedEvent does not replace it and only makes the view read ActiveFilters again.
 * AvailableFilters comes from the filter pipeline service, the user picks one as SelectedFilter,
 * and AddSelectedFilter puts a new, enabled copy into the active pipeline. The window's status bar
 * is shown whenever this tool is activated.
 */
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Graphics.Filters;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.Controls;
using ZENRITIX.CoreModules.Services;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;

using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace ZENRITIX.CoreModules.ViewModels.Tools
{
    public class FilterPipelineEditorViewModel : ToolItemViewModel
    {
        private string[] testData = { "One", "Two", "Three" };
        private IFilterPipelineService filterPipelineService;
        private Filter selectedFilter;

        private StatusBarViewModel StatusBar { get; set; }

        public string[] TestData
        {
            get { return testData; }
            set { Set(() => TestData, ref testData, value); }
        }

        /// <summary>
        /// Returns a new array of the pipeline's filters on each read, or null while no pipeline is
        /// active; the view only reads it again when ActiveFilters is raised.
        /// </summary>
        public IEnumerable<Filter> ActiveFilters { get { return activeFilterPipeline?.Filters.ToArray(); } }

        #region Filters

        /// <summary>
        /// Stays null until the first FilterPipelineActivatedEvent, and is replaced by each later
        /// one.
        /// </summary>
        private FilterPipeline activeFilterPipeline { get; set; }

        #endregion Filters

        public FilterPipelineEditorViewModel()
        {
            // Fetched first because AvailableFilters reads from this service as soon as the view
            // binds.
            this.filterPipelineService = ServiceManager.GetService<IFilterPipelineService>();

            ConfigureWindow();
            CreateStatusBar();
            SubscribeEvents();
        }

        private void ConfigureWindow()
        {
            this.Title = TranslationManager.Instance.Translate("Filters");
            this.DefaultDock = Milabex.WPF.Core.DockLocation.Bottom;
            this.DockGroup = "RIGHT_UPPER_TOOLS";
        }

        private void CreateStatusBar()
        {
            this.StatusBar = new StatusBarViewModel();
            StatusBar.StatusText = TranslationManager.Instance.Translate("Ready");
        }
        private void SubscribeEvents()
        {
            var eventAggregator = ServiceManager.GetService<IEventAggregator>();
            eventAggregator.GetEvent<FilterPipelineActivatedEvent>().Subscribe(OnFilterPipelineActivated);
            eventAggregator.GetEvent<FilterPipelineChangedEvent>().Subscribe(OnFilterPipelineChanged);
            eventAggregator.GetEvent<ToolItemActivatedEvent>().Subscribe(OnToolItemActivated);
        }

        /// <summary>
        /// The pipeline object is the same one as before, so raising ActiveFilters is what makes
        /// the view read a fresh snapshot.
        /// </summary>
        private void OnFilterPipelineChanged(FilterPipelineEventArgs obj)
        {
            NotifyPropertyChanged(() => ActiveFilters);
        }

        private void OnFilterPipelineActivated(FilterPipelineEventArgs args)
        {
            activeFilterPipeline = args.FilterPipeline;
            NotifyPropertyChanged(() => ActiveFilters);
        }

        /// <summary>
        /// Every tool's activation is broadcast, so the status bar is installed only when the
        /// activated tool is this one.
        /// </summary>
        private void OnToolItemActivated(ToolItemEventArgs obj)
        {
            if (obj.ViewModel == this)
            {
                ServiceManager.GetService<IWindowManagerService>().SetStatusBar(StatusBar);
            }
        }

        #region Commands

        public ICommand AddFilterCommand { get; private set; }
        private void DoAddFilter(object param)
        {
            AddSelectedFilter();
        }

        #endregion Commands

        #region More filter commands
        public List<Filter> AvailableFilters
        {
            get { return filterPipelineService.AvailableFilters; }
        }

        public Filter SelectedFilter
        {
            get { return selectedFilter; }
            set { Set(() => SelectedFilter, ref selectedFilter, value); }
        }

        /// <summary>
        /// Does nothing until both a filter and a pipeline are chosen. The pipeline gets the result
        /// of New() on the selected filter, not the selected filter itself. ActiveFilters is not
        /// raised here, so the list changes on screen only when a FilterPipelineChangedEvent
        /// arrives.
        /// </summary>
        public void AddSelectedFilter()
        {
            if (selectedFilter != null && activeFilterPipeline != null)
            {
                var newFilter = selectedFilter.New();
                newFilter.Enabled = true;
                activeFilterPipeline.AddFilter(newFilter);
            }
        }

        #endregion

    }
}
