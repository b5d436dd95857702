/*
 * Drives the gradient editor tool window from application events. When the active gradient data or
 * the measurement unit changes, the new state is pushed into a single view model. Callers can also
 * set the cursor value and turn the editor on or off. The constructor subscribes to the events,
 * but only CreateWindow builds the view model. The handlers and public members use that field
 * without a null check, so CreateWindow has to run before any of them is reached.
 */
using ZENRITIX.CoreModules.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.ViewModels.Tools;
using NLog;
using Milabex.WPF.Services;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.ViewModels;

namespace ZENRITIX.CoreModules.Services
{
    public class GradientEditorService : Service, IGradientEditorService
    {
        private GradientEditorViewModel gradientEditorViewModel;
        private Logger logger = LogManager.GetLogger( "GradientEditorService" );

        public GradientEditorService( )
        {
            SubscribeEvents( );
        }

        #region Event Handlers

        private void SubscribeEvents()
        {
            IEventAggregator eventAggregator = ServiceManager.GetService<IEventAggregator>(  );

            eventAggregator.GetEvent<GradientDataActivatedEvent>(  ).Subscribe( OnGradientDataActivated );
            eventAggregator.GetEvent<MeasurementUnitChangedEvent>().Subscribe( OnMeasurementUnitActivated );
        }

        private void OnMeasurementUnitActivated( MeasurementUnitEventArgs args )
        {
            gradientEditorViewModel.ActiveMeasurementUnit = args.MeasurementUnit;
        }

        /// <summary>
        /// Null GradientData is replaced with GradientData.FromDefault() and the editor is
        /// disabled; otherwise the given data is shown and the editor is enabled. RangeMinimum and
        /// RangeMaximum are raised by name so bindings read them again. The bounds are then clamped
        /// into the new range: LowerBound 5 with RangeMinimum 10 becomes 10, and UpperBound 300
        /// with RangeMaximum 255 becomes 255. Last, any selected preset is cleared.
        /// </summary>
        private void OnGradientDataActivated( GradientDataEventArgs args )
        {
            if ( args.GradientData == null )
            {
                gradientEditorViewModel.GradientData = Core.Controls.GradientData.FromDefault();
                gradientEditorViewModel.IsEnabled = false;
            }
            else
            {
                gradientEditorViewModel.GradientData = args.GradientData;
                gradientEditorViewModel.IsEnabled = true;
            }

            gradientEditorViewModel.RaisePropertyChanged("RangeMinimum");
            gradientEditorViewModel.RaisePropertyChanged("RangeMaximum");

            if( gradientEditorViewModel.LowerBound < gradientEditorViewModel.GradientData.RangeMinimum )
                gradientEditorViewModel.LowerBound = gradientEditorViewModel.GradientData.RangeMinimum;

            if ( gradientEditorViewModel.UpperBound > gradientEditorViewModel.GradientData.RangeMaximum )
                gradientEditorViewModel.UpperBound = gradientEditorViewModel.GradientData.RangeMaximum;

            gradientEditorViewModel.SelectedPreset = null;
        }

        #endregion

        #region IGradientEditorService

        internal void CreateWindow()
        {
            gradientEditorViewModel = new GradientEditorViewModel();

            ServiceManager.GetService<IWindowManagerService>().AddTool(gradientEditorViewModel, true);
        }

        public void SetCursorValue(double value)
        {
            gradientEditorViewModel.CursorValue = value;
        }

        /// <summary>
        /// The setter also sets RegionToolsEnabled to the same value. The getter reports only
        /// IsEnabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return gradientEditorViewModel.IsEnabled;
            }
            set
            {
                gradientEditorViewModel.IsEnabled = value;
                gradientEditorViewModel.RegionToolsEnabled = value;
            }
        }

        #endregion
    }
}
