/*
 * Presents one scan as a document: it loads the scan's inspection, navigation path and layers from
 * the data controllers, then picks a renderer by the scan's device id. The constructor order
 * matters because later steps read what earlier ones set, and the per-layer state is only applied
 * once the renderer raises Loaded. Mouse input goes to the active user action, view commands run
 * through the ActionManager, and every visual change asks for a redraw through ForceDraw.
 * Event-aggregator handlers act only when the event names this instance. Each layer's gradient and
 * filter pipeline are stored as global settings keyed by scan id, and restored when that layer
 * becomes active.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using ZENRITIX.Core.Controls;
using ZENRITIX.Core.Graphics.Filters;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Graphics;
using ZENRITIX.CoreModules.Graphics.Rendering;
using ZENRITIX.CoreModules.Services.Properties;
using ZENRITIX.CoreModules.ViewModels.Documents.ScanHome.UserActions;
using ZENRITIX.CoreModules.ViewModels.Documents.ScanHome.Actions;
using ZENRITIX.CoreModules.Views.Documents;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using Milabex;
using Milabex.Core;
using Milabex.DSP.Dataset;
using Milabex.WPF.Controls.Graphics.Dataset;
using Milabex.WPF.Core;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Local;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using Filter = ZENRITIX.Core.Graphics.Filters.Filter;
using IServiceProvider = System.IServiceProvider;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.ViewModels.Documents.ScanHome
{
    public class ScanHomeViewModel : DocumentItemViewModel, IHasProperties, IMeasurementHost
    {
        /// <summary>
        /// The scan shown by this document; its Id, Name, DeviceId and InspectionId drive titles,
        /// settings keys and renderer choice.
        /// </summary>
        public Scan Scan { get; private set; }

        /// <summary>
        /// Runs the view actions and keeps the undo and redo history that DoUndo and DoRedo use.
        /// </summary>
        private ActionManager ActionManager { get; set; }

        public int ItemId
        {
            get { return Scan.Id; }
        }



        #region Gradient Data

        private GradientData gradientData;
        public GradientData GradientData
        {
            get { return gradientData; }
            set
            {
                // The renderer update and the activation event happen only when the value actually
                // changes. Setting the same instance again does nothing, and setting null clears
                // the renderer's gradient and publishes a null gradient.
                if (Set(() => GradientData, ref gradientData, value))
                {
                    ScanRenderer.GradientData = GradientData;

                    ServiceManager.GetService<IEventAggregator>().GetEvent<GradientDataActivatedEvent>().Publish(
                        new GradientDataEventArgs(GradientData, false));
                }
            }
        }

        #endregion


        #region Scan Properties

        /// <summary>
        /// Built once from the scan in the constructor and handed out unchanged by GetProperties.
        /// </summary>
        private ScanProperties scanProperties;

        #endregion

        #region Inspection

        /// <summary>
        /// Filled by LoadInspection; the renderer constructor and the navigation path both read it,
        /// so it must be loaded before either.
        /// </summary>
        private Inspection inspection;

        #endregion


        #region Services
        private IWindowManagerService windowManagerService;
        private IFilterPipelineService filterPipelineService;

        #endregion

        /// <summary>
        /// Order matters: inspection before navigation path and renderer, and layers before the
        /// renderer's Loaded handler indexes them. The status bar is still null when the
        /// measurement unit is set, which is why that setter checks for null.
        /// </summary>
        public ScanHomeViewModel(Scan scan)
        {
            ActiveMeasurementUnit = MeasurementUnit.Metric;

            this.Scan = scan;

            scanProperties = new ScanProperties(Scan);

            ActionManager = new ActionManager();

            ConfigureWindow();

            // Must come before the services load and the events are subscribed, because
            // ActivateDocument hands StatusBar to the window manager.
            CreateStatusBar();
            LoadInspection();
            LoadNavigationPath();
            LoadScanLayers();
            LoadServices();
            // Subscribing before LoadScanRenderer means the GradientDataChangedEvent published
            // while loading a B-scan gradient already reaches OnGradientDataChanged here.
            SubscribeEvents();
            SetInitialState();

            LoadScanRenderer();
        }

        private void ConfigureWindow()
        {
            this.Title = string.Format("Scan : {0}", Scan.Name);
        }

        #region Status Bar
        protected override void CreateStatusBar()
        {
            StatusBar = new ScanHomeStatusBarViewModel();
            StatusBar.StatusText = TranslationManager.Instance.Translate("Ready");
        }

        #endregion


        #region Events
        /// <summary>
        /// Every event is broadcast to all open documents, so each handler compares the event's
        /// view model or gradient with this instance before acting.
        /// </summary>
        private void SubscribeEvents()
        {
            var eventAggregator = ServiceManager.GetService<IEventAggregator>();
            eventAggregator.GetEvent<PropertyEditorPropertyChangedEvent>().Subscribe(OnPropertyEditorItemChanged);
            eventAggregator.GetEvent<DocumentItemOpenedEvent>().Subscribe(OnDocumentItemOpened);
            eventAggregator.GetEvent<DocumentItemActivatedEvent>().Subscribe(OnDocumentItemActivated);
            eventAggregator.GetEvent<DocumentItemClosingEvent>().Subscribe(OnDocumentItemClosing);
            eventAggregator.GetEvent<DocumentItemDeactivatedEvent>().Subscribe(OnDocumentItemDeactivated);
            eventAggregator.GetEvent<GradientDataChangedEvent>().Subscribe(OnGradientDataChanged);
            eventAggregator.GetEvent<FilterPipelineChangedEvent>().Subscribe(OnFilterPipelineChanged);
            eventAggregator.GetEvent<FilterPipelineFilterChangedEvent>().Subscribe(OnFilterPipelineFilterChanged);
        }

        /// <summary>
        /// Mirrors every subscription in SubscribeEvents. It runs from OnDocumentItemClosing, after
        /// which no aggregator event reaches this instance.
        /// </summary>
        private void UnsubscribeEvents()
        {
            var eventAggregator = ServiceManager.GetService<IEventAggregator>();
            eventAggregator.GetEvent<PropertyEditorPropertyChangedEvent>().Unsubscribe(OnPropertyEditorItemChanged);
            eventAggregator.GetEvent<DocumentItemOpenedEvent>().Unsubscribe(OnDocumentItemOpened);
            eventAggregator.GetEvent<DocumentItemActivatedEvent>().Unsubscribe(OnDocumentItemActivated);
            eventAggregator.GetEvent<DocumentItemClosingEvent>().Unsubscribe(OnDocumentItemClosing);
            eventAggregator.GetEvent<DocumentItemDeactivatedEvent>().Unsubscribe(OnDocumentItemDeactivated);
            eventAggregator.GetEvent<GradientDataChangedEvent>().Unsubscribe(OnGradientDataChanged);

            eventAggregator.GetEvent<FilterPipelineChangedEvent>().Unsubscribe(OnFilterPipelineChanged);
            eventAggregator.GetEvent<FilterPipelineFilterChangedEvent>().Unsubscribe(OnFilterPipelineFilterChanged);
        }

        private void OnFilterPipelineFilterRemoved(FilterPipelineEventArgs obj)
        {
            ForceDraw();
        }

        private void OnFilterPipelineFilterAdded(FilterPipelineEventArgs obj)
        {
            ForceDraw();
        }

        /// <summary>
        /// Reference comparison: a change to some other document's gradient does not redraw this
        /// one.
        /// </summary>
        private void OnGradientDataChanged(GradientDataEventArgs args)
        {
            if (args.GradientData == this.GradientData)
            {
                this.ForceDraw();
            }
        }

        /// <summary>
        /// Undoes what ActivateDocument published, so shared editors stop pointing at this
        /// document. It also re-enables the gradient editor that a B-scan activation disabled.
        /// </summary>
        private void OnDocumentItemDeactivated(DocumentItemEventArgs obj)
        {
            if (obj.ViewModel == this)
            {
                ServiceManager.GetService<IEventAggregator>().GetEvent<GradientDataActivatedEvent>().Publish(
                        new GradientDataEventArgs((GradientData)null, false));

                ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(
                        new PropertyTargetActivatedEventArgs(null));

                ServiceManager.GetService<IEventAggregator>().GetEvent<FilterPipelineActivatedEvent>().Publish(
                        new FilterPipelineEventArgs((FilterPipeline)null));

                ServiceManager.GetService<IGradientEditorService>().IsEnabled = true;
            }
        }

        /// <summary>
        /// Opening only activates; unlike OnDocumentItemActivated it does not call ForceDraw.
        /// </summary>
        private void OnDocumentItemOpened(DocumentItemEventArgs obj)
        {
            if (obj.ViewModel == this)
            {
                ActivateDocument();
            }
        }

        /// <summary>
        /// Builds a new toolbar instance bound to this view model on every activation. It then
        /// announces this document's gradient, property target and filter pipeline to the shared
        /// editors.
        /// </summary>
        private void ActivateDocument()
        {
            //Display the statusbar
            windowManagerService.SetStatusBar(StatusBar);

            //Display the toolbars
            ScanHomeViewToolbar bar = new ScanHomeViewToolbar();
            bar.DataContext = this;
            windowManagerService.SetToolbars(bar);

            //force a size revaluation
            scanRenderer.Resize(scanRenderer.RenderTarget.Width, scanRenderer.RenderTarget.Height);

            ServiceManager.GetService<IEventAggregator>().GetEvent<GradientDataActivatedEvent>().Publish(
                        new GradientDataEventArgs(GradientData, false));

            ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(
                    new PropertyTargetActivatedEventArgs(this));

            ServiceManager.GetService<IEventAggregator>().GetEvent<FilterPipelineActivatedEvent>().Publish(
                        new FilterPipelineEventArgs(ScanRenderer.FilterPipeline));

            // A B-scan uses the fixed gradient loaded from file, so the gradient editor is turned
            // off while it is active.
            if (this.ScanRenderer is BScanRenderer)
            {
                ServiceManager.GetService<IGradientEditorService>().IsEnabled = false;
            }
            else
            {
                ServiceManager.GetService<IGradientEditorService>().IsEnabled = true;
            }
        }

        private void OnDocumentItemActivated(DocumentItemEventArgs obj)
        {
            if (obj.ViewModel == this)
            {
                ActivateDocument();

                this.ForceDraw();
            }
        }

        /// <summary>
        /// SaveLayerConfig serializes gradientData, so it has to run before GradientData is
        /// cleared. Unsubscribing last keeps this instance from reacting to events after it has
        /// closed.
        /// </summary>
        private void OnDocumentItemClosing(DocumentItemEventArgs obj)
        {
            if (obj.ViewModel == this)
            {
                SaveLayerConfig();
                GradientData = null;
                UnsubscribeEvents();
            }
        }


        private void OnFilterPipelineFilterChanged(FilterChangedEventArgs obj)
        {
            ForceDraw();
        }

        private void OnFilterPipelineChanged(EventArgs obj)
        {
            ForceDraw();
        }

        private void OnPropertyEditorItemChanged(
            PropertyEditorPropertyChangedEventArgs obj)
        {
            ForceDraw();
        }


        #endregion
     

        /// <summary>
        /// Maps a point from compositor pixels to world coordinates around DisplayCenter, scaled by
        /// DisplayZoom, with Y flipped so world Y grows upward. Example: an 800x600 compositor,
        /// center (10,5), zoom 2 and screen point (500,200) give x = 10 + 100*2 = 210 and y = -5 -
        /// (-100)*2 = 195.
        /// </summary>
        public Point GetWorldPosition(Point screenPosition)
        {
            double halfWidth = scanRenderer.ScanCompositor.Width / 2;
            double halfHeight = scanRenderer.ScanCompositor.Height / 2;


            double x = DisplayCenter.X + ((screenPosition.X - halfWidth) * DisplayZoom);
            double y = -DisplayCenter.Y - ((screenPosition.Y - halfHeight) * DisplayZoom);

            return new Point(x, y);
        }


        #region MouseDown

        public ICommand MouseDownCommand { get; private set; }
        /// <summary>
        /// The command parameter must be a MouseButtonEventArgs; any other type throws on the cast.
        /// What the press does depends entirely on ActiveUserAction.
        /// </summary>
        public void DoMouseDown(object parameter)
        {
            var args = (MouseButtonEventArgs)parameter;

            ActiveUserAction.MouseDown(args);
        }

        #endregion

        #region MouseUp

        public ICommand MouseUpCommand { get; private set; }
        public void DoMouseUp(object parameter)
        {
            var args = (MouseButtonEventArgs)parameter;
            ActiveUserAction.MouseUp(args);
        }

        #endregion

        #region MouseMove

        public ICommand MouseMoveCommand { get; private set; }
        public void DoMouseMove(object parameter)
        {
            var args = (MouseEventArgs)parameter;
            // The active action sees the move first, and then the status bar cursor readout is
            // updated.
            ActiveUserAction.MouseMove(args);

            var relativePoint = args.GetPosition((IInputElement)args.Source);

            // The position relative to the event source is shifted 20 units left and up before
            // conversion. The result is written to the status bar, which is assumed to be a
            // ScanHomeStatusBarViewModel.
            var position = GetWorldPosition(new Point(relativePoint.X - 20, relativePoint.Y - 20));

            (StatusBar as ScanHomeStatusBarViewModel).CursorPosition = position;
        }

        #endregion


        #region MouseLeave

        public ICommand MouseLeaveCommand { get; private set; }
        public void DoMouseLeave(object parameter)
        {
            var args = (MouseEventArgs)parameter;
            ActiveUserAction.MouseLeave(args);
        }

        #endregion
     

        #region MouseWheel

        public ICommand MouseWheelCommand { get; private set; }
        public void DoMouseWheel(object parameter)
        {
            var args = (MouseWheelEventArgs)parameter;
            
            // Zooming or other wheel behaviour is left to the active user action. The cursor
            // readout is then recomputed with the same 20-unit shift as DoMouseMove.
            ActiveUserAction.MouseWheel(args);
         

            var relativePoint = args.GetPosition((IInputElement)args.Source);

            var position = GetWorldPosition(new Point(relativePoint.X - 20, relativePoint.Y - 20));

            (StatusBar as ScanHomeStatusBarViewModel).CursorPosition = position;
        }

        #endregion

        #region ZoomFit

        public ICommand ZoomFitCommand { get; private set; }
        public void DoZoomFit(object parameter)
        {
            // Each view command wraps this view model in an action object and passes it to
            // ActionManager.Execute with false.
            ActionManager.Execute(new ZoomFitAction(this), false);
        }
        #endregion


        #region CenterDisplay

        public ICommand CenterDisplayCommand { get; private set; }
        public void DoCenterDisplay(object parameter)
        {
            ActionManager.Execute(new CenterDisplayAction(this), false);
        }
        #endregion

        #region InvertBackground

        public ICommand InvertBackgroundCommand { get; private set; }
        public void DoInvertBackground(object parameter)
        {
            ActionManager.Execute(new InvertBackgroundAction(this), false);
        }
        #endregion


        #region ToogleGrid

        public ICommand ToggleGridCommand { get; private set; }
        public void DoToggleGrid(object parameter)
        {
            ActionManager.Execute(new ToggleBackgroundAction(this), false);
        }

        #endregion


        #region Undo

        public ICommand UndoCommand { get; private set; }
        /// <summary>
        /// Guarded by CanUndo, so an empty history makes the command a no-op instead of calling
        /// Undo.
        /// </summary>
        public void DoUndo(object parameter)
        {
            if (ActionManager.CanUndo)
            {
                ActionManager.Undo();
            }
        }

        #endregion

        #region Redo

        public ICommand RedoCommand { get; private set; }
        public void DoRedo(object parameter)
        {
            if (ActionManager.CanRedo)
            {
                ActionManager.Redo();
            }
        }

        #endregion


        #region SelectTool

        public ICommand SetToolModeCommand { get; private set; }
        /// <summary>
        /// Matches the exact, case-sensitive strings "Select", "Drag" and "Rectangle select"; any
        /// other string leaves the mode unchanged. The parameter must be a string or null,
        /// otherwise the cast throws.
        /// </summary>
        public void DoSetToolMode(object parameter)
        {
            string mode = (string)parameter;
            if (mode == "Select")
            {
                DocumentToolMode = DocumentToolMode.Select;
            }
            else if (mode == "Drag")
            {
                DocumentToolMode = DocumentToolMode.Drag;
            }
            else if (mode == "Rectangle select")
            {
                DocumentToolMode = DocumentToolMode.RectangleSelect;
            }
        }


        private bool selectModeActive;
        public bool SelectModeActive
        {
            get { return selectModeActive; }
            set
            {
                Set(() => SelectModeActive, ref selectModeActive, value);
            }
        }

        private bool dragModeActive;
        public bool DragModeActive
        {
            get { return dragModeActive; }
            set
            {
                Set(() => DragModeActive, ref dragModeActive, value);
            }
        }


        private bool rectangelSelectModeActive;
        public bool RectangleSelectModeActive
        {
            get { return rectangelSelectModeActive; }
            set
            {
                Set(() => RectangleSelectModeActive, ref rectangelSelectModeActive, value);
            }
        }


        private DocumentToolMode documentToolMode;
        /// <summary>
        /// Setting the current mode again does nothing. A new mode sets exactly one of the three
        /// flags true and picks the matching cursor. This setter only updates the flags and the
        /// cursor; ActiveUserAction is left as it is.
        /// </summary>
        public DocumentToolMode DocumentToolMode
        {
            get { return documentToolMode; }
            set
            {
                if (documentToolMode != value)
                {
                    documentToolMode = value;
                    switch (documentToolMode)
                    {
                        case DocumentToolMode.Select:
                            SelectModeActive = true;
                            DragModeActive = false;
                            RectangleSelectModeActive = false;
                            ActiveCursor = Cursors.Arrow;
                            break;
                        case DocumentToolMode.Drag:
                            SelectModeActive = false;
                            DragModeActive = true;
                            RectangleSelectModeActive = false;
                            ActiveCursor = Cursors.SizeNESW;
                            break;
                        case DocumentToolMode.RectangleSelect:
                            SelectModeActive = false;
                            DragModeActive = false;
                            RectangleSelectModeActive = true;
                            ActiveCursor = Cursors.Cross;
                            break;
                        default:
                            break;
                    }
                }
            }
        }



        #endregion


        /// <summary>
        /// Both services are looked up once and cached. ActivateDocument depends on
        /// windowManagerService, so this has to run before the document is opened.
        /// </summary>
        private void LoadServices()
        {
            windowManagerService = ServiceManager.GetService<IWindowManagerService>();
            filterPipelineService = ServiceManager.GetService<IFilterPipelineService>();
        }

        private void SetInitialState()
        {
            // The document starts in view-dragging interaction, and the action is started right
            // away so it can receive the mouse calls.
            this.ActiveUserAction = new DragViewUserAction(this);
            this.ActiveUserAction.Start();
        }

        private void GradientData_GradientChanged(object sender, EventArgs e)
        {
            ForceDraw();
        }

        /// <summary>
        /// Device ids 300 and 301 get a BScanRenderer; every other id gets a CScanRenderer. Both
        /// wire Loaded to OnScanRendererLoaded, where the layer and view state are applied.
        /// </summary>
        private void LoadScanRenderer()
        {
            if (Scan.DeviceId == 300 || Scan.DeviceId == 301)
            {
                ScanRenderer = new BScanRenderer(inspection);
                // ScanRenderer must be assigned before LoadBScanGradient, because the GradientData
                // setter writes straight into ScanRenderer.GradientData.
                ScanRenderer.Scan = Scan;

                LoadBScanGradient();

                (this.ScanRenderer as BScanRenderer).Loaded += OnScanRendererLoaded;
            }
            else
            {
                ScanRenderer = new CScanRenderer(inspection);
                ScanRenderer.Scan = Scan;

                (this.ScanRenderer as CScanRenderer).Loaded += OnScanRendererLoaded;
            }
        }

        private const string BSCAN_GRADIENT_FILENAME = "BScanGradient.FixedColourSettings";
        /// <summary>
        /// Reads the fixed colour settings file from the gradients folder and turns it into this
        /// document's gradient. It then publishes a change event, which reaches
        /// OnGradientDataChanged here and requests a redraw.
        /// </summary>
        private void LoadBScanGradient()
        {
            string filename = System.IO.Path.Combine(ServiceManager.GetService<IFileManagerService>().GradientsPath, BSCAN_GRADIENT_FILENAME);
            ColorSettings settings = new ColorSettings();
            settings.Load(filename);

            this.GradientData = GradientData.FromSettings(settings);

            ServiceManager.GetService<IEventAggregator>().GetEvent<GradientDataChangedEvent>().Publish(
                        new GradientDataEventArgs(GradientData, false));
        }


        /// <summary>
        /// Runs once the renderer is ready. Selecting the first layer throws if the scan has no
        /// layers. Reassigning Metric is a no-op if the unit is already Metric.
        /// </summary>
        private void OnScanRendererLoaded(object sender, EventArgs e)
        {
            ActiveMeasurementUnit = MeasurementUnit.Metric;

            // The ActiveScanLayer setter saves nothing on this first assignment because no layer
            // was active yet. It then pushes the layer to the renderer and loads that layer's
            // gradient and filters.
            this.ActiveScanLayer = AvailableScanLayers[0];

            LoadSettings();


            // Resets the view to zoom 1 centred on the origin; each setter forwards its value to
            // the renderer and redraws when it changes.
            DisplayZoom = 1;
            DisplayCenter = new Point(0, 0);

            LoadLayerConfig();
        }

        /// <summary>
        /// Replaces the collection with a fresh one filled from the scan's layers. The controller
        /// is disposed when the list has been read.
        /// </summary>
        private void LoadScanLayers()
        {
            using (var scanController = new ScanController())
            {
                AvailableScanLayers = new ObservableCollection<ScanLayer>();
                foreach (var scanLayer in scanController.ListScanLayers(this.Scan))
                {
                    AvailableScanLayers.Add(scanLayer);
                }
            }
        }


        /// <summary>
        /// The setting key embeds the layer number, e.g. layer 3 reads "Filter Pipeline Layer 3",
        /// and an empty filters element is the default. A blank or whitespace value is skipped. Any
        /// other value is deserialized into ScanRenderer.FilterPipeline.
        /// </summary>
        private void LoadFilters(ObservableCollection<Filter> filterCollection, int layerId)
        {
            filterCollection.Clear();
            using (var controller = new ConfigurationController())
            {
                var key = string.Format("Filter Pipeline Layer {0}", layerId);
                var filters = controller.GetGlobalSettingValueOrDefault(key, Scan.Id, 102, "<filters></filters>");

                if (!string.IsNullOrWhiteSpace(filters))
                {
                    ScanRenderer.FilterPipeline.DeserializeFiltersFromXml(filters);
                }
            }
        }
       

        /// <summary>
        /// Both values come from the current user's settings for this scan. The BackgroundVisible
        /// setter writes its value back whenever the loaded value differs from the current one.
        /// </summary>
        private void LoadSettings()
        {
            InvertBackground = this.GetUserSetting("Invert background", false);
            BackgroundVisible = this.GetUserSetting("Background visible", true);

        }

        #region Layer Information
        public ObservableCollection<ScanLayer> AvailableScanLayers { get; private set; }
        private ScanLayer activeScanLayer;
        /// <summary>
        /// SaveLayerConfig runs before the field changes, so it stores the outgoing layer's state
        /// under that layer's number. The incoming layer's state is loaded only when the value
        /// actually changed.
        /// </summary>
        public ScanLayer ActiveScanLayer
        {
            get { return activeScanLayer; }
            set
            {
                SaveLayerConfig();

                if (Set(() => ActiveScanLayer, ref activeScanLayer, value))
                {
                    ScanRenderer.ScanLayer = value;

                    LoadLayerConfig();

                    ForceDraw();
                }
            }
        }
        #endregion

        #region Measurement Unit Information
        private MeasurementUnit[] availableMeasurementUnits = new[] { MeasurementUnit.Metric, MeasurementUnit.Imperial };
        public MeasurementUnit[] AvailableMeasurementUnits
        {
            get { return availableMeasurementUnits; }
            set
            {
                Set(() => AvailableMeasurementUnits, ref availableMeasurementUnits, value);
            }
        }

        private MeasurementUnit activeMeasurementUnit;
        /// <summary>
        /// On change it publishes the new unit with this document as sender, updates the status bar
        /// only if one exists, refreshes ActiveMeasurementUnitName and redraws.
        /// </summary>
        public MeasurementUnit ActiveMeasurementUnit
        {
            get { return activeMeasurementUnit; }
            set
            {
                if (Set(() => ActiveMeasurementUnit, ref activeMeasurementUnit, value))
                {
                    ServiceManager.GetService<IEventAggregator>().GetEvent<MeasurementUnitChangedEvent>().Publish(new MeasurementUnitEventArgs(this, ActiveMeasurementUnit));

                    if (StatusBar != null)
                    {
                        (StatusBar as ScanHomeStatusBarViewModel).ActiveMeasurementUnit = ActiveMeasurementUnit;
                    }

                    NotifyPropertyChanged(() => ActiveMeasurementUnitName);

                    this.ForceDraw();
                }
            }
        }

        /// <summary>
        /// Returns an empty string when no unit is set; otherwise it returns the unit's large-unit
        /// name.
        /// </summary>
        public string ActiveMeasurementUnitName
        {
            get
            {
                if (ActiveMeasurementUnit != null)
                    return ActiveMeasurementUnit.LargeUnitName;

                return "";
            }
        }
        #endregion

        #region ScanHome

        #region Content
        private Visibility rulerGridVisibility;
        public Visibility RulerGridVisibility
        {
            get { return rulerGridVisibility; }
            set
            {
                Set(() => RulerGridVisibility, ref rulerGridVisibility, value);
            }
        }

        private float verticalScaleHack;
        public float VerticalScaleHack
        {
            get { return verticalScaleHack; }
            set
            {
                Set(() => VerticalScaleHack, ref verticalScaleHack, value);
            }
        }

        private float horizontalScaleHack;
        public float HorizontalScaleHack
        {
            get { return horizontalScaleHack; }
            set
            {
                Set(() => HorizontalScaleHack, ref horizontalScaleHack, value);
            }
        }

        private bool topRulerVisible = true;
        public bool TopRulerVisible
        {
            get { return topRulerVisible; }
            set
            {
                Set(() => TopRulerVisible, ref topRulerVisible, value);
            }
        }

        private bool sideRulerVisible = true;
        public bool SideRulerVisible
        {
            get { return sideRulerVisible; }
            set
            {
                Set(() => SideRulerVisible, ref sideRulerVisible, value);
            }
        }

        private bool invertOrientation = true;
        public bool InvertOrientation
        {
            get { return invertOrientation; }
            set
            {
                Set(() => InvertOrientation, ref invertOrientation, value);
            }
        }

        private bool invertBackground = false;
        /// <summary>
        /// Only a CScanRenderer receives this value; with a BScanRenderer the flag is stored here
        /// alone. Unlike BackgroundVisible, a change is not written back to user settings.
        /// </summary>
        public bool InvertBackground
        {
            get { return invertBackground; }
            set
            {
                if (Set(() => InvertBackground, ref invertBackground, value))
                {
                    if (ScanRenderer is CScanRenderer)
                    {
                        (this.ScanRenderer as CScanRenderer).InvertBackground = value;
                    }
                }
            }
        }


        private bool invertValues = false;
        public bool InvertValues
        {
            get { return invertValues; }
            set
            {
                Set(() => InvertValues, ref invertValues, value);
            }
        }
              
        private bool backgroundVisible;
        /// <summary>
        /// A change is saved as the "Background visible" user setting for this scan; assigning the
        /// same value writes nothing.
        /// </summary>
        public bool BackgroundVisible
        {
            get { return backgroundVisible; }
            set
            {
                if (Set(() => BackgroundVisible, ref backgroundVisible, value))
                {
                    this.SetUserSetting("Background visible", value);
                }
            }
        }

        private double displayZoom;
        public double DisplayZoom
        {
            get { return displayZoom; }
            set
            {
                // ScanRenderer must already exist when this changes, since the value is forwarded
                // to it before redrawing.
                if (Set(() => DisplayZoom, ref displayZoom, value))
                {
                    ScanRenderer.DisplayZoom = value;
                    ForceDraw();
                }
            }
        }

        private Point displayCenter;
        public Point DisplayCenter
        {
            get { return displayCenter; }
            set
            {
                if (Set(() => DisplayCenter, ref displayCenter, value))
                {
                    ScanRenderer.DisplayCenter = value;
                    ForceDraw();
                }
            }
        }


        /// <summary>
        /// A counter that ForceDraw increments; its value matters only in that it changes on every
        /// call.
        /// </summary>
        private long renderCount = 0;
        public long RenderCount
        {
            get { return renderCount; }
            set
            {
                Set(() => RenderCount, ref renderCount, value);
            }
        }

        private Cursor activeCursor;
        public Cursor ActiveCursor
        {
            get { return activeCursor; }
            set
            {
                Set(() => ActiveCursor, ref activeCursor, value);
            }
        }

        private IScanRenderer scanRenderer;
        public IScanRenderer ScanRenderer
        {
            get { return scanRenderer; }
            set
            {
                Set(() => ScanRenderer, ref scanRenderer, value);
            }
        }


        /// <summary>
        /// Fetches the inspection this scan belongs to, using the scan's InspectionId, and disposes
        /// the controller afterwards.
        /// </summary>
        private void LoadInspection()
        {
            using (var controller = new InspectionController())
            {
                inspection = controller.GetInspection(Scan.InspectionId);
            }
        }


        /// <summary>
        /// GetPath fills the list with the inspection's location path, and the scan name is
        /// appended as the last segment.
        /// </summary>
        private void LoadNavigationPath()
        {
            using (var controller = new LocationController())
            {
                var path = new List<string>();
                controller.GetPath(inspection, path);
                path.Add(Scan.Name);

                NavigationPath = path.ToArray();
            }
        }

        #region Settings
        /// <summary>
        /// User settings are keyed by the active user, the setting name, this scan's id and the
        /// constant 102. defaultValue is returned when the controller has no stored value.
        /// </summary>
        public T GetUserSetting<T>(string name, T defaultValue)
        {
            using (var controller = new ConfigurationController())
            {
                return controller.GetUserSettingValueOrDefault<T>(UserContext.ActiveUser, name, Scan.Id, 102, defaultValue);
            }
        }

        public void SetUserSetting(string name, object value)
        {
            using (var controller = new ConfigurationController())
            {
                controller.SetUserSettingValue(UserContext.ActiveUser, name, Scan.Id, 102, value);
            }
        }
        #endregion

        #region Configuration
        /// <summary>
        /// Global settings for the active layer, keyed by scan id and 102. A missing or blank
        /// gradient falls back to GradientData.FromDefault. Does nothing when no layer is active.
        /// </summary>
        private void LoadLayerConfig()
        {
            using (var controller = new ConfigurationController())
            {
                if (ActiveScanLayer != null)
                {
                    int layerId = ActiveScanLayer.LayerNumber;


                    var gradientKey = string.Format("Scan Gradient Layer {0}", layerId);
                    var gradientXml = controller.GetGlobalSettingValueOrDefault(gradientKey, Scan.Id, 102, "");

                    var glData = GradientData.FromDefault();

                    if (!string.IsNullOrWhiteSpace(gradientXml))
                    {
                        glData = GradientData.FromXml(gradientXml);

                    }
                    // A B-scan keeps the fixed gradient from LoadBScanGradient, so the stored
                    // per-layer gradient is read but not applied to it.
                    if (!(ScanRenderer is BScanRenderer))
                    {
                        GradientData = glData;
                    }

                    LoadFilters(new ObservableCollection<Filter>(), layerId);

                }
            }
        }

        /// <summary>
        /// Stores the active layer number, its gradient XML and its filter pipeline. It reads
        /// gradientData directly, so a gradient must be set whenever a layer is active.
        /// </summary>
        private void SaveLayerConfig()
        {
            using (var controller = new ConfigurationController())
            {
                if (ActiveScanLayer != null)
                {
                    int layerId = ActiveScanLayer.LayerNumber;

                    controller.SetGlobalSettingValue("Scan Scan Layer", Scan.Id, 102, layerId);

                    var gradientKey = string.Format("Scan Gradient Layer {0}", layerId);

                    controller.SetGlobalSettingValue(gradientKey, Scan.Id, 102, gradientData.ToXml());

                    SaveFilters(layerId);
                }
            }
        }

        /// <summary>
        /// Writes the renderer's current pipeline as XML under the same per-layer key that
        /// LoadFilters reads back.
        /// </summary>
        private void SaveFilters(int layerId)
        {
            using (var controller = new ConfigurationController())
            {
                var key = string.Format("Filter Pipeline Layer {0}", layerId);
                controller.SetGlobalSettingValue(key, Scan.Id, 102, ScanRenderer.FilterPipeline.SerializeFiltersToXml());
            }
        }


        #endregion

        #region Cool Stuff
        /// <summary>
        /// Requests a redraw by changing RenderCount through its notifying setter. It can be called
        /// before ScanRenderer exists, since it touches only the counter.
        /// </summary>
        public void ForceDraw()
        {
            RenderCount++;
        }

        #endregion

        #region Has Document
        public object GetProperties()
        {
            return this.scanProperties;
        }
        #endregion

        #endregion

        #endregion
    }
}
