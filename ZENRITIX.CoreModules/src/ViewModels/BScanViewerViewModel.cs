/*
 * Shows a B-scan as a bitmap in a floating tool window, with position and time rulers. Assigning
 * BScan starts RegenerateBitmap, which builds the pixel data on a background task. When the task
 * finishes, it creates the WriteableBitmap and sets the ruler ranges from the scan's length and
 * sample rate. A version counter throws away results from regenerations that a newer call has
 * replaced. The constructor subscribes to shared aggregator events, and each handler filters for
 * this instance. When this tool item closes, it unsubscribes and detaches from its section shape.
 * The scan length and time span are cached so that a unit change can rescale the rulers without
 * regenerating.
 */
using ZENRITIX.CoreModules.Graphics.Rendering;
using System.Windows;
using System.Windows.Media.Imaging;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.Graphics;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.Scripting;
using ZENRITIX.CoreModules.Views;
using ZENRITIX.Data.EF;
using Milabex.DSP;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using SharpDX;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media;
using ZENRITIX.Core.Graphics.Filters;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Events;
using System;

namespace ZENRITIX.CoreModules.ViewModels
{
    public class BScanViewerViewModel : ToolItemViewModel
    {        
        private const int IMAGE_DPI = 96;
        private const float GRADIENT_SIZE = 2048.0f;
        private Brush pinColor;
        private double positionStart;
        private double positionEnd = 100;
        private double timeStart = 0;
        public double timeEnd = 100;
        private BScan bscan;
        private SectionShape sectionShape;
        private LayoutManager layoutManager;
        /// <summary>
        /// Distance between the scan's start and end points, passed to UpdateRulers as millimetres.
        /// It is cached so that OnMeasurementUnitActivated can convert it again.
        /// </summary>
        private double bitmapWidth;
        /// <summary>
        /// Time span covered by the bitmap's height, computed in RegenerateBitmap and reused on
        /// unit changes.
        /// </summary>
        private double bitmapTime;
        private bool isLoadingVisible;
        private Visibility noascanVisibility = Visibility.Collapsed;
        private Dictionary<int, byte[]> ascanData = new Dictionary<int, byte[]>();
        private BScanRenderHelper bscanRenderer = new BScanRenderHelper();
        /// <summary>
        /// Incremented by every RegenerateBitmap call. A run that finds a different value after its
        /// background work returns early, so only the latest request updates the image.
        /// </summary>
        private int regenerateVersion;

        private StatusBarViewModel StatusBar { get; set; }
        public Brush PinColor { get { return pinColor; } set { Set(() => PinColor, ref pinColor, value); } }

        public bool BackgroundVisible { get; set; }
        public string WindowTitle { get; set; }

        public double PositionStart
        {
            get { return positionStart; }
            set
            {
                Set(() => PositionStart, ref positionStart, value);
            }
        }

        public double PositionEnd
        {
            get { return positionEnd; }
            set
            {
                Set(() => PositionEnd, ref positionEnd, value);
            }
        }

        public double TimeStart
        {
            get { return timeStart; }
            set
            {
                Set(() => TimeStart, ref timeStart, value);
            }
        }

        public double TimeEnd
        {
            get { return timeEnd; }
            set
            {
                Set(() => TimeEnd, ref timeEnd, value);
            }
        }

        public Visibility NoAscanVisibility
        {
            get { return noascanVisibility; }
            set { Set(() => NoAscanVisibility, ref noascanVisibility, value); }
        }
        public bool InvertOrientation { get { return true; } }
        public bool InvertValues { get { return true; } }

        public BScan BScan
        {
            get { return bscan; }
            set 
            {                
                // Regenerates only when Set reports a change, so assigning the same scan again
                // does no work.
                if (Set(() => BScan, ref bscan, value))
                {
                    RegenerateBitmap();
                }
            }
        }

        /// <summary>
        /// Has no backing Set call, so every assignment below raises the change notification by
        /// hand.
        /// </summary>
        public WriteableBitmap BScanImage { get; private set; }

