/*
 * Tool window that holds one object, SelectedObject, for the view to display, and raises a change
 * notification when it is replaced. It docks in the left lower tool group with a translated title.
 * The constructor sets up the window and a status bar, then subscribes to tool activation so that
 * its status bar is shown whenever this tool becomes active.
 */
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.Events;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System;

namespace ZENRITIX.CoreModules.ViewModels.Tools
{
    public class ItemPropertiesViewModel : ToolItemViewModel
    {
        private object selectedObject;

        private StatusBarViewModel StatusBar { get; set; }

        public object SelectedObject
        {
            get { return selectedObject; }
            // Set raises the change notification only when the new object differs from the current
            // one.
            set { Set(() => SelectedObject, ref selectedObject, value); }
        }

        public ItemPropertiesViewModel()
        {
            ConfigureWindow();
            CreateStatusBar();
            SubscribeEvents();
        }

        #region Private methods

        /// <summary>
        /// Title comes from the translation manager, so it follows the current UI language when the
        /// window is built.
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
        /// Tool activation is broadcast for all tools, so the reference check ensures the status
        /// bar is swapped only for this one.
        /// </summary>
        private void OnToolItemActivated(ToolItemEventArgs obj)
        {
            if (obj.ViewModel == this)
            {
                ServiceManager.GetService<IWindowManagerService>().SetStatusBar(StatusBar);
            }
        }

        #endregion Private methods

        #region Public methods

        public void Update()
        {
        }

        #endregion Public methods

    }
}
