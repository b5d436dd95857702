/*
 * Keeps a compass angle in step with the active document. When a LayoutHomeViewModel is activated,
 * its layout's TankNorth becomes CompassRotation and the tool is enabled; any other activated
 * document clears the target, resets the angle to 0 and disables the tool. Every real change of
 * CompassRotation, whether from activation or from a binding, publishes
 * CompassRotationChangedEvent carrying the current target document.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.Documents;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.ViewModels.Tools
{
    public class CompassViewerViewModel : ToolItemViewModel
    {
        #region Variables
        DocumentItemViewModel targetDocument;
        #endregion

        #region Constructor
        public CompassViewerViewModel()
        {
            // Configure the default settings for this window
            ConfigureWindow();

            // Subscribe to events
            SubscribeEvents();
        }
        #endregion

        #region Private methods
        private void ConfigureWindow()
        {
            Title = TranslationManager.Instance.Translate("Compass");
            base.DefaultDock = Milabex.WPF.Core.DockLocation.Left;
            base.DockGroup = "LEFT_LOWER_TOOLS";
        }

        private void SubscribeEvents()
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<DocumentItemActivatedEvent>().Subscribe(OnDocumentActivated);
        }

        /// <summary>
        /// targetDocument is assigned before CompassRotation because the rotation setter publishes
        /// the event with whatever target is current. For example, activating a layout with
        /// TankNorth 90 while the angle is 0 publishes that layout with 90; activating another
        /// layout also at 90 publishes nothing, because Set reports no change.
        /// </summary>
        private void OnDocumentActivated(DocumentItemEventArgs obj)
        {
            LayoutHomeViewModel viewModel = obj.ViewModel as LayoutHomeViewModel;

            if (viewModel != null)
            {
                this.targetDocument = viewModel;
                CompassRotation = viewModel.LayoutManager.Settings.TankNorth;
                IsEnabled = true;
            }
            else
            {
                // If the angle was non-zero, resetting it below publishes an event whose target is
                // null.
                targetDocument = null;
                CompassRotation = 0;
                IsEnabled = false;
            }
        }
        #endregion

        #region Bindings
        private double compassRotation;

        public double CompassRotation
        {
            get
            {
                return compassRotation;
            }
            set
            {
                if (Set(() => CompassRotation, ref compassRotation, value))
                {   
                    ServiceManager.GetService<IEventAggregator>().GetEvent<CompassRotationChangedEvent>().Publish(
                        new CompassEventArgs(targetDocument, value));
                }
            }
        }

        private bool isEnabled;

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                Set(() => IsEnabled, ref isEnabled, value);
            }
        }

        public ICommand MouseDownCommand { get; private set; }

        public void DoMouseDown(Object parameter)
        {

        }
        #endregion
    }
}
