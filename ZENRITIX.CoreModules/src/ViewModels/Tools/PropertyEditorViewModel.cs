/*
 * Property-grid tool window that holds the object being edited and keeps its name in
 * SelectedObjectName for the grid's header. Replacing SelectedObject reads the object's public
 * Name property by reflection. When an edit arrives from the grid, PropertyChangedCommand updates
 * the name if Name was edited and publishes PropertyEditorPropertyChangedEvent with the object and
 * the changed property. Its status bar is shown whenever this tool is activated.
 */
using ActiproSoftware.Windows.Controls.PropertyGrid;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using ActiproSoftware.Windows.Data;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.Events;
using Milabex.WPF.Core;
using Milabex.WPF.Events;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace ZENRITIX.CoreModules.ViewModels.Tools
{
    public class PropertyEditorViewModel: ToolItemViewModel
    {
        private object selectedObject;
        private string selectedObjectName;
        private IComparer propertiesSortComparer;

        private StatusBarViewModel StatusBar { get; set; }

        public IComparer PropertiesSortComparer;

        /// <summary>
        /// The name is only recomputed when Set reports a real change. A public Name property is
        /// read by reflection and cast to string, so a non-string Name throws InvalidCastException.
        /// A null object or one without Name gives an empty name.
        /// </summary>
        public object SelectedObject
        {
            get { return selectedObject; }
            set {
                if (Set(() => SelectedObject, ref selectedObject, value))
                {
                    if(SelectedObject != null)
                    {
                        var nameProp = SelectedObject.GetType().GetProperty("Name");
                        if(nameProp != null)
                        {
                           var value1 = nameProp.GetValue(SelectedObject);
                            this.SelectedObjectName = (string)value1;
                        }
                        else
                        {
                            this.SelectedObjectName = "";
                        }
                    }
                    else
                    {
                        this.SelectedObjectName = "";
                    }
                }
            }
        }

        public string SelectedObjectName
        {
            get { return selectedObjectName; }
            set { Set(() => SelectedObjectName, ref selectedObjectName, value);}
        }

        public PropertyEditorViewModel()
        {
            ConfigureWindow();
            CreateStatusBar();
            SubscribeEvents();
        }

        #region Commands
        public ICommand GetModificationIntensityCommand { get; private set; }
        private void DoGetModificationIntensity(object param)
        {
            var modifiedDocs = ServiceManager.GetService<IWindowManagerService>().ActiveDocuments.Where(doc => doc.DocumentFocused);
        }

        public ICommand PropertyChangedCommand { get; private set; }
        /// <summary>
        /// The parameter must be the grid's PropertyDataAccessorChangedRoutedEventArgs, or the cast
        /// throws. An edit of the property shown as "Name" refreshes the header at once, because
        /// SelectedObject itself is not reassigned. Subscribers get the object and the property's
        /// ValueName, not its DisplayName.
        /// </summary>
        private void DoPropertyChanged(object param)
        {
            var dataParam = (PropertyDataAccessorChangedRoutedEventArgs)param;

            if(dataParam.PropertyDataAccessor.DisplayName == "Name")
            {
                this.SelectedObjectName = (string)dataParam.PropertyDataAccessor.Value;
            }
            ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyEditorPropertyChangedEvent>().Publish(
               new PropertyEditorPropertyChangedEventArgs(SelectedObject, dataParam.PropertyDataAccessor.ValueName));
        }

        #endregion

        /// <summary>
        /// Uses the same left lower dock group as ItemPropertiesViewModel, so both windows dock in
        /// the same group.
        /// </summary>
        private void ConfigureWindow()
        {
            this.Title = TranslationManager.Instance.Translate("Properties");
            this.DefaultDock = Milabex.WPF.Core.DockLocation.RightOf;
            this.DockGroup = "LEFT_LOWER_TOOLS";
        }

        private void CreateStatusBar()
        {
            this.StatusBar = new StatusBarViewModel();
            StatusBar.StatusText = TranslationManager.Instance.Translate("Ready");
        }
        private void SubscribeEvents()
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<ToolItemActivatedEvent>().Subscribe(OnToolItemActivated);
        }

        /// <summary>
        /// Activation events come from every tool, so only this tool's own activation installs its
        /// status bar.
        /// </summary>
        private void OnToolItemActivated(ToolItemEventArgs obj)
        {
            if(obj.ViewModel == this)
            {
                ServiceManager.GetService<IWindowManagerService>().SetStatusBar(StatusBar);
            }
        }
    }
}
