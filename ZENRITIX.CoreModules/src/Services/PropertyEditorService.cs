/*
 * Keeps a property-editor tool window in step with what the user activates, selects or measures
 * in, using event aggregator subscriptions made in the constructor. Handlers either put a target's
 * property object into the view model's SelectedObject or re-assign the current one so it redraws.
 * The view model only exists after CreateWindow, so SelectedObject and every handler need that
 * call to have happened first.
 */
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.ViewModels.Tools;
using ZENRITIX.Data.Model;
using Milabex.WPF.Core;
using Milabex.WPF.Services;
using Milabex.WPF.Localization;
using System;

namespace ZENRITIX.CoreModules.Services
{
    public class PropertyEditorService : Service, IPropertyEditorService
    {
        /// <summary>
        /// Null until CreateWindow runs; it is the single editor instance every handler writes to.
        /// </summary>
        private PropertyEditorViewModel propertyEditorViewModel;
        
        public object SelectedObject
        {
            get
            {
                return propertyEditorViewModel.SelectedObject;
            }
        }

        /// <summary>
        /// Subscribing here means events can arrive before CreateWindow has created the view model.
        /// </summary>
        public PropertyEditorService()
        {
            SubscribeEvents();
        }


        /// <summary>
        /// Creates the view model and registers it with the window manager as a tool.
        /// </summary>
        internal void CreateWindow()
        {
            this.propertyEditorViewModel = new PropertyEditorViewModel();

            ServiceManager.GetService<IWindowManagerService>().AddTool(propertyEditorViewModel, true);
        }

        /// <summary>
        /// Refresh values with selected object
        /// </summary>
        public void Refresh()
        {
            // Force a refresh of the propertygrid
            object selectedObject = propertyEditorViewModel.SelectedObject;
            // Cycling through null makes two distinct assignments, so a setter that ignores an
            // unchanged value still sees a change.
            propertyEditorViewModel.SelectedObject = null;
            propertyEditorViewModel.SelectedObject = selectedObject;
        }

        private void SubscribeEvents()
        {
            IEventAggregator eventAggregator = ServiceManager.GetService<IEventAggregator>();

            // Subscribe to events
            eventAggregator.GetEvent<PropertyTargetActivatedEvent>().Subscribe(OnPropertyTargetSelected);
            eventAggregator.GetEvent<SelectionModifiedEvent>().Subscribe(OnSelectionModified);
            // A unit change alters how values are displayed but not which object is shown, so the
            // handler only redraws.
            eventAggregator.GetEvent<MeasurementUnitChangedEvent>().Subscribe(OnMeasurementUnitActivated);
        }

        private void OnMeasurementUnitActivated(MeasurementUnitEventArgs obj)
        {
            this.Refresh();
        }

        /// <summary>
        /// Replaces the shown object with whatever the activated target supplies from
        /// GetProperties.
        /// </summary>
        private void OnPropertyTargetSelected(PropertyTargetActivatedEventArgs obj)
        {
            // A missing event or target clears the editor instead of keeping a stale object.
            if (obj == null || obj.PropertyTarget == null)
            {
                this.propertyEditorViewModel.SelectedObject = null;
                return;
            }

            object propertyObject = obj.PropertyTarget.GetProperties();
            this.propertyEditorViewModel.SelectedObject = propertyObject;
        }

        private void OnSelectionModified(SelectionEventArgs obj)
        {
            // If a single object is selected, update its properties
            if (obj.Selection.Count == 1)
            {
                ISelectable selectedObject = obj.Selection[0];
                if (selectedObject is IHasProperties)
                {
                    // Check if the item to show is the same as the previous
                    object property = (selectedObject as IHasProperties).GetProperties();
                    // Reference comparison: a target whose GetProperties returns itself matches on
                    // every reselection, so reselecting it only redraws; a different object leaves
                    // the editor unchanged here.
                    if (this.propertyEditorViewModel.SelectedObject == property)
                    {
                        this.Refresh();
                        return;
                    }
                }
                else
                {
                    // A single selected item without properties still redraws the object already
                    // shown.
                    this.Refresh();
                }
            }
        }
    }
}