        public BScanViewerViewModel(LayoutManager layoutManager, SectionShape sectionShape)
        {
            this.layoutManager = layoutManager;
            this.sectionShape = sectionShape;
            ConfigureWindow();
            CreateStatusBar();
            SubscribeEvents();
            BackgroundVisible = true;
            PinColor = Brushes.White;
        }

        /// <summary>
        /// Converts the length from millimetres into the active unit's large unit and passes the
        /// time through unchanged. Both rulers always start at zero.
        /// </summary>
        private void UpdateRulers(double length, double time)
        {
            var unit = layoutManager.MeasurementUnit;
            // A layout without a unit falls back to metric, so the conversion always has a unit to
            // use.
            if (unit == null) unit = Milabex.Core.MeasurementUnit.Metric;

            positionStart = 0;
            PositionEnd = unit.ToLargeUnitFromMM(length);
            TimeStart = 0;
            TimeEnd = time;
        }

        private void SetWindowTitle()
        {
            // The title gains the section name only when it is non-null and non-empty; otherwise
            // the plain title remains.
            var section = (BScan)sectionShape.Entity;
            Title = "BScan Viewer";
            if(section != null && section.Name != null && section.Name.Length > 0)
            {
                Title = "BScan Viewer: " + section.Name;
            }
        }

        private void OnMeasurementUnitActivated(MeasurementUnitEventArgs obj)
        {
            UpdateRulers(bitmapWidth, bitmapTime);
        }

        private void ConfigureWindow()
        {
            SetWindowTitle();
            DefaultDock = Milabex.WPF.Core.DockLocation.Floating;
            DockGroup = "FLOATING";
        }

        private void CreateStatusBar()
        {
            StatusBar = new StatusBarViewModel();
            StatusBar.StatusText = TranslationManager.Instance.Translate("Ready");
        }

        private void SubscribeEvents()
        {
            // The aggregator is a shared service, so these handlers receive events for every tool
            // item and check the sender themselves.
            var eventAggregator = ServiceManager.GetService<IEventAggregator>();
            eventAggregator.GetEvent<ToolItemActivatedEvent>().Subscribe(OnToolItemActivated);
            eventAggregator.GetEvent<ToolItemClosingEvent>().Subscribe(OnToolItemClosing);
            eventAggregator.GetEvent<MeasurementUnitChangedEvent>().Subscribe(OnMeasurementUnitActivated);
            eventAggregator.GetEvent<PropertyEditorPropertyChangedEvent>().Subscribe(OnPropertyChanged);
        }

        private void UnsubscribeEvents()
        {
            var eventAggregator = ServiceManager.GetService<IEventAggregator>();
            eventAggregator.GetEvent<ToolItemActivatedEvent>().Unsubscribe(OnToolItemActivated);
            eventAggregator.GetEvent<ToolItemClosingEvent>().Unsubscribe(OnToolItemClosing);
            eventAggregator.GetEvent<MeasurementUnitChangedEvent>().Unsubscribe(OnMeasurementUnitActivated);
            eventAggregator.GetEvent<PropertyEditorPropertyChangedEvent>().Unsubscribe(OnPropertyChanged);
        }

        private void OnFilterChanged(FilterChangedEventArgs obj)
        {
            // Ignores filter changes that come from any pipeline other than this layout
            // renderer's.
            if (object.ReferenceEquals(obj.FilterPipeline, layoutManager.Renderer.FilterPipeline) == false)
                return;
            // Refreshes only when the section is shown in the renderer's active view, and skips
            // intermediate events.
            if (sectionShape.IsActiveInView(sectionShape.LayoutManager.Renderer.ActiveView) && !obj.IsIntermediateEvent)
                sectionShape.RefreshContentWindow();
        }

        private void OnFilterPipelineChanged(FilterPipelineEventArgs obj)
        {
            if (object.ReferenceEquals(obj.FilterPipeline, layoutManager.Renderer.FilterPipeline) == false)
                return;
            // Unlike OnFilterChanged, this does not check for intermediate events; any pipeline
            // change refreshes the active section.
            if (sectionShape.IsActiveInView(sectionShape.LayoutManager.Renderer.ActiveView))
                sectionShape.RefreshContentWindow();
        }
                
