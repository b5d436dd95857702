/*
 * Base for script facades of items on a layout. It holds the layout manager and gives subclasses
 * two notifications to raise after a change: one publishes a layout-modified event for the
 * manager's layout through the event aggregator, and the other refreshes the property editor.
 */
using ZENRITIX.Core.Events;
using ZENRITIX.CoreModules.Events;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.Scripting.Facades
{
    public abstract class LayoutItemScriptFacade
    {
        /// <summary>
        /// Set only by the constructor; subclasses use it to reach the renderer and the layout.
        /// </summary>
        protected LayoutManager LayoutManager { get; private set; }
        public LayoutItemScriptFacade(LayoutManager layoutManager)
        {
            this.LayoutManager = layoutManager;
        }

        public void PublishLayoutModifiedEvent()
        {
            var eventAggregator = ServiceManager.GetService<IEventAggregator>();
            eventAggregator.GetEvent<LayoutModifiedEvent>().Publish(new LayoutEventArgs(this.LayoutManager.Layout));
        }

        public void UpdatePropertyTool()
        {
            var propertyToolService = ServiceManager.GetService<Core.Services.IPropertyEditorService>();
            propertyToolService.Refresh();
        }


    }
}
