using ActiproSoftware.Windows.Shapes;
using ZENRITIX.Core.Controls;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Graphics.Filters;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Core.WPF;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Graphics.Rendering;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.Graphics.Shapes.Handles;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.CoreModules.ViewModels.Dialogs;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Generators;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions;
using ZENRITIX.CoreModules.ViewModels.Tools;
using ZENRITIX.CoreModules.Views.Documents;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Helpers;
using ZENRITIX.Data.Model;
using ZENRITIX.Framework;
using View = ZENRITIX.Data.EF.View;
using ZENRITIX.Framework.Events;
using SharpDX.Toolkit.Graphics;
using Milabex;
using Milabex.Core;
using Milabex.WPF;
using Milabex.WPF.Controls;
using Milabex.WPF.Core;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using Milabex.WPF.XAML;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome
{
    /// <summary>
    /// Layout home view model class
    /// </summary>
    public class LayoutHomeViewModel : DocumentItemViewModel, IHasProperties, IMeasurementHost
    {
        /// <summary>
        /// Defines the default font size 
        /// </summary>
        private const int DEFAULT_FONT_SIZE = 48;
        /// <summary>
        /// Defines the default screen output image size when copying or exporting the sceen or layout view
        /// </summary>
        private const int MAX_OUTPUT_IMAGE_SIZE = 1280;
        /// <summary>
        /// Defines temporary page zoom constant
        /// </summary>
        private const double PAGE_ZOOM_FACTOR = 1.5;
        /// <summary>
        /// Layout manager
        /// </summary>
        public LayoutManager LayoutManager { get; private set; }
        /// <summary>
        /// Layout drop handler
        /// </summary>
        public LayoutDropHandler LayoutDropHandler { get; private set; }
        /// <summary>
        /// Available views for this block.
        /// </summary>
        public ObservableCollection<View> AvailableViews { get; private set; } = new ObservableCollection<View>();
        /// <summary>
        /// Window manager service
        /// </summary>
        private IWindowManagerService windowManagerService;
        /// <summary>
        /// Filter pipeline service
        /// </summary>
        private IFilterPipelineService filterPipelineService;
        /// <summary>
        /// Gradiend data used by the plot
        /// </summary>
        private GradientData gradientData;
        /// <summary>
        /// Gets or sets the gradient data
        /// </summary>
        public GradientData GradientData
        {
            get 
            {
                return gradientData; 
            }
            set 
            {
                if(Set(() => GradientData, ref gradientData, value))
                {
                    LayoutManager.Renderer.GradientData = GradientData;
                    ServiceManager.GetService<IEventAggregator>().GetEvent<GradientDataActivatedEvent>().Publish(new GradientDataEventArgs(GradientData, false));
                }
            }
        }
        /// <summary>
        /// Holds the default view
        /// </summary>
        private View defaultView;
        /// <summary>
        /// Grid start X
        /// </summary>
        private double gridStartX;
        /// <summary>
        /// Gets or sets the LayoutGridStartXProperty
        /// </summary>
        public double GridStartX
        {
            get { return gridStartX; }
            set { Set(() => GridStartX, ref gridStartX, value); }
        }
        /// <summary>
        /// Grid end X
        /// </summary>
        private double gridEndX;
        /// <summary>
        /// Gets or sets the LayoutGridEndXProperty
        /// </summary>
        public double GridEndX
        {
            get { return gridEndX; }
            set { Set(() => GridEndX, ref gridEndX, value); }
        }
        /// <summary>
        /// Grid start Y
        /// </summary>
        private double gridStartY;
        /// <summary>
        /// Gets or sets the LayoutGridStartYProperty
        /// </summary>
        public double GridStartY
        {
            get { return gridStartY; }
            set { Set(() => GridStartY, ref gridStartY, value); }
        }
        /// <summary>
        /// Grid end Y
        /// </summary>
        private double gridEndY;
        /// <summary>
        /// Gets or sets the LayoutGridEndYProperty
        /// </summary>
        public double GridEndY
        {
            get { return gridEndY; }
            set { Set(() => GridEndY, ref gridEndY, value); }
        }
        /// <summary>
        /// Ruler start X
        /// </summary>
        private double rulerStartX;
        /// <summary>
        /// Gets or sets the LayoutRulerStartXProperty
        /// </summary>
        public double RulerStartX
        {
            get { return rulerStartX; }
            set { Set(() => RulerStartX, ref rulerStartX, value); }
        }
        /// <summary>
        /// Ruler end X
        /// </summary>
        private double rulerEndX;
        /// <summary>
        /// Gets or sets the LayoutRulerEndXProperty
        /// </summary>
        public double RulerEndX
        {
            get { return rulerEndX; }
            set { Set(() => RulerEndX, ref rulerEndX, value); }
        }
        /// <summary>
        /// Ruler start Y
        /// </summary>
        private double rulerStartY;
        /// <summary>
        /// Gets or sets the LayoutRulerStartYProperty
        /// </summary>
        public double RulerStartY
        {
            get { return rulerStartY; }
            set { Set(() => RulerStartY, ref rulerStartY, value); }
        }
        /// <summary>
        /// Ruler end Y
        /// </summary>
        private double rulerEndY;
        /// <summary>
        /// Gets or sets the LayoutRulerEndYProperty
        /// </summary>
        public double RulerEndY
        {
            get { return rulerEndY; }
            set { Set(() => RulerEndY, ref rulerEndY, value); }
        }
        /// <summary>
        /// Major units
        /// </summary>
        private double rulerMajorInterval;
        /// <summary>
        /// Gets or sets the LayoutRulerMajorIntervalProperty
        /// </summary>
        public double RulerMajorInterval
        {
            get { return rulerMajorInterval; }
            set { Set(() => RulerMajorInterval, ref rulerMajorInterval, value); }
        }
        /// <summary>
        /// Minor units
        /// </summary>
        private double rulerMinorInterval;
        /// <summary>
        /// Gets or sets the LayoutRulerMinorIntervalProperty
        /// </summary>
        public double RulerMinorInterval
        {
            get { return rulerMinorInterval; }
            set { Set(() => RulerMinorInterval, ref rulerMinorInterval, value); }
        }
        /// <summary>
        /// Indicates if the layout is in report mode
        /// </summary>
        public bool ReportMode { get; private set; }
        /// <summary>
        /// Indicates if this document is in Select mode
        /// </summary>
        private bool selectModeActive;
        /// <summary>
        /// Gets or sets the SelectModeActiveProperty
        /// </summary>
        public bool SelectModeActive
        {
            get { return selectModeActive; }
            set { Set(() => SelectModeActive, ref selectModeActive, value); }
        }
        /// <summary>
        /// Indicates if this document is in Drag mode
        /// </summary>
        private bool dragModeActive;
        /// <summary>
        /// Gets or sets the DragModeActiveProperty
        /// </summary>
        public bool DragModeActive
        {
            get { return dragModeActive; }
            set { Set(() => DragModeActive, ref dragModeActive, value); }
        }
        /// <summary>
        /// Indicates if this document is in Rectangle Select mode
        /// </summary>
        private bool rectangleSelectModeActive;
        /// <summary>
        /// Gets or sets the RectangleSelectModeActiveProperty
        /// </summary>
        public bool RectangleSelectModeActive
        {
            get { return rectangleSelectModeActive; }
            set { Set(() => RectangleSelectModeActive, ref rectangleSelectModeActive, value); }
        }
        private DocumentToolMode documentToolMode;
        /// <summary>
        /// Gets or sets the DocumentToolMode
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
                            break;
                        case DocumentToolMode.Drag:
                            SelectModeActive = false;
                            DragModeActive = true;
                            RectangleSelectModeActive = false;
                            break;
                        case DocumentToolMode.RectangleSelect:
                            SelectModeActive = false;
                            DragModeActive = false;
                            RectangleSelectModeActive = true;
                            break;
                        case DocumentToolMode.None:
                            SelectModeActive = false;
                            DragModeActive = false;
                            RectangleSelectModeActive = false;
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Indicates if the vertical and horizintal rulers are visible
        /// </summary>
        private bool topRulerVisible = true;

        /// <summary>
        /// Gets or sets the TopRulerVisible
        /// </summary>
       public bool TopRulerVisible
        {
            get { return topRulerVisible; }
            set { Set(() => TopRulerVisible, ref topRulerVisible, value); }
        }
        /// <summary>
        /// Indicates if the side ruler is visible
        /// </summary>
        private bool sideRulerVisible = true;
        /// <summary>
        /// Gets or sets the SideRulerVisible
        /// </summary>
        public bool SideRulerVisible
        {
            get { return sideRulerVisible; }
            set { Set(() => SideRulerVisible, ref sideRulerVisible, value); }
        }
        /// <summary>
        /// Inverts the orientation
        /// </summary>
        private bool invertOrientation = true;
        /// <summary>
        /// Gets or sets the InvertOrientation 
        /// </summary>
        public bool InvertOrientation
        {
            get { return invertOrientation; }
            set { Set(() => InvertOrientation, ref invertOrientation, value); }
        }
        /// <summary>
        /// Sets if the background should be inverted
        /// </summary>
        public bool InvertBackground
        {
            get { return LayoutManager.Settings.InvertBackground; }
        }
        /// <summary>
        /// Specifies if the values should be inverted
        /// </summary>
        private bool invertValues;
        /// <summary>
        /// Gets or sets the invert values flag
        /// </summary>
        public bool InvertValues
        {
            get { return invertValues; }
            set { Set(() => InvertValues, ref invertValues, value); }
        }
        /// <summary>
        /// Sets if the background should be visible
        /// </summary>
        public bool BackgroundVisible
        {
            get { return LayoutManager.Settings.BackgroundVisible; }
        }
        /// <summary>
        /// Gets or sets the DisplayZoom
        /// </summary>
        public double DisplayZoom
        {
            get { return LayoutManager.Renderer.DisplayZoom; }
            set
            {
                LayoutManager.Renderer.DisplayZoom = value;
                ForceDraw();
            }
        }
        /// <summary>
        /// Gets or sets the DisplayCenter
        /// </summary>
        public Point DisplayCenter
        {
            get { return LayoutManager.Renderer.DisplayCenter; }
            set
            {
                LayoutManager.Renderer.DisplayCenter = value;
                ForceDraw();
            }
        }
        /// <summary>
        /// Gets or sets the current document cursor
        /// </summary>
        private Cursor activeCursor;
        /// <summary>
        /// Gets or sets ActiveCursorProperty
        /// </summary>
        public Cursor ActiveCursor
        {
            get
            {
                return activeCursor;
            }
            set
            {
                Set(() => ActiveCursor, ref activeCursor, value);
            }
        }
        /// <summary>
        /// Gets the available fonts
        /// </summary>
        public string[] AvailableFonts
        {
            get
            {
                return availableFonts;
            }
        }
        /// <summary>
        /// Field that stores all availablefonts on the system
        /// </summary>
        private string[] availableFonts;
        /// <summary>
        /// Defines the set font
        /// </summary>
        private string selectedFont = "Calibri";
        /// <summary>
        /// Gets or sets the set font
        /// </summary>
        public string SelectedFont
        {
            get
            {
                return selectedFont;
            }
            set
            {
                if (Set(() => SelectedFont, ref selectedFont, value))
                {
                    ApplyFont();
                }
            }
        }
        /// <summary>
        /// Get the available font sizes
        /// </summary>
        public int[] AvailableFontSizes
        {
            get
            {
                return availableFontSizes;
            }
        }
        /// <summary>
        /// Defines the available font sizes
        /// </summary>
        private int[] availableFontSizes =
            {
                8,
                9,
                10,
                11,
                12,
                14,
                16,
                18,
                20,
                22,
                24,
                26,
                28,
                36,
                48,
                72,
                84,
                96,
                108,
                144,
                192,
                216,
                288,
                350,
                400,
                500,
                600,
                700
            };
        /// <summary>
        /// Defines the set font size
        /// </summary>
        public int selectedFontSize = DEFAULT_FONT_SIZE;
        /// <summary>
        /// Gets or sets the set font size
        /// </summary>
        public int SelectedFontSize
        {
            get
            {
                return selectedFontSize;
            }
            set
            {
                if (Set(() => SelectedFontSize, ref selectedFontSize, value))
                {
                    ApplyFont();
                }
            }
        }
        /// <summary>
        /// Applies the selected font to selected shapes
        /// </summary>
        private void ApplyFont()
        {
            if(LayoutManager.Selection.Count == 1)
            {
                IRequiresFont rf = LayoutManager.Selection.SelectedItems.First() as IRequiresFont;
                if(rf != null)
                {
                    if(rf.FontName != SelectedFont || rf.FontSize != SelectedFontSize)
                    {
                        LayoutManager.ActionManager.Execute(new EditFontPropertiesAction(
                                        LayoutManager,
                                        rf,
                                        SelectedFont,
                                        SelectedFontSize), true);
                        ForceDraw();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the font without an undo
        /// </summary>
        /// <param name="fontName">Name</param>
        /// <param name="fontSize">Size</param>
        internal void SetFontProperties(string fontName, int fontSize)
        {
            selectedFont = fontName;
            selectedFontSize = fontSize;
            NotifyPropertyChanged(() => SelectedFont);
            NotifyPropertyChanged(() => SelectedFontSize);
        }
        /// <summary>
        /// Indicates if the context menu is visible
        /// </summary>
        private bool isContextMenuVisible;
        /// <summary>
        /// Gets or sets the IsContextMenuVisibleProperty
        /// </summary>
        public bool IsContextMenuVisible
        {
            get { return isContextMenuVisible; }
            set { Set(() => IsContextMenuVisible, ref isContextMenuVisible, value); }
        }
        /// <summary>
        /// Gets or sets if the mouse is active "inside" the layout home view model
        /// </summary>
        private bool mouseActive;
        /// <summary>
        /// Gets or sets MouseActiveProperty
        /// </summary>
        public bool MouseActive 
        {
            get
            {
                return mouseActive;
            }
            set
            {
                if(Set(() => MouseActive, ref mouseActive, value))
                {
                    NotifyPropertyChanged(() => CursorQueryVisible);
                }
            }
        }

        /// <summary>
        /// Gets or sets if the cursor query is enabled
        /// </summary>
        private bool cursorQueryEnabled;
        /// <summary>
        /// Gets or sets CursorQueryEnabledProperty
        /// </summary>
        public bool CursorQueryEnabled
        {
            get
            {
                return cursorQueryEnabled;
            }
            set
            {
                if(Set(() => CursorQueryEnabled, ref cursorQueryEnabled, value))
                {
                    NotifyPropertyChanged(() => CursorQueryVisible);
                }
            }
        }

        /// <summary>
        /// Gets if the cursor query is visibile
        /// </summary>
        public bool CursorQueryVisible
        {
            get { return mouseActive && cursorQueryEnabled; }
        }
        /// <summary>
        /// Holds the current cursor data
        /// </summary>
        private CursorQueryData cursorQueryData = new CursorQueryData();
        /// <summary>
        /// Gets or sets the CursorQueryData
        /// </summary>
        public CursorQueryData CursorQueryData
        {
            get
            {
                return cursorQueryData;
            }
            set
            {
                Set(() => CursorQueryData, ref cursorQueryData, value);
            }
        }
        /// <summary>
        /// Gets the context menu items
        /// </summary>
        public ObservableCollection<LayoutContextMenuItem> ContextMenuItems
        {
            get { return contextMenuItems; }
        }
        /// <summary>
        /// Holds all context menu items
        /// </summary>
        private ObservableCollection<LayoutContextMenuItem> contextMenuItems = new ObservableCollection<LayoutContextMenuItem>();
        /// <summary>
        /// List of available measurement units
        /// </summary>
        private MeasurementUnit[] availableMeasurementUnits = new MeasurementUnit[]
        {
                MeasurementUnit.Metric,
                MeasurementUnit.Imperial
        };
        /// <summary>
        /// Gets the list of available measurement units
        /// </summary>
        public MeasurementUnit[] AvailableMeasurementUnits
        {
            get { return availableMeasurementUnits; }
            set { Set(() => this.AvailableMeasurementUnits, ref availableMeasurementUnits, value); }
        }
        /// <summary>
        /// Gets or sets the active measurement unit
        /// </summary>
        private MeasurementUnit activeMeasurementUnit;
        /// <summary>
        /// Gets or sets the selected measurement unit
        /// </summary>
        public MeasurementUnit ActiveMeasurementUnit
        {
            get
            {
                return activeMeasurementUnit;
            }
            set
            {
                if (Set(() => ActiveMeasurementUnit, ref activeMeasurementUnit, value))
                {
                    LayoutManager.MeasurementUnit = ActiveMeasurementUnit;
                    ServiceManager.GetService<IEventAggregator>().GetEvent<MeasurementUnitChangedEvent>().Publish(new MeasurementUnitEventArgs(this, ActiveMeasurementUnit));
                    if (this.StatusBar != null)
                    {
                        (this.StatusBar as LayoutHomeStatusBarViewModel).ActiveMeasurementUnit = this.ActiveMeasurementUnit;
                    }
                    NotifyPropertyChanged(() => this.ActiveMeasurementUnitName);
                    ForceDraw();
                }
            }
        }
        /// <summary>
        /// Gets the name of the large measurement unit
        /// </summary>
        public string ActiveMeasurementUnitName
        {
            get { return ActiveMeasurementUnit.LargeUnitName; }
        }
        /// <summary>
        /// Ruler grid visibility
        /// </summary>
        private System.Windows.Visibility rulerGridVisibility;
        /// <summary>
        /// Gets or sets the RulerGridVisibility
        /// </summary>
        public System.Windows.Visibility RulerGridVisibility
        {
            get { return rulerGridVisibility; }
            set { Set(() => this.RulerGridVisibility, ref rulerGridVisibility, value); }
        }
        /// <summary>
        /// Vertical scale hack
        /// </summary>
        private float verticalScaleHack;
        /// <summary>
        /// Gets or sets the VerticalScaleHack
        /// </summary>
        public float VerticalScaleHack
        {
            get { return verticalScaleHack; }
            set { Set(() => this.VerticalScaleHack, ref verticalScaleHack, value); }
        }
        /// <summary>
        /// Horizontal scale hack
        /// </summary>
        private float horizontalScaleHack;
        /// <summary>
        /// Gets or sets the HorizontalScaleHack
        /// </summary>
        public float HorizontalScaleHack
        {
            get { return horizontalScaleHack; }
            set { Set(() => this.HorizontalScaleHack, ref horizontalScaleHack, value); }
        }
        /// <summary>
        /// Locks the presented shape to the active A-Scan presentation
        /// </summary>
        public bool AScanLockActive
        {
            get { return this.LayoutManager.AScanLockActive; }
        }
        /// <summary>
        /// Holds the custom origin shape
        /// </summary>
        private CustomOriginShape customOriginShape;
        /// <summary>
        /// Holds the custom origin
        /// </summary>
        private Point customOrigin;
        /// <summary>
        /// Gets or sets the CustomOrigin
        /// </summary>
        public Point CustomOrigin
        {
            get 
            { 
                return LayoutManager.Renderer.CustomOrigin; 
            }
            set 
            {
                if (Set(() => CustomOrigin, ref customOrigin, value) && !ReportMode)
                {
                    if (customOriginShape != null)
                    {
                        LayoutManager.Renderer.RemoveShape(customOriginShape);
                    }
                    if (customOrigin.X != 0 || customOrigin.Y != 0)
                    {
                        customOriginShape = new CustomOriginShape(customOrigin, LayoutManager);
                        LayoutManager.Renderer.AddShape(customOriginShape, true);
                        (this.StatusBar as LayoutHomeStatusBarViewModel).CustomOrigin = customOrigin;
                    }
                    else
                    {
                        customOriginShape = null;
                        (this.StatusBar as LayoutHomeStatusBarViewModel).CustomOrigin = null;
                    }
                    LayoutManager.Renderer.CustomOrigin = value;
                }
            }
        }
        /// <summary>
        /// Holds the active view
        /// </summary>
        internal View activeView;
        /// <summary>
        /// Property activeViewProperty
        /// </summary>
        /// 

        public View ActiveView
        {
            get { return activeView; }
            set
            {
                if (ActiveView != null && activeView != LayoutManager.Renderer.EmptyView && activeView != value)
                {
                    SaveViewConfiguration();
                }
                if (Set(() => ActiveView, ref activeView, value))
                {
                    this.LayoutManager.Renderer.ActiveView = ActiveView;
                    this.LayoutManager.Selection.Clear();
                    LoadViewConfiguration();
                    ServiceManager.GetService<IEventAggregator>().GetEvent<LayoutViewSelectedEvent>().Publish(new LayoutViewEventArgs(this.LayoutManager.Layout, ActiveView));
                    ForceDraw();
                    if (ActiveView != null)
                    {
                        LayoutManager.Renderer.ShapeManager.RefreshContentWindows();
                    }
                }
            }
        }
        /// <summary>
        /// Sets the current active view by identifier 
        /// </summary>
        /// <param name="id">View identifier</param>
        private void SetActiveView(int id)
        {
            View view = FindViewById(id);
            this.ActiveView = view;
        }
        /// <summary>
        /// Locates a view in the available views
        /// </summary>
        /// <param name="id">View ID</param>
        /// <returns>A view</returns>
        private View FindViewById(int id)
        {
            foreach(View item in AvailableViews)
            {
                if(item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Sets the view
        /// </summary>
        /// <param name="view">View</param>
        public void SetView(View view)
        {
            if(!AScanLockActive)
            {
                if (view == null)
                {
                    ActiveView = this.LayoutManager.Renderer.EmptyView;
                }
                else
                {
                    ActiveView = FindViewById(view.Id);
                }
            }
        }
        /// <summary>
        /// Gets the dxf rendered bitmap
        /// </summary>
        public BitmapSource DXFBitmap
        {
            get
            {
                return LayoutManager.Renderer.DXFRenderer.BitmapSource;
            }
        }
        /// <summary>
        /// Gets the layout renderer
        /// </summary>
        public LayoutRenderer LayoutRenderer
        {
            get
            {
                return LayoutManager.Renderer;
            }
        }
        /// <summary>
        /// Defines the render count property that is used to let the GUI know when to cycle the rendered count
        /// </summary>
        private long renderCount;
        /// <summary>
        /// Gets or sets the RenderCount
        /// </summary>
        public long RenderCount
        {
            get { return renderCount; }
            set
            {
                Set(() => RenderCount, ref renderCount, value);
            }
        }
        /// <summary>
        /// Gets the plate identifier
        /// </summary>
        public int ItemId
        {
            get { return LayoutManager.Layout.Id; }
        }
        /// <summary>
        /// Holds the mouse position, used by the hack to center the rendering
        /// </summary>
        private Point mousePosition;

        /// <summary>
        /// Gets or sets the mouse position
        /// </summary>
        public Point MousePosition
        {
            get { return mousePosition; }
            set { Set(() => MousePosition, ref mousePosition, value); }
        }
        /// <summary>
        /// Constructs the Layout home view model
        /// </summary>
        /// <param name="layoutManager">Layout manager</param>
        /// <param name="view">Default view</param>
        /// <param name="reportMode">Report mode</param>
        public LayoutHomeViewModel(LayoutManager layoutManager, View view, bool reportMode = false)
        {

            this.ReportMode = reportMode;
            this.LayoutManager = layoutManager;
            this.LayoutManager.Renderer.Loaded += Renderer_Loaded;
            
            this.defaultView = view;

            this.CalculateTitle(LayoutManager.Layout.Name);

            LoadServices();

            if (!reportMode)
            {
                LayoutDropHandler = new LayoutDropHandler(LayoutManager);
                
                CreateStatusBar();

                windowManagerService.ShowWaitMessage(TranslationManager.Instance.Translate("Loading_layout"), false, false, false);

                SubscribeEvents();
                SetInitialState();
                LoadNavigationPath();
                this.GradientData = GradientData.FromDefault();
            }
        }
        /// <summary>
        /// Event handler that fires when the renderer is loaded and ready to be used
        /// </summary>
        private void Renderer_Loaded(object sender, EventArgs e)
        {
            ConfigureViews();
            DoSetToolMode("Select");
            StatusBar.StatusText = "Ready";
            this.ActiveMeasurementUnit = this.LayoutManager.MeasurementUnit;
            ForceDraw();
        }

        /// <summary>
        /// Configures the view
        /// </summary>
        public void ConfigureViews()
        {
            LoadAvailableViews();
            if (defaultView != null)
            {
                ActiveView = FindViewById(defaultView.Id);
            }
            else
            {
                ActiveView = LayoutManager.Renderer.EmptyView;
            }
        }
        /// <summary>
        /// Creates the status bar
        /// </summary>
        protected override void CreateStatusBar()
        {
            this.StatusBar = new LayoutHomeStatusBarViewModel();
            this.StatusBar.StatusText = "Loading";
        }
        /// <summary>
        /// Intializes the view model
        /// </summary>
        protected override void CalculateTitle(string name)
        {
            Title = string.Format("{0} : {1}", TranslationManager.Instance.Translate("Layout"), name);
        }
        /// <summary>
        /// Subscribes to required events
        /// </summary>
        private void SubscribeEvents()
        {
            IEventAggregator agg = ServiceManager.GetService<IEventAggregator>();
            agg.GetEvent<PropertyEditorPropertyChangedEvent>().Subscribe(OnPropertyEditorItemChanged);
            agg.GetEvent<LocationExplorerSelectionModifiedEvent>().Subscribe(OnLocationExplorerSelectionModified);
            agg.GetEvent<TextureLoaderJobsWaitingEvent>().Subscribe(OnTextureLoaderJobsWaiting);
            agg.GetEvent<ImportCompletedEvent>().Subscribe(OnImportCompleted);
            agg.GetEvent<ExportInspectionStartedEvent>().Subscribe(OnExportInspectionStarted);
            agg.GetEvent<DocumentItemOpenedEvent>().Subscribe(OnDocumentItemOpened);
            agg.GetEvent<DocumentItemActivatedEvent>().Subscribe(OnDocumentItemActivated);
            agg.GetEvent<DocumentItemDeactivatedEvent>().Subscribe(OnDocumentItemDeactivated);
            agg.GetEvent<DocumentItemClosingEvent>().Subscribe(OnDocumentItemClosing);
            agg.GetEvent<DocumentItemClosedEvent>().Subscribe(OnDocumentItemClosed);    
            agg.GetEvent<ShellWindowClosingEvent>().Subscribe(OnShellWindowClosing);
            agg.GetEvent<LayoutViewsModifiedEvent>().Subscribe(OnLayoutViewsModified);
            agg.GetEvent<LayoutSettingChangedEvent>().Subscribe(OnLayoutSettingChanged);
            agg.GetEvent<GradientDataChangedEvent>().Subscribe(OnGradientDataChanged);
            agg.GetEvent<FilterPipelineChangedEvent>().Subscribe(OnFilterPipelineChanged);
            agg.GetEvent<FilterPipelineFilterChangedEvent>().Subscribe(OnFilterPipelineFilterChanged);
            agg.GetEvent<CompassRotationChangedEvent>().Subscribe(OnCompassRotationChanged);
            agg.GetEvent<ScanRenamedEvent>().Subscribe(OnScanRenamed);
            agg.GetEvent<SelectionModifiedEvent>().Subscribe(OnSelectionModified);
            agg.GetEvent<SelectionBoundsChangedEvent>().Subscribe(OnSelectionBoundsChanged);
            agg.GetEvent<ToolItemClosingEvent>().Subscribe(OnToolItemClosing);
        }
        /// <summary>
        /// Event handler that fires when compass rotation change events fire
        /// </summary>
        private void OnCompassRotationChanged(CompassEventArgs obj)
        {
            if(obj.TargetDocument == this)
            {
                LayoutManager.Settings.TankNorth = obj.Rotation;
            }
        }
        /// <summary>
        /// Event dispatched when the layout setting changes
        /// </summary>
        /// <param name="obj">Event args</param>
        private void OnLayoutSettingChanged(LayoutSettingChangedEventArgs obj)
        {
            if(obj.Layout.Equals(LayoutManager.Layout))
            {
                switch (obj.PropertyName)
                {
                    case nameof(DisplayZoom):
                    case nameof(DisplayCenter):
                    case "LAYOUT":
                    case nameof(DXFBitmap):
                        if (!LayoutManager.IsLoading)
                        {
                            ForceDraw();
                        }
                        break;
                    default:
                        break;
                }
                RaisePropertyChanged(obj.PropertyName);
            }
        }
         /// <summary>
        /// Unsubscribes form required events
        /// </summary>
        private void UnsubscribeEvents()
        {
            IEventAggregator agg = ServiceManager.GetService<IEventAggregator>();
            agg.GetEvent<PropertyEditorPropertyChangedEvent>().Unsubscribe(OnPropertyEditorItemChanged);
            agg.GetEvent<LocationExplorerSelectionModifiedEvent>().Unsubscribe(OnLocationExplorerSelectionModified);
            agg.GetEvent<TextureLoaderJobsWaitingEvent>().Unsubscribe(OnTextureLoaderJobsWaiting);
            agg.GetEvent<ImportCompletedEvent>().Unsubscribe(OnImportCompleted);
            agg.GetEvent<ExportInspectionStartedEvent>().Unsubscribe(OnExportInspectionStarted);
            agg.GetEvent<DocumentItemOpenedEvent>().Unsubscribe(OnDocumentItemOpened);
            agg.GetEvent<DocumentItemActivatedEvent>().Unsubscribe(OnDocumentItemActivated);
            agg.GetEvent<DocumentItemDeactivatedEvent>().Unsubscribe(OnDocumentItemDeactivated);
            agg.GetEvent<DocumentItemClosingEvent>().Unsubscribe(OnDocumentItemClosing);  
            agg.GetEvent<ShellWindowClosingEvent>().Unsubscribe(OnShellWindowClosing);
            agg.GetEvent<LayoutViewsModifiedEvent>().Unsubscribe(OnLayoutViewsModified);
            agg.GetEvent<LayoutSettingChangedEvent>().Unsubscribe(OnLayoutSettingChanged);
            agg.GetEvent<GradientDataChangedEvent>().Unsubscribe(OnGradientDataChanged);
            agg.GetEvent<FilterPipelineChangedEvent>().Unsubscribe(OnFilterPipelineChanged);
            agg.GetEvent<FilterPipelineFilterChangedEvent>().Unsubscribe(OnFilterPipelineFilterChanged);
            agg.GetEvent<CompassRotationChangedEvent>().Unsubscribe(OnCompassRotationChanged);
            agg.GetEvent<ScanRenamedEvent>().Unsubscribe(OnScanRenamed);
            agg.GetEvent<SelectionModifiedEvent>().Unsubscribe(OnSelectionModified);
            agg.GetEvent<SelectionBoundsChangedEvent>().Unsubscribe(OnSelectionBoundsChanged);
            agg.GetEvent<ToolItemClosingEvent>().Unsubscribe(OnToolItemClosing);
        }
        /// <summary>
        /// Event dispatched when the new a-scan view is closing, maybe we should unlock
        /// </summary>
        /// <param name="obj">Event args</param>
        private void OnToolItemClosing(ToolItemEventArgs obj)
        {
            if(obj.ViewModel is NewAScanViewerViewModel && LayoutManager.AScanLockActive)
            {
                DoUnlockAScan(null);
            }
        }
        /// <summary>
        /// Event dispatched when the selection is modified
        /// </summary>
        /// <param name="obj">Event args</param>
        private void OnSelectionModified(SelectionEventArgs obj)
        {
            if(obj.Selection == LayoutManager.Selection)
            {
                LayoutManager.Selection.CalculateBounds();
            }
        }
        /// <summary>
        /// Event dispatched when the selection bounds change
        /// </summary>
        /// <param name="obj">Event args</param>
        private void OnSelectionBoundsChanged(SelectionEventArgs obj)
        {
            if (obj.Selection == LayoutManager.Selection)
            {
                ForceDraw();
            }
        }
        /// <summary>
        /// Event dispatched when an observable filter pipeline changes
        /// </summary>
        /// <param name="args">Event args</param>
        private void OnFilterPipelineChanged(FilterPipelineEventArgs args)
        {
            if(args.FilterPipeline == LayoutManager.Renderer.FilterPipeline)
            {
                ForceDraw();
            }
        }
        private void OnFilterPipelineFilterChanged(FilterChangedEventArgs args)
        {
            if (args.FilterPipeline == LayoutManager.Renderer.FilterPipeline)
            {
                //refresh the shapes if we changed a filter only
                if (!args.IsIntermediateEvent)
                {
                    LayoutManager.Renderer.ShapeManager.RefreshContentWindows();
                }
                ForceDraw();
            }
        }

        private void OnScanRenamed (ScanEventArgs obj)
        {
            ScanLayoutInfo sli = LayoutManager.Renderer.ScanManager.GetScanLayoutInfoByScanID(obj.Scan.Id);
            if(sli != null)
            {
                sli.ScanName = obj.Scan.Name;
                ForceDraw();
            }
        }
        /// <summary>
        /// Event fired when the gradient data is changed
        /// </summary>
        /// <param name="args">Event data</param>
        private void OnGradientDataChanged(GradientDataEventArgs args)
        {
            if(args.GradientData == GradientData)
            {
                ForceDraw();
            }
        }
        /// <summary>
        /// Loads the available views
        /// </summary>
        public void LoadAvailableViews()
        {
            using (LayoutController lc = new LayoutController())
            {
                List<View> views = lc.ListViews(LayoutManager.Layout);
                this.AvailableViews.Clear();
                foreach (View view in views)
                {
                    view.ViewLayers = lc.ListViewLayers(view);
                    this.AvailableViews.Add(view);
                }
            }
            this.AvailableViews.Add(this.LayoutManager.Renderer.EmptyView);
        }
        /// <summary>
        /// Event dispatched when the layout views are modified
        /// </summary>
        /// <param name="obj">LayoutView event args</param>
        private void OnLayoutViewsModified(LayoutViewEventArgs obj)
        {
            if (obj.Layout.Id == this.LayoutManager.Layout.Id)
            {
                View currentSelected = this.ActiveView;
                Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                {
                    this.LoadAvailableViews();
                }));
                if (obj.View != null)
                {
                    currentSelected = obj.View;
                }

                if (currentSelected != null)
                {
                    View lookup = this.FindViewById(currentSelected.Id);
                    if (lookup == null)
                    {
                        ActiveView = this.LayoutManager.Renderer.EmptyView;
                    }
                    else
                    {
                        ActiveView = lookup;
                    }
                }
                ForceDraw();
            }
        }
        /// <summary>
        /// Event fired when the document item is deactivated
        /// </summary>
        /// <param name="obj">Event args</param>
        private void OnDocumentItemDeactivated(DocumentItemEventArgs obj)
        {
            if(obj.ViewModel == this)
            {
                SaveViewConfiguration();
                ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(new PropertyTargetActivatedEventArgs(null));
                ServiceManager.GetService<IEventAggregator>().GetEvent<GradientDataActivatedEvent>().Publish(new GradientDataEventArgs(null, false));
                ServiceManager.GetService<IEventAggregator>().GetEvent<FilterPipelineActivatedEvent>().Publish(new FilterPipelineEventArgs(null));
                ServiceManager.GetService<IEventAggregator>().GetEvent<ZENRITIX.CoreModules.Events.ScanTargetChangedEvent>().Publish(new ZENRITIX.CoreModules.Events.ScanTargetEventArgs(null, null, null, null, new Point(0, 0), new Point(0, 0)));
                ServiceManager.GetService<IEventAggregator>().GetEvent<ZENRITIX.Framework.Events.ScanTargetChangedEvent>().Publish(new ZENRITIX.Framework.Events.ScanTargetEventArgs((ZENRITIX.Framework.Scan)null, new Point(0, 0)));
                ServiceManager.GetService<IGradientEditorService>().IsEnabled = false;

                if(LayoutManager.AScanLockActive)
                {
                    DoUnlockAScan(null);
                }
            }
        }
        /// <summary>
        /// Event fired when the document item is opened
        /// </summary>
        /// <param name="obj">Event args</param>
        private void OnDocumentItemOpened(DocumentItemEventArgs obj)
        {
            if (obj.ViewModel == this)
            {
                ActivateDocument();
            }
        }
        /// <summary>
        /// Event fired when the document item is activated
        /// </summary>
        /// <param name="obj">Event args</param>
        private void OnDocumentItemActivated(DocumentItemEventArgs obj)
        {
            if(obj.ViewModel == this)
            {
                LayoutManager.Renderer.Resize(LayoutManager.Renderer.RenderTarget.Width, LayoutManager.Renderer.RenderTarget.Height);
                ActivateDocument();
                ForceDraw();
            }
        }
        /// <summary>
        /// Internal custom activation method
        /// </summary>
        private void ActivateDocument()
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<GradientDataActivatedEvent>().Publish(new GradientDataEventArgs(GradientData, false));
            ServiceManager.GetService<IEventAggregator>().GetEvent<MeasurementUnitChangedEvent>().Publish(new MeasurementUnitEventArgs(this, ActiveMeasurementUnit));
            ServiceManager.GetService<IEventAggregator>().GetEvent<FilterPipelineActivatedEvent>().Publish(new FilterPipelineEventArgs(LayoutManager.Renderer.FilterPipeline));
            SetTargets();
            windowManagerService.SetStatusBar(StatusBar);
            ServiceManager.GetService<IGradientEditorService>().IsEnabled = true;

            LayoutHomeViewToolbar toolbars = new LayoutHomeViewToolbar();
            toolbars.DataContext = this;

            windowManagerService.SetToolbars(toolbars);
        }
        /// <summary>
        /// Sets the targets for the property and attachment editor
        /// </summary>
        public void SetTargets()
        {
            if (LayoutManager.Selection.Count == 1)
            {
                ISelectable selected = LayoutManager.Selection[0];
                if (selected is IHasProperties)
                {
                    ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(new PropertyTargetActivatedEventArgs(selected as IHasProperties));
                } else if(selected is ScanLayoutInfo)
                {
                    ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(new PropertyTargetActivatedEventArgs(new UserActions.ScanPropertyProvider(selected as ScanLayoutInfo, this.LayoutManager)));
                }
                if (selected is IHasAttachments)
                {
                    ServiceManager.GetService<IEventAggregator>().GetEvent<AttachmentTargetActivatedEvent>().Publish(new AttachmentTargetActivatedEventArgs(selected as IHasAttachments));
                }
                else
                {
                    ServiceManager.GetService<IEventAggregator>().GetEvent<AttachmentTargetActivatedEvent>().Publish(new AttachmentTargetActivatedEventArgs(null));
                }
            }
            else if (LayoutManager.Selection.Count > 1)
            {
                ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(new PropertyTargetActivatedEventArgs(null));
                ServiceManager.GetService<IEventAggregator>().GetEvent<AttachmentTargetActivatedEvent>().Publish(new AttachmentTargetActivatedEventArgs(null));
            }
            else
            {
                ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(new PropertyTargetActivatedEventArgs(this));
                ServiceManager.GetService<IEventAggregator>().GetEvent<AttachmentTargetActivatedEvent>().Publish(new AttachmentTargetActivatedEventArgs(null));
            }
        }
        /// <summary>
        /// Event fired when a document tem is closing
        /// </summary>
        /// <param name="obj">Event args</param>
        private void OnDocumentItemClosing(DocumentItemEventArgs obj)
        {
            if (obj.ViewModel == this)
            {
                ClearTargets();
                SaveViewConfiguration();
                SaveLayout();
                LayoutManager.Renderer.ShapeManager.CloseContentWindows();
                UnsubscribeEvents();
            }
        }
        /// <summary>
        /// Clears the property and attachment editor
        /// </summary>
        private void ClearTargets()
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(new PropertyTargetActivatedEventArgs(null));
            ServiceManager.GetService<IEventAggregator>().GetEvent<AttachmentTargetActivatedEvent>().Publish(new AttachmentTargetActivatedEventArgs(null));
            ServiceManager.GetService<IEventAggregator>().GetEvent<FilterPipelineActivatedEvent>().Publish(new FilterPipelineEventArgs(null));
        }
        /// <summary>
        /// Event fired when a document tem is closed
        /// </summary>
        /// <param name="obj">Event args</param>
        private void OnDocumentItemClosed(DocumentItemEventArgs obj)
        {
            if(obj.ViewModel == this)
            {
                GradientData = null;
                ServiceManager.GetService<IEventAggregator>().GetEvent<DocumentItemClosedEvent>().Unsubscribe(OnDocumentItemClosed);
            }
        }
        /// <summary>
        /// Event dispatched when the import completes
        /// </summary>
        /// <param name="obj">Import result</param>
        private void OnImportCompleted(ImportCompletedEventArgs obj)
        {
            if (obj.Result.Layout.Id == LayoutManager.Layout.Id)
            {
                this.LayoutManager.ActionManager.Execute(new SaveLayoutAction(this.LayoutManager), false);
                this.LayoutManager.ActionManager.Execute(new ReloadLayoutAction(this.LayoutManager), false);
            }
        }
        /// <summary>
        /// Called when the selection in the LE is modified
        /// </summary>
        /// <param name="args">Selected scans</param>
        private void OnLocationExplorerSelectionModified(LocationExplorerEventArgs args)
        {
            LayoutManager.Renderer.SelectScans(args.Scans);
        }
        /// <summary>
        /// Called when the shell is closing
        /// </summary>
        /// <param name="args">The call origin</param>
        private void OnShellWindowClosing(ShellWindowEventArgs args)
        {
        }
        /// <summary>
        /// Event fired when export is started
        /// </summary>
        /// <param name="args">An inspection</param>
        private void OnExportInspectionStarted(ExportInspectionStartedEventArgs args)
        {
            if(args.Inspection.Id == LayoutManager.Layout.InspectionId)
            {
                SaveLayout();
            }
        }
        /// <summary>
        /// Event dispatched when a property editor value is modified
        /// </summary>
        /// <param name="args">Containing modified property info</param>
        private void OnPropertyEditorItemChanged(PropertyEditorPropertyChangedEventArgs args)
        {
            ForceDraw();
        }

        /// <summary>
        /// Event fires when a texture was loaded
        /// </summary>
        private void OnTextureLoaderJobsWaiting(EventArgs args)
        {
            this.RenderCount++;
        }

        /// <summary>
        /// Gets the edit views command
        /// </summary>
        public ICommand EditViewsCommand { get; private set; }
        /// <summary>
        /// Calls the edit views command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoEditViews(object parameter)
        {
            IWindowManagerService wm = ServiceManager.GetService<IWindowManagerService>();
            EditLayoutViewDialogViewModel vm = new EditLayoutViewDialogViewModel(this.LayoutManager, this.ActiveView, true);
            wm.ShowDialog("Edit Views", "Views/Images/document.png", vm);
            if (vm.SelectedView != null)
            {
                int selectedViewId = vm.SelectedView.Id;
                this.SetActiveView(selectedViewId);
            }
        }
        /// <summary>
        /// Gets the group command
        /// </summary>
        public ICommand GroupSelectionCommand { get; private set; }
        /// <summary>
        /// Call to group the layout selection command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoGroupSelection(object parameter)
        {
            if(this.LayoutManager.Selection.IsGroupable())
            {
                this.LayoutManager.ActionManager.Execute(new CreateGroupAction(this.LayoutManager,
                                                  this.LayoutManager.Selection.
                                                         Clone().
                                                            SelectedItems.
                                                                Cast<IGroupable>()), true);
            }
        }
        /// <summary>
        /// Gets the ungroup command
        /// </summary>
        public ICommand UngroupSelectionCommand { get; private set; }
        /// <summary>
        /// Ungroups the current group (if any)
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoUngroupSelection(object parameter)
        {
            if(this.LayoutManager.Selection.Count == 1)
            {
                GroupShape group = this.LayoutManager.Selection[0] as GroupShape;
                if(group != null)
                {
                    if(group.Group.AllowUngroup)
                    {
                        this.LayoutManager.ActionManager.Execute(new UngroupGroupAction(this.LayoutManager, group), true);
                    }
                }
            }
        }
        /// <summary>
        /// Gets the lock plate For editing command
        /// </summary>
        public ICommand LockPlateForEditingCommand { get; private set; }
        /// <summary>
        /// Lock the plate view model for editing
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoLockPlateForEditing(object parameter)
        {
            this.LayoutManager.ActionManager.Execute(new LockPlateForEditingAction(this.LayoutManager, this), true);
        }
        /// <summary>
        /// Gets the import diagram command
        /// </summary>
        public ICommand ImportDiagramCommand { get; private set; }
        /// <summary>
        /// Calls the import diagram command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoImportDiagram(object parameter)
        {
            LayoutManager.ActionManager.Execute(new ImportDiagramAction(this.LayoutManager), false);
        }
        /// <summary>
        /// Gets the edit diagram properties command
        /// </summary>
        public ICommand DiagramPropertiesCommand { get; private set; }
        /// <summary>
        /// Calls the edit diagram properties command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoDiagramProperties(object parameter)
        {
            LayoutManager.ActionManager.Execute(new EditDiagramPropertiesAction(this.LayoutManager), false);
        }
        /// <summary>
        /// Gets the remove diagram command
        /// </summary>
        public ICommand RemoveDiagramCommand { get; private set; }
        /// <summary>
        /// Calls the remove diagram command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoRemoveDiagram(object parameter)
        {
            LayoutManager.ActionManager.Execute(new RemoveDiagramAction(this.LayoutManager), false);
        }
        /// <summary>
        /// Gets the view ascan command
        /// </summary>
        public ICommand ViewAScanCommand { get; private set; }
        /// <summary>
        /// Calls the view ascan command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoViewAScan(object parameter)
        {
            PinShape pinShape = (PinShape)this.LayoutManager.Selection.SelectedItems.First();
            this.LayoutManager.ActionManager.Execute(new ViewAScanAction(this.LayoutManager,
                                                pinShape), false);
        }
        /// <summary>
        /// Gets the renumber markers command
        /// </summary>
        public ICommand RenumberMarkersCommand { get; private set; }
        /// <summary>
        /// Handles the numering of pins
        /// </summary>
        /// <param name="parameter"></param>
        public void DoRenumberMarkers(object parameter)
        {
            LayoutManager.Renderer.ShapeManager.RenumberPins();
            ForceDraw();
        }
        /// <summary>
        /// Gets the edit ascan notes command
        /// </summary>
        public ICommand EditAScanNotesCommand { get; private set; }
        /// <summary>
        /// Calls the edit ascan notes command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoEditAScanNotes(object parameter)
        {
            PinShape pinShape = this.LayoutManager.Selection.SelectedItems.First() as PinShape;
            this.LayoutManager.ActionManager.Execute(new EditItemNotesAction(this.LayoutManager, ObjectType.Pin, pinShape.Entity.Id), false);
        }
        /// <summary>
        /// Gets the edit area notes command
        /// </summary>
        public ICommand EditAreaNotesCommand { get; private set; }
        /// <summary>
        /// Calls the edit area notes
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoEditAreaNotes(object parameter)
        {
            AreaShape shape = this.LayoutManager.Selection.SelectedItems.First() as AreaShape;
            this.LayoutManager.ActionManager.Execute(new EditItemNotesAction(this.LayoutManager, ObjectType.LayoutItem, shape.Entity.Id), false);
        }
        /// <summary>
        /// Gets the edit section notes command
        /// </summary>
        public ICommand EditSectionNotesCommand { get; private set; }
        /// <summary>
        /// Calls the edit section notes command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoEditSectionNotes(object parameter)
        {
            SectionShape shape = this.LayoutManager.Selection.SelectedItems.First() as SectionShape;
            this.LayoutManager.ActionManager.Execute(new EditItemNotesAction(this.LayoutManager, ObjectType.Section, shape.Entity.Id), false);
        }
        /// <summary>
        /// Gets the edit marker command
        /// </summary>
        public ICommand EditMarkerCommand { get; private set; }
        /// <summary>
        /// Calls the edit marker command
        /// </summary>
        /// <param name="paramater">Command parameter</param>
        public void DoEditMarker(object paramater)
        {
            PinShape pinShape = this.LayoutManager.Selection.SelectedItems.First() as PinShape;
            this.LayoutManager.ActionManager.Execute(new EditItemNotesAction(this.LayoutManager, ObjectType.Pin, pinShape.Entity.Id), false);
        }
        /// <summary>
        /// Gets the view area command
        /// </summary>
        public ICommand ViewAreaCommand { get; private set; }
        /// <summary>
        /// Calls the view area command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoViewArea(object parameter)
        {
            AreaShape selected = (AreaShape)this.LayoutManager.Selection.SelectedItems.First();
            this.LayoutManager.ActionManager.Execute(new ViewAreaAction(this.LayoutManager, selected), false);
        }
        /// <summary>
        /// Gets the view section command
        /// </summary>
        public ICommand ViewSectionCommand { get; private set; }
        /// <summary>
        /// Calls the view section command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoViewSection(object parameter)
        {
            SectionShape selected = (SectionShape)this.LayoutManager.Selection.SelectedItems.First();
            this.LayoutManager.ActionManager.Execute(new ViewSectionAction(this.LayoutManager, selected), false);
        }
        /// <summary>
        /// Gets the export XAML command
        /// </summary>
        public ICommand ExportXAMLCommand { get; private set; }
        /// <summary>
        /// Calls the export XAML command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoExportXAML(object parameter)
        {
            IShape selected = (IShape)this.LayoutManager.Selection.SelectedItems.First();
            this.LayoutManager.ActionManager.Execute(new ExportXAMLAction(this.LayoutManager, selected), false);
        }
        /// <summary>
        /// Gets the export mesh command
        /// </summary>
        public ICommand ExportMeshCommand { get; private set; }
        /// <summary>
        /// Calls the export mesh command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoExportMesh(object parameter)
        {
            IShape selected = (IShape)this.LayoutManager.Selection.SelectedItems.First();
            this.LayoutManager.ActionManager.Execute(new ExportMeshAction(this.LayoutManager, selected), false);
        }
        /// <summary>
        /// Gets the duplicate shape command
        /// </summary>
        public ICommand DuplicateShapeCommand { get; private set; }
        /// <summary>
        /// Handles the duplicate shape command
        /// </summary>
        /// <param name="parameter"></param>
        public void DoDuplicateShape(object parameter)
        {
            IShape selected = (IShape)this.LayoutManager.Selection.SelectedItems.First();
            this.LayoutManager.ActionManager.Execute(new DuplicateShapeAction(this.LayoutManager, selected), true);
        }
        /// <summary>
        /// Gets the layout export view command
        /// </summary>
        public ICommand CopyLayoutViewCommand {get; private set; }
        /// <summary>
        /// Handles the layout exoprt view command
        /// </summary>
        /// <param name="parameter"></param>
        public void DoCopyLayoutView(object parameter)
        {
            Rect bounds = LayoutManager.Renderer.GetLayoutBounds(null);
            if(bounds != Rect.Empty)
            {
                this.LayoutManager.ActionManager.Execute(new ExportViewAction(this.LayoutManager,
                                         bounds.InvertY(),
                                         new Size(MAX_OUTPUT_IMAGE_SIZE, MAX_OUTPUT_IMAGE_SIZE),
                                         ExportTarget.Clipboard), false);
            }
            else
            {
                ServiceManager.GetService<IWindowManagerService>().ShowWarning(TranslationManager.Instance.Translate("No_content_in_layout"));
            }
        }
        /// <summary>
        /// Gets the screen export view command
        /// </summary>
        public ICommand CopyScreenViewCommand { get; private set; }
        /// <summary>
        /// Handles the screen export view command
        /// </summary>
        /// <param name="parameter"></param>
        public void DoCopyScreenView(object parameter)
        {
            Rect bounds = LayoutManager.Renderer.GetVisibleBounds();
            this.LayoutManager.ActionManager.Execute(new ExportViewAction(this.LayoutManager,
                        bounds,
                        new Size(MAX_OUTPUT_IMAGE_SIZE, MAX_OUTPUT_IMAGE_SIZE),
                        ExportTarget.Clipboard), false);
        }
        /// <summary>
        /// Gets the layout export view command
        /// </summary>
        public ICommand SaveLayoutViewCommand { get; private set; }
        /// <summary>
        /// Handles the layout exoprt view command
        /// </summary>
        /// <param name="parameter"></param>
        public void DoSaveLayoutView(object parameter)
        {
            Rect bounds = LayoutManager.Renderer.GetLayoutBounds(null);
            if (bounds != Rect.Empty)
            {
                this.LayoutManager.ActionManager.Execute(new ExportViewAction(this.LayoutManager,
                                        bounds.InvertY(),
                                         new Size(MAX_OUTPUT_IMAGE_SIZE, MAX_OUTPUT_IMAGE_SIZE),
                                         ExportTarget.File), false);
            }
            else
            {
                ServiceManager.GetService<IWindowManagerService>().ShowWarning(TranslationManager.Instance.Translate("No_content_in_layout"));
            }
        }
        /// <summary>
        /// Gets the screen export view command
        /// </summary>
        public ICommand SaveScreenViewCommand { get; private set; }
        /// <summary>
        /// Handles the screen export view command
        /// </summary>
        /// <param name="parameter"></param>
        public void DoSaveScreenView(object parameter)
        {
            Rect bounds = LayoutManager.Renderer.GetVisibleBounds();
            this.LayoutManager.ActionManager.Execute(new ExportViewAction(this.LayoutManager,
                                        bounds,
                                        new Size(MAX_OUTPUT_IMAGE_SIZE, MAX_OUTPUT_IMAGE_SIZE),
                                        ExportTarget.File), false);
        }
        /// <summary>
        /// Gets the save measurement data
        /// </summary>
        public ICommand SaveMeasurementDataCommand { get; private set; }
        /// <summary>
        /// Handles the save measurement data command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoSaveMeasurementData(object parameter)
        {
            this.ActiveUserAction = new ExportMeasurementDataUserAction(this.LayoutManager, this, ExportTarget.File);
            this.ActiveUserAction.Start();
        }
        /// <summary>
        /// Gets the copy measurement data command
        /// </summary>
        public ICommand CopyMeasurementDataCommand { get; private set; }
        /// <summary>
        /// Handles the CopyMeausrementData Command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoCopyMeasurementData(object parameter)
        {
            this.ActiveUserAction = new ExportMeasurementDataUserAction(this.LayoutManager, this, ExportTarget.Clipboard);
            this.ActiveUserAction.Start();
        }
        /// <summary>
        /// Gets the lock ascan command
        /// </summary>
        public ICommand LockAScanCommand { get; private set; }
        /// <summary>
        /// Handles the lock ascan command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoLockAScan(object parameter)
        {
            LockAScanAction la = new LockAScanAction(this.LayoutManager, this);
            LayoutManager.ActionManager.Execute(la, false);
        }
        /// <summary>
        /// Gets the unlock ascan command
        /// </summary>
        public ICommand UnlockAScanCommand { get; private set; }
        /// <summary>
        /// Handles the unlock ascan command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoUnlockAScan(object parameter)
        {
            UnlockAScanAction ua = new UnlockAScanAction(LayoutManager);
            LayoutManager.ActionManager.Execute(ua, false);
        }
        /// <summary>
        /// Gets the move ascan lock location 
        /// </summary>
        public ICommand MoveLockLocationCommand { get; private set; }
        /// <summary>
        /// Handles the locked ascan move
        /// </summary>
        public void DoMoveLockLocation(object parameter)
        {
            MoveAScanLockAction mla = new MoveAScanLockAction(LayoutManager, this);
            LayoutManager.ActionManager.Execute(mla, false);
        }
        /// <summary>
        /// Gets the rotate right 90 degrees command
        /// </summary>
        public ICommand RotateRight90Command { get; private set; }
        /// <summary>
        /// Calls the rotate right 90 degrees command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoRotateRight90(object parameter)
        {
            if (LayoutManager.Selection.Count > 0)
            {
                this.LayoutManager.ActionManager.Execute(new AddSelectionRotationAction(LayoutManager,
                                                LayoutManager.Selection, (float)(Math.PI / 2),
                                                LayoutManager.Selection.WorldBounds.Value.GetCenter()), true);
            }
        }
        /// <summary>
        /// Gets the rotate left 90 degrees command
        /// </summary>
        public ICommand RotateLeft90Command { get; private set; }
        /// <summary>
        /// Calls the rotate left 90 degrees command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoRotateLeft90(object parameter)
        {
            if (LayoutManager.Selection.Count > 0)
            {
                LayoutManager.ActionManager.Execute(new AddSelectionRotationAction(LayoutManager,
                                                LayoutManager.Selection, (float)(-Math.PI / 2),
                                                LayoutManager.Selection.WorldBounds.Value.GetCenter()), true);
            }
        }
        /// <summary>
        /// Gets the rotate 180 command
        /// </summary>
        public ICommand Rotate180Command { get; private set; }
        /// <summary>
        /// Calls the rotate 180 degrees command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoRotate180(object parameter)
        {
            if (LayoutManager.Selection.Count > 0)
            {
                LayoutManager.ActionManager.Execute(new AddSelectionRotationAction(LayoutManager,
                LayoutManager.Selection, (float)Math.PI,
                LayoutManager.Selection.WorldBounds.Value.GetCenter()), true);
            }
        }
        /// <summary>
        /// Gets the clear rotation command
        /// </summary>
        public ICommand ClearRotationCommand { get; private set; }
        /// <summary>
        /// Calls the clear rotation command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoClearRotation(object parameter)
        {
            if (LayoutManager.Selection.Count > 0)
            {
                LayoutManager.ActionManager.Execute(new SetSelectionRotationAction(LayoutManager,
                                                LayoutManager.Selection, 0), true);
            }
        }
        /// <summary>
        /// Gets the stack horizontally Command
        /// </summary>
        public ICommand StackHorizontallyCommand { get; private set; }
        /// <summary>
        /// Calls the stack horizontal command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoStackHorizontally(object parameter)
        {
            if (LayoutManager.Selection.Count > 0)
            {
                this.LayoutManager.ActionManager.Execute(new StackSelectionAction(this.LayoutManager, this.LayoutManager.Selection,
                     TileDirection.Horizontal), true);
            }
        }
        /// <summary>
        /// Gets the stack vertically Command
        /// </summary>
        public ICommand StackVerticallyCommand { get; private set; }
        /// <summary>
        /// Calls the stack vertical command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoStackVertically(object parameter)
        {
            if (LayoutManager.Selection.Count > 0)
            {
                LayoutManager.ActionManager.Execute(new StackSelectionAction(LayoutManager, LayoutManager.Selection,
                                                    TileDirection.Vertical), true);
            }
        }
        /// <summary>
        /// Gets the align top Command
        /// </summary>
        public ICommand AlignTopCommand { get; private set; }
        /// <summary>
        /// Calls the align top command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAlignTop(object parameter)
        {
            if (LayoutManager.Selection.Count > 0)
            {
                LayoutManager.ActionManager.Execute(new AlignSelectionAction(LayoutManager,
                                                    LayoutManager.Selection, Milabex.WPF.Core.AlignDirection.Top), true);
            }
        }
        /// <summary>
        /// Gets the align bottom Command
        /// </summary>
        public ICommand AlignBottomCommand { get; private set; }
        /// <summary>
        /// Calls the align bottom command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAlignBottom(object parameter)
        {
            if (LayoutManager.Selection.Count > 0)
            {
                LayoutManager.ActionManager.Execute(new AlignSelectionAction(LayoutManager,
                                                    LayoutManager.Selection, Milabex.WPF.Core.AlignDirection.Bottom), true);
            }
        }
        /// <summary>
        /// Gets the align left Command
        /// </summary>
        public ICommand AlignLeftCommand { get; private set; }
        /// <summary>
        /// Calls the align left command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAlignLeft(object parameter)
        {
            if (LayoutManager.Selection.Count > 0)
            {
                LayoutManager.ActionManager.Execute(new AlignSelectionAction(LayoutManager,
                                                    LayoutManager.Selection, Milabex.WPF.Core.AlignDirection.Left), true);
            }
        }
        /// <summary>
        /// Gets the align right Command
        /// </summary>
        public ICommand AlignRightCommand { get; private set; }
        /// <summary>
        /// Calls the align right command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAlignRight(object parameter)
        {
            if (LayoutManager.Selection.Count > 0)
            {
                LayoutManager.ActionManager.Execute(new AlignSelectionAction(LayoutManager,
                                                    LayoutManager.Selection, Milabex.WPF.Core.AlignDirection.Right), true);
            }
        }

        /// <summary>
        /// Gets the delete selection command
        /// </summary>
        public ICommand DeleteSelectionCommand { get; private set; }
        /// <summary>
        /// Calls the delete selectioncommand
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoDeleteSelection(object parameter)
        {
            if (LayoutManager.Selection.Count > 0)
            {
                LayoutManager.ActionManager.Execute(new RemoveSelectionAction(LayoutManager, LayoutManager.Selection), true);
            }
        }
        #region Insert shape commands

        /// <summary>
        /// Gets the test generator command
        /// </summary>
        public ICommand TestGeneratorCommand { get; private set; }
        /// <summary>
        /// Calls the test generator Command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoTestGenerator(object parameter)
        {
            BaseLayoutGenerator generator = new TankShellGenerator();
            generator.Execute(this.LayoutManager);
            ForceDraw();
        }

        /// <summary>
        /// Gets the add line shape command
        /// </summary>
        public ICommand AddLineShapeCommand { get; private set; }
        /// <summary>
        /// Calls the add line shape command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAddLineShape(object parameter)
        {
            this.ActiveUserAction = new AddPathGeometryShapeUserAction(this.LayoutManager, this, PathCreateStyle.Straight);
            this.ActiveUserAction.Start();
        }
        /// <summary>
        /// Gets the add quadratic bezier shape command
        /// </summary>
        public ICommand AddBezierShapeCommand { get; private set; }
        /// <summary>
        /// Calls the add quadratic bezier shape method
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAddBezierShape(object parameter)
        {
            this.ActiveUserAction = new AddPathGeometryShapeUserAction(this.LayoutManager, this, PathCreateStyle.QuadraticBezier);
            this.ActiveUserAction.Start();
        }
        /// <summary>
        /// Gets the add ellipse shape command
        /// </summary>
        public ICommand AddEllipseShapeCommand { get; private set; }
        /// <summary>
        /// Calls the add ellipse shape method
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAddEllipseShape(object parameter)
        {
            this.ActiveUserAction = new AddEllipseGeometryShapeUserAction(this.LayoutManager, this);
            this.ActiveUserAction.Start();
        }
        /// <summary>
        /// Gets the add patch plate command command
        /// </summary>
        public ICommand AddRectangularPlateCommand { get; private set; }
        /// <summary>
        /// Calls the PlateShape Command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAddRectangularPlate(object parameter)
        {
            this.ActiveUserAction = new AddRectangularPlateUserAction(this.LayoutManager, this);
            this.ActiveUserAction.Start();
        }
        /// <summary>
        /// Gets the add rectangle shape command
        /// </summary>
        public ICommand AddRectangleShapeCommand { get; private set; }
        /// <summary>
        /// Calls the add rectangle shape method
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAddRectangleShape(object parameter)
        {
            this.ActiveUserAction = new AddRectangleGeometryShapeUserAction(this.LayoutManager, this, false);
            this.ActiveUserAction.Start();
        }
        /// <summary>
        /// Gets the add rounded rectangle shape command
        /// </summary>
        public ICommand AddRoundedRectangleShapeCommand { get; private set; }
        /// <summary>
        /// Calls the add rounded rectangle shape method
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAddRoundedRectangleShape(object parameter)
        {
            this.ActiveUserAction = new AddRectangleGeometryShapeUserAction(this.LayoutManager, this, true);
            this.ActiveUserAction.Start();
        }
        /// <summary>
        /// Gets the add text area command
        /// </summary>
        public ICommand AddTextAreaCommand { get; private set; }
        /// <summary>
        /// Calls the add text area Command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAddTextArea(object parameter) 
        {
            this.ActiveUserAction = new AddTextAreaUserAction(this.LayoutManager, this);
            this.ActiveUserAction.Start();
        }
       /// <summary>
        /// Gets the add bscan command
        /// </summary>
        public ICommand AddBScanCommand { get; private set; }
        /// <summary>
        /// Calls the add bscan command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAddBScan(object parameter)
        {
            ShapeDisplayMode displayMode = (ShapeDisplayMode)Enum.Parse(typeof(ShapeDisplayMode), (string)parameter);
            this.ActiveUserAction = new AddSectionUserAction(this.LayoutManager, this, BScanType.Amplitude, displayMode);
            this.ActiveUserAction.Start();
        }
        /// <summary>
        /// Gets the add profile command
        /// </summary>
        public ICommand AddProfileCommand { get; private set; }
        /// <summary>
        /// Calss the add profile command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAddProfile(object parameter)
        {
            ShapeDisplayMode displayMode = (ShapeDisplayMode)Enum.Parse(typeof(ShapeDisplayMode), (string)parameter);
            this.ActiveUserAction = new AddSectionUserAction(this.LayoutManager, this, BScanType.Profile, displayMode);
            this.ActiveUserAction.Start();
        }
        /// <summary>
        /// Gets the add a-scan marker command
        /// </summary>
        public ICommand AddAScanMarkerCommand { get; private set; }
        /// <summary>
        /// Calls the add a-scan marker command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAddAScanMarker(object parameter)
        {
             ShapeDisplayMode displayMode = (ShapeDisplayMode)Enum.Parse(typeof(ShapeDisplayMode), (string)parameter);
             this.ActiveUserAction = new AddAScanPinUserAction(this.LayoutManager, this, displayMode);
             this.ActiveUserAction.Start();
        }
        /// <summary>
        /// Gets the add inspection area command
        /// </summary>
        public ICommand AddInspectionAreaCommand { get; private set; }
        /// <summary>
        /// Calls the the inspection area Command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAddInspectionArea(object parameter)
        {
            ShapeDisplayMode displayMode = (ShapeDisplayMode)Enum.Parse(typeof(ShapeDisplayMode), (string)parameter);
            this.ActiveUserAction = new AddInspectionAreaUserAction(this.LayoutManager, this, displayMode);
            this.ActiveUserAction.Start();
        }
        /// <summary>
        /// Gets the add modification command
        /// </summary>
        public ICommand AddModificationCommand { get; private set; }
        /// <summary>
        /// Calls the add modification Command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAddModification(object parameter)
        {
            this.ActiveUserAction = new AddModificationUserAction(this.LayoutManager, this, ShapeDisplayMode.View);
            this.ActiveUserAction.Start();
        }
        /// <summary>
        /// Gets the add note marker command
        /// </summary>
        public ICommand AddNoteMarkerCommand { get; private set; }
        /// <summary>
        /// Calls the AddNoteMarkerCommand
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAddNoteMarker(object parameter)
        {
            ShapeDisplayMode displayMode = (ShapeDisplayMode)Enum.Parse(typeof(ShapeDisplayMode), (string)parameter);
            this.ActiveUserAction = new AddNotePinUserAction(this.LayoutManager, this, displayMode);
            this.ActiveUserAction.Start();
        }
        /// <summary>
        /// Gets the add measurement command
        /// </summary>
        public ICommand AddMeasurementCommand { get; private set; }
        /// <summary>
        /// Calls the add measurement command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAddMeasurement(object parameter)
        {
            ShapeDisplayMode displayMode = (ShapeDisplayMode)Enum.Parse(typeof(ShapeDisplayMode), (string)parameter);
            this.ActiveUserAction = new AddMeasurementUserAction(this.LayoutManager, this, displayMode);
            this.ActiveUserAction.Start();
        }
        #endregion 
        #region Mouse Handling Commands

        /// <summary>
        /// Gets the mouse down command
        /// </summary>
        public ICommand MouseDownCommand { get; private set; }
        /// <summary>
        /// Handles the mouse down event
        /// </summary>
        /// <param name="parameter">Event args</param>
        public void DoMouseDown(object parameter)
        {
            try
            {
                MouseButtonEventArgs args = (MouseButtonEventArgs)parameter;
                ActiveUserAction.MouseDown(args);
            } catch(Exception e)
            {
                ServiceManager.GetService<IWindowManagerService>().ShowException(e, true);
            }
        }
        /// <summary>
        /// Gets the mouse up command
        /// </summary>
        public ICommand MouseUpCommand { get; private set; }
        /// <summary>
        /// Handles the mouse up event
        /// </summary>
        /// <param name="parameter">Event args</param>
        public void DoMouseUp(object parameter)
        {
            try
            {
                MouseButtonEventArgs args = (MouseButtonEventArgs)parameter;
                ActiveUserAction.MouseUp(args);
            }
            catch(Exception e)
            {
                ServiceManager.GetService<IWindowManagerService>().ShowException(e, true);
            }
        }
        /// <summary>
        /// Gets the mouse move command
        /// </summary>
        public ICommand MouseMoveCommand { get; private set; }
        /// <summary>
        /// Handles the mouse move event
        /// </summary>
        /// <param name="parameter">Event args</param>
        public void DoMouseMove(object parameter)
        {
            MouseEventArgs args = (MouseEventArgs)parameter;
            ActiveUserAction.MouseMove(args);

            Point mousePosition = args.GetPosition((IInputElement)args.Source);
            Point world = LayoutManager.Renderer.GetWorldPosition(new Point(mousePosition.X - 20, mousePosition.Y - 20));
            this.MousePosition = mousePosition;
            (StatusBar as LayoutHomeStatusBarViewModel).CursorPosition = world;
        }

        private void UpdateRulesrAndGrid()
        {
            MeasurementUnit mu = ActiveMeasurementUnit;
            if (mu == null)
            {
                mu = MeasurementUnit.Metric;
            }
            Rect bounds = LayoutManager.Renderer.GetVisibleBounds();
            this.GridStartX = mu.ToLargeUnitFromMM(bounds.Left, 15);
            this.GridEndX = mu.ToLargeUnitFromMM(bounds.Right, 15);
            this.GridStartY = mu.ToLargeUnitFromMM(-bounds.Bottom, 15);
            this.GridEndY = mu.ToLargeUnitFromMM(-bounds.Top, 15);


            this.RulerStartX = mu.ToLargeUnitFromMM(bounds.Left, 15);
            this.RulerEndX = mu.ToLargeUnitFromMM(bounds.Right, 15);
            this.RulerStartY = mu.ToLargeUnitFromMM(-bounds.Bottom, 15);
            this.RulerEndY = mu.ToLargeUnitFromMM(-bounds.Top, 15);
            this.rulerMajorInterval = 1;
            this.RulerMinorInterval = .1;
        }
        /// <summary>
        /// Gets the mouse leave command
        /// </summary>
        public ICommand MouseLeaveCommand { get; private set; }
        /// <summary>
        /// Handles the mouse leave event
        /// </summary>
        /// <param name="parameter">Event args</param>
        public void DoMouseLeave(object parameter)
        {
            MouseEventArgs args = (MouseEventArgs)parameter;
            ActiveUserAction.MouseLeave(args);
            MouseActive = false;
        }
        /// <summary>
        /// Gets the mouse enter command
        /// </summary>
        public ICommand MouseEnterCommand { get; private set; }
        /// <summary>
        /// Gets the mouse enter event
        /// </summary>
        /// <param name="parameter">Event args</param>
        public void DoMouseEnter(object parameter)
        {
            MouseEventArgs args = (MouseEventArgs)parameter;

            MouseActive = true;
        }
        /// <summary>
        /// Gets the mouse wheel command
        /// </summary>
        public ICommand MouseWheelCommand { get; private set; }
        /// <summary>
        /// Handles the mouse wheel event
        /// </summary>
        /// <param name="parameter">Event args</param>
        public void DoMouseWheel(object parameter)
        {
            MouseWheelEventArgs args = (MouseWheelEventArgs)parameter;
            ActiveUserAction.MouseWheel(args);
            Point mousePosition = args.GetPosition((IInputElement)args.Source);
            Point world = LayoutManager.Renderer.GetWorldPosition(new Point(mousePosition.X - 20, mousePosition.Y - 20));
            (StatusBar as LayoutHomeStatusBarViewModel).CursorPosition = world;
        }
        #endregion
        #region Zoom And Background Commands

        /// <summary>
        /// Gets the zoom fit command
        /// </summary>
        public ICommand ZoomFitCommand { get; private set; }
        /// <summary>
        /// Handles the zoom fit command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoZoomFit(object parameter)
        {
            LayoutManager.ActionManager.Execute(new ZoomFitAction(this.LayoutManager), true);
        }
        /// <summary>
        /// Gets the center display command
        /// </summary>
        public ICommand CenterDisplayCommand { get; private set; }
        /// <summary>
        /// Handles the cneter display command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoCenterDisplay(object parameter)
        {
            LayoutManager.ActionManager.Execute(new CenterDisplayAction(
                this.LayoutManager), false);
        }
        /// <summary>
        /// Gets the invert background command
        /// </summary>
        public ICommand InvertBackgroundCommand { get; private set; }
        /// <summary>
        /// Handles the invert background command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoInvertBackground(object parameter)
        {
            LayoutManager.ActionManager.Execute(new InvertBackgroundAction(this.LayoutManager), false);
        }
        /// <summary>
        /// Gets the toggle grid command
        /// </summary>
        public ICommand ToggleGridCommand { get; private set; }
        /// <summary>
        /// Handles the toggle grid command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoToggleGrid(object parameter)
        {
            LayoutManager.ActionManager.Execute(new ToggleBackgroundAction(
                this.LayoutManager), false);
        }

        /// <summary>
        /// Gets the add origin command
        /// </summary>
        public ICommand AddOriginCommand { get; private set; }
        /// <summary>
        /// Handles the add origin command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAddOrigin(object parameter)
        {
            this.ActiveUserAction = new AddCustomOriginUserAction(this.LayoutManager, this);
            this.ActiveUserAction.Start();
        }
        /// <summary>
        /// Gets the rectangulat patch plater command
        /// </summary>
        public ICommand AddRectangularPatchPlateCommand { get; private set; }
        /// <summary>
        /// Handles the rectangular patch plate command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAddRectangularPatchPlate(object parameter)
        {
            this.ActiveUserAction = new AddPatchPlateUserAction(this.LayoutManager, this, PatchPlateType.Rectangular);
            this.ActiveUserAction.Start();
        }
        /// <summary>
        /// Gets the add tombstone patch plaet command
        /// </summary>
        public ICommand AddTombstonePatchPlateCommand { get; private set; }
        /// <summary>
        /// Handles the add tombstone patch plate command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoAddTombstonePatchPlate(object parameter)
        {
            this.ActiveUserAction = new AddPatchPlateUserAction(this.LayoutManager, this, PatchPlateType.Tombstone);
            this.ActiveUserAction.Start();
        }
        /// <summary>
        /// Gets the remove origin command
        /// </summary>
        public ICommand RemoveOriginCommand { get; private set; }
        /// <summary>
        /// Handles the remove origin
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoRemoveOrigin(object parameter)
        {
            this.CustomOrigin = new Point(0, 0);
            using (ConfigurationController cc = new ConfigurationController())
            {
                cc.SetGlobalSettingValue("CustomOriginX", LayoutManager.Layout.Id, 101,  0);
                cc.SetGlobalSettingValue("CustomOriginY", LayoutManager.Layout.Id,  101, 0);
            }
            ForceDraw();
        }

        #endregion
        #region Undo / redo commands
        /// <summary>
        /// Gets the undo command
        /// </summary>
        public ICommand UndoCommand { get; private set; }
        /// <summary>
        /// Handles the undo command
        /// </summary>
        /// <param name="parameter">Command paramater</param>
        public void DoUndo(object parameter)
        {
            LayoutManager.Selection.Clear();
            if (LayoutManager.ActionManager.CanUndo)
            {
                LayoutManager.ActionManager.Undo();
            }
        }
        /// <summary>
        /// Gets the redo command
        /// </summary>
        public ICommand RedoCommand { get; private set; }
        /// <summary>
        /// Handls the redo command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoRedo(object parameter)
        {
            LayoutManager.Selection.Clear();
            if (LayoutManager.ActionManager.CanRedo)
            {
                LayoutManager.ActionManager.Redo();
            }
        }

        #endregion
        #region Other Commands

        /// <summary>
        /// Gets the keystate changed command
        /// </summary>
        public ICommand KeyStateChangedCommand { get; private set; }
        /// <summary>
        /// Handles the key state changed command
        /// </summary>
        /// <param name="parameter">Event args (Keystate object)</param>
        public void DoKeyStateChanged(object parameter)
        {
            if (ActiveUserAction != null)
            {
                ActiveUserAction.KeyStateChanged((Keystate)parameter);
            }
        }

        /// <summary>
        /// Gets the bring to front command
        /// </summary>
        public ICommand BringToFrontCommand { get; private set; }
        /// <summary>
        /// Handles the bring to front command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoBringToFront(object parameter)
        {
            if (LayoutManager.Selection.Count > 0)
            {
                LayoutManager.ActionManager.Execute(new BringToFrontAction(LayoutManager, false), true);
            }
        }
        /// <summary>
        /// Gets the move forward command
        /// </summary>
        public ICommand ForwardOneCommand { get; private set; }
        /// <summary>
        /// Handles the move forward command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoForwardOne(object parameter)
        {
            if (LayoutManager.Selection.Count > 0)
            {
                LayoutManager.ActionManager.Execute(new BringToFrontAction(LayoutManager, true), true);
            }
        }
        /// <summary>
        /// Gets the send to back command
        /// </summary>
        public ICommand SendToBackCommand { get; private set; }
        /// <summary>
        /// Handles the send to back command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoSendToBack(object parameter)
        {
            if (LayoutManager.Selection.Count > 0)
            {
                LayoutManager.ActionManager.Execute(new SendToBackAction(LayoutManager, LayoutManager.Selection, false), true);
            }
        }
        /// <summary>
        /// Gets the save layout command
        /// </summary>
        public ICommand SaveLayoutCommand { get; private set; }
        /// <summary>
        /// Handles the save layout command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoSaveLayout(object parameter)
        {
            SaveLayout();
        }
        /// <summary>
        /// Gets the RunActionCommand 
        /// </summary>
        public ICommand QuickActionCommand { get; private set; }
        /// <summary>
        /// Handles the QuickActionCommand
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoQuickAction(object parameter)
        {
            if(!LayoutManager.AScanLockActive)
            {
                LayoutManager.ActionManager.Execute(new QuickActionAction(LayoutManager, LayoutManager.Selection), false);
            }
        }
        /// <summary>
        /// Gets the clear selection command
        /// </summary>
        public ICommand ClearSelectionCommand { get; private set; }
        /// <summary>
        /// Handles the clear selection command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoClearSelection(object parameter)
        {
            LayoutManager.ActionManager.Execute(new ClearSelectionAction(LayoutManager), false);
        }
        /// <summary>
        /// Gets the move backward command
        /// </summary>
        public ICommand BackOneCommand { get; private set; }
        /// <summary>
        /// Handles the move backwards command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoBackOne(object parameter)
        {
            if (LayoutManager.Selection.Count > 0)
            {
                LayoutManager.ActionManager.Execute(new SendToBackAction(LayoutManager, LayoutManager.Selection, true), true);
            }

        }
        /// <summary>
        /// Gets the delete command
        /// </summary>
        public ICommand DeleteCommand { get; private set; }
        /// <summary>
        /// Handles the delete command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoDelete(object parameter)
        {
            if (LayoutManager.Selection.Count > 0)
            {
                LayoutManager.ActionManager.Execute(new RemoveSelectionAction(LayoutManager, LayoutManager.Selection), true);
            }
        }
        /// <summary>
        /// Gets the pan up command
        /// </summary>
        public ICommand NudgeUpCommand { get; private set; }
        /// <summary>
        /// Handles the nudge up command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoNudgeUp(object parameter)
        {
            if (LayoutManager.Selection.Count > 0 && !LayoutManager.AScanLockActive)
            {
                LayoutManager.ActionManager.Execute(new NudgeSelectionAction(
                    LayoutManager,
                    LayoutManager.Selection, NudgeDirection.Up), true);
            }
        }
        /// <summary>
        /// Gets the pan down command
        /// </summary>
        public ICommand NudgeDownCommand { get; private set; }
        /// <summary>
        /// Handles the nudge down  command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoNudgeDown(object parameter)
        {
            if (LayoutManager.Selection.Count > 0 && !LayoutManager.AScanLockActive)
            {
                LayoutManager.ActionManager.Execute(new NudgeSelectionAction(
                    LayoutManager,
                    LayoutManager.Selection, NudgeDirection.Down), true);
            }
        }
        /// <summary>
        /// Gets the pan left command
        /// </summary>
        public ICommand NudgeLeftCommand { get; private set; }
        /// <summary>
        /// Handles the nudge left command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoNudgeLeft(object parameter)
        {
            if (LayoutManager.Selection.Count > 0 && !LayoutManager.AScanLockActive)
            {
                LayoutManager.ActionManager.Execute(new NudgeSelectionAction(
                    LayoutManager,
                    LayoutManager.Selection, NudgeDirection.Left), true);
            }
        }
        /// <summary>
        /// Gets the pan right command
        /// </summary>
        public ICommand NudgeRightCommand { get; private set; }
        /// <summary>
        /// Handles the nudge right command
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoNudgeRight(object parameter)
        {
            if (LayoutManager.Selection.Count > 0 && !LayoutManager.AScanLockActive)
            {
                LayoutManager.ActionManager.Execute(new NudgeSelectionAction(
                    LayoutManager,
                    LayoutManager.Selection, NudgeDirection.Right), true);
            }
        }
        /// <summary>
        /// Gets the page zoom out command
        /// </summary>
        public ICommand PageZoomInCommand { get; private set; }
        /// <summary>
        /// Handles the page zoom out
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoPageZoomIn(object parameter)
        {
            LayoutManager.Settings.DisplayZoom /= PAGE_ZOOM_FACTOR;
        }

        /// <summary>
        /// Gets the page zoom in command
        /// </summary>
        public ICommand PageZoomOutCommand { get; private set; }
        /// <summary>
        /// Handles the page zoom in
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        public void DoPageZoomOut(object parameter)
        {
            LayoutManager.Settings.DisplayZoom *= PAGE_ZOOM_FACTOR;
        }

        /// <summary>
        /// Gets the set tool mode command
        /// </summary>
        public ICommand SetToolModeCommand { get; private set; }
        /// <summary>
        /// Handles the set tool mode command
        /// </summary>
        /// <param name="parameter">Set tool mode parameter as string type</param>
        public void DoSetToolMode(object parameter)
        {
            switch((string)parameter)
            {
                case "Select":
                    {
                        if (ActiveUserAction != null)
                        {
                            ActiveUserAction.Cancel();
                        }
                        DocumentToolMode = DocumentToolMode.Select;
                        (StatusBar as LayoutHomeStatusBarViewModel).Size = null;
                        ActiveUserAction = new UserActions.SelectUserAction(LayoutManager, this);
                        ActiveUserAction.Start();
                        ForceDraw();
                    }
                    break;
                case "Drag": {
                        DocumentToolMode = DocumentToolMode.Drag;
                        (StatusBar as LayoutHomeStatusBarViewModel).Size = null;
                        ActiveUserAction = new DragViewUserAction(LayoutManager, this);
                        ActiveUserAction.Start();
                        ForceDraw();
                } break;
                case "Rectangle select": {
                    DocumentToolMode = DocumentToolMode.RectangleSelect;
                    (StatusBar as LayoutHomeStatusBarViewModel).Size = null;
                    ActiveUserAction = new RectangleSelectUserAction(LayoutManager, this);
                    ActiveUserAction.Start();
                } break;
                case "None": {
                    DocumentToolMode = DocumentToolMode.None;
                } break;
                default:
                    break;
            }
            (StatusBar as LayoutHomeStatusBarViewModel).DocumentToolMode = DocumentToolMode;
        }
        #endregion
        /// <summary>
        /// Sets an initial state of the layout once it's loaded for the first time
        /// </summary>
        private void SetInitialState()
        {
            // will be reset if settings are loaded
            LayoutManager.Settings.DisplayZoom = 1.0;
            LayoutManager.Settings.DisplayCenterX = 0;
            LayoutManager.Settings.DisplayCenterY = 0;

            ActiveMeasurementUnit = MeasurementUnit.Metric;
            DoSetToolMode("Drag");
        }
        /// <summary>
        /// Loads all fonts on the system
        /// </summary>
        private void LoadFonts()
        {
            List<string> familyMembers = new List<string>();
            foreach (FontFamily fontFamily in System.Windows.Media.Fonts.SystemFontFamilies)
            {
                // comes as a string identifier
                familyMembers.Add(fontFamily.ToString());
            }
            // sort the list via LINQ
            availableFonts = familyMembers.OrderBy(n => n).ToArray();
        }
        /// <summary>
        /// Loads required services
        /// </summary>
        private void LoadServices()
        {
            windowManagerService = ServiceManager.GetService<IWindowManagerService>();
            filterPipelineService = ServiceManager.GetService<IFilterPipelineService>();
        }
        
        /// <summary>
        /// Saves the the layout to the database, called from the Shell.Workspace
        /// </summary>
        public async void SaveLayout()
        {
            windowManagerService.ShowWaitMessage(TranslationManager.Instance.Translate("Saving_layout"), false, false, true);
            LayoutManager.Settings.Save();
                SaveViewConfiguration();
            await Task.Run(() => { 
                this.LayoutManager.ActionManager.Execute(new SaveLayoutAction(this.LayoutManager), false);
            });
            LayoutManager.Renderer.Resize(LayoutManager.Renderer.RenderTarget.Width, LayoutManager.Renderer.RenderTarget.Height);
            this.ForceDraw();
            windowManagerService.HideWaitMessage();
        }
        /// <summary>
        /// Call this to save layout from the outside
        /// </summary>
        public void SaveLayoutNonAsync()
        {
            LayoutManager.Settings.Save();
            SaveViewConfiguration();
            this.LayoutManager.ActionManager.Execute(new SaveLayoutAction(this.LayoutManager), false);
            LayoutManager.Renderer.Resize(LayoutManager.Renderer.RenderTarget.Width, LayoutManager.Renderer.RenderTarget.Height);
            this.ForceDraw();
        }

        /// <summary>
        /// Loads the navigation path for this view
        /// </summary>
        private void LoadNavigationPath()
        {
            using(LocationController lc = new LocationController())
            {
                List<String> path = new List<string>();
                lc.GetPath(this.LayoutManager.Inspection, path);
                //We also need to add the active block to the navigation path
                path.Add(this.LayoutManager.Layout.Name);

                base.NavigationPath =  path.ToArray();
            }
        }
        /// <summary>
        /// Updates the rulers and grid, renders the DXF and lets the GUI know to redraw
        /// </summary>
        public void ForceDraw()
        { 
            //The DXF rendering is independent from ther normal rendering, this just sets up the transformation and renders the DXF 
            //if required

            UpdateRulesrAndGrid();
            this.LayoutManager.Renderer.RenderDXF();
            RenderCount++;
            this.NotifyPropertyChanged(() => DXFBitmap);
            this.NotifyPropertyChanged(() => DisplayCenter);
        }
        /// <summary>
        /// Gets a setting out of the user's settings
        /// </summary>
        /// <typeparam name="T">The setting type</typeparam>
        /// <param name="name">The setting name, exclude ui qualifier</param>
        /// <param name="defaultValue">The default value</param>
        /// <returns>The typed setting</returns>
        public T GetUserSetting<T>(string name, T defaultValue)
        {
            using(ConfigurationController cc = new ConfigurationController())
            {
                return cc.GetUserSettingValueOrDefault<T>(UserContext.ActiveUser, name, this.LayoutManager.Layout.Id, 101, defaultValue);
            }
        }

        /// <summary>
        /// Sets a settingin the user's settings
        /// </summary>
        /// <param name="name">The setting name, exclude the ui qualifier</param>
        /// <param name="value">The setting value</param>
        public void SetUserSetting(string name, object value)
        {
            using (ConfigurationController cc = new ConfigurationController())
            {
                cc.SetUserSettingValue(UserContext.ActiveUser, name, this.LayoutManager.Layout.Id, 101, value);
            }
        }

        /// <summary>
        /// Loads the configuration for a view
        /// </summary>
        private void LoadViewConfiguration()
        {
            using (ConfigurationController cc = new ConfigurationController())
            {
                if(this.ActiveView != null)
                {
                    //load gradient, then filters
                    if(this.ActiveView != LayoutManager.Renderer.EmptyView) //only load this for real views
                    {
                        string ggid = ActiveView.GetGradientConfigurationId();
                        string gradientString = cc.GetGlobalSettingValueOrDefault<string>(ggid, this.LayoutManager.Layout.Id, 101, "");
                        GradientData g = GradientData.FromDefault();
                        if (!string.IsNullOrWhiteSpace(gradientString))
                        {
                              g = GradientData.FromXml(gradientString);
                        }

                        //set the gradient range to the data point's min/max
                        g.RangeMinimum = ActiveView.MinimumDataPoint;
                        g.RangeMaximum = ActiveView.MaximumDataPoint;
                        this.GradientData = g;
                    } else
                    {
                        GradientData = global::ZENRITIX.Core.Controls.GradientData.FromDefault();
                    }

                    //load the filters
                    string fid = ActiveView.GetFilterConfigurationId();
                    string filters = cc.GetGlobalSettingValueOrDefault<string>(fid, this.LayoutManager.Layout.Id, 101, "<filters></filters>");
                    if(!string.IsNullOrWhiteSpace(filters))
                    {
                        this.LayoutManager.Renderer.FilterPipeline.DeserializeFiltersFromXml(filters);
                         
                    }
                }
            }
        }
        /// <summary>
        /// Saves the configuration for the current view
        /// </summary>
        private void SaveViewConfiguration()
        {
            using (ConfigurationController cc = new ConfigurationController())
            {
                if(this.ActiveView != null)
                {
                    //save gradient then filters
                    if(this.GradientData != null)
                    {
                        string ggid = ActiveView.GetGradientConfigurationId();
                        string g = this.GradientData.ToXml();
                        cc.SetGlobalSettingValue(ActiveView.GetGradientConfigurationId(), this.LayoutManager.Layout.Id, 101, g);
                    }

                    string fid = ActiveView.GetFilterConfigurationId();
                    string f = this.LayoutManager.Renderer.FilterPipeline.SerializeFiltersToXml();
                    cc.SetGlobalSettingValue(fid, this.LayoutManager.Layout.Id, 101, f);

                }
            }
        }
        /// <summary>
        /// Holds the view model properties
        /// </summary>
        private ZENRITIX.CoreModules.Services.Properties.LayoutViewProperties myProperties;
        /// <summary>
        /// Gets the view model properties
        /// </summary>
        /// <returns>Properties</returns>
        public Object GetProperties()
        {
            if (myProperties == null)
            {
                myProperties = new Services.Properties.LayoutViewProperties(LayoutManager);
            }
            return myProperties;
        }
    }
}