        private void OnToolItemClosing(ToolItemEventArgs obj)
        {
            // Other tool items closing must not tear this one down, so the sender is compared by
            // reference.
            if(object.ReferenceEquals(obj.ViewModel, this))
            {
                // Detaches this viewer from the section shape before dropping the event
                // subscriptions.
                sectionShape.ContentViewModel = null;
                UnsubscribeEvents();
            }
        }

        private void OnToolItemActivated(ToolItemEventArgs obj)
        {
            if (object.ReferenceEquals(obj.ViewModel, this))
            {
                // Swaps in this viewer's own status bar whenever its window becomes active.
                ServiceManager.GetService<IWindowManagerService>().SetStatusBar(StatusBar);
            }
        }

        private void OnPropertyChanged(PropertyEditorPropertyChangedEventArgs obj)
        {
           // Reacts to a Name change on any edited object, and simply rereads the title from the
           // section entity.
           if(obj.PropertyName == "Name")
            {
                SetWindowTitle();
            }
        }

        /// <summary>
        /// Is async void, so callers cannot await it. Overlapping calls are resolved by the version
        /// check, not by waiting.
        /// </summary>
        public async void RegenerateBitmap()
        {
            var version = ++regenerateVersion;
            IsLoadingVisible = true;
            BScanDataResult bscanData = new BScanDataResult();
            // The scan list and pixel data are computed off the UI thread. The closure reads BScan
            // and the renderer, and writes its result into bscanData.
            await Task.Run(() =>
            {
                var scans = bscanRenderer.GeneratePrimaryScanList(BScan, layoutManager.Renderer);
                bscanData = bscanRenderer.RegenerateBitmapData(BScan, scans);
            });

            // Another call started while this one was waiting, so this result is stale and the
            // newer run owns the image and loading state.
            if (version != regenerateVersion)
                return;

            if (bscanData.NoData)
            {
                // With no A-scan data, the overlay is shown and the image cleared, so the window
                // does not keep showing the previous scan.
                NoAscanVisibility = Visibility.Visible;
                BScanImage = null;
                NotifyPropertyChanged(() => BScanImage);
            }
            else
            {
                // Generate bitmap from renderable.
                GenerateImage(bscanData.BitmapWidth, bscanData.BitmapHeight, bscanData.BitmapData);            

                var frequency = bscanData.SampleRate.ToHz();
                // Height in samples divided by the rate in Hz, times two. For example, 1000
                // samples at 100 MHz gives 1000 / 1e8 * 2 = 2e-5.
                bitmapTime = ((double)bscanData.BitmapHeight / frequency) * 2.0;
                var centerStart = new Vector2((float)bscan.StartX, (float)bscan.StartY);
                var centerEnd = new Vector2((float)bscan.EndX, (float)bscan.EndY);
                // Euclidean distance between the endpoints. For example, a start of (0,0) and an
                // end of (300,400) give 500.
                bitmapWidth = (centerEnd - centerStart).Length();
                UpdateRulers(bitmapWidth, bitmapTime);
            }

            // Only the non-stale run reaches this line, so the indicator stays up until the latest
            // request finishes.
            IsLoadingVisible = false;
        }

        public bool IsLoadingVisible
        {
            get { return isLoadingVisible; }
            set { Set(() => IsLoadingVisible, ref isLoadingVisible, value); }
        }

        /// <summary>
        /// Drops the bitmap and notifies bindings; the rulers and cached sizes keep their last
        /// values.
        /// </summary>
        public void ClearContent()
        {
            BScanImage = null;
            NotifyPropertyChanged(() => BScanImage);
        }

        private void GenerateImage(int width, int height, byte[] bitmapData)
        {
            // A zero dimension or null data produces no image instead of calling the renderer with
            // an empty size.
            if (width == 0 || height == 0 || bitmapData == null)
            {
                BScanImage = null;
            }
            else
            {
                BScanImage =  bscanRenderer.GenerateWriteableBitmap(width, height, bitmapData);
            }

            NotifyPropertyChanged(() => BScanImage);
        }
    }
}
