/*
 * A floating tool window that renders a profile image for one section shape and shows rulers for
 * its length and value range. Setting BScan triggers RegenerateBitmap, which updates the rulers
 * from the scan's start-to-end length and the renderer's gradient bounds, then renders the image
 * asynchronously. The constructor subscribes to event-aggregator events, and they are unsubscribed
 * when this window's own closing event arrives. Filter and gradient events from the layout
 * manager's renderer make the section shape refresh its content window while it is active in the
 * current view.
 */
using ZENRITIX.CoreModules.Graphics.Rendering;
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Graphics.Filters;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Graphics;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using SharpDX;
using Milabex.Core;
using Milabex.WPF.Controls;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.ViewModels
{
	public class ProfileViewerViewModel : ToolItemViewModel
	{
		#region Properties
		/// <summary>
		/// Handed to the window manager each time this tool item is activated.
		/// </summary>
		private StatusBarViewModel StatusBar { get; set; }

		public bool BackgroundVisible { get; set; }

		private Brush pinColor;
		public Brush PinColor
		{
			get { return pinColor; }
			set { Set(() => PinColor, ref pinColor, value); }
		}

		private SectionShape sectionShape;
		/// <summary>
		/// Its renderer supplies the filter pipeline, gradient data and active view that the
		/// handlers compare against. Its MeasurementUnit sets the ruler units.
		/// </summary>
		LayoutManager layoutManager;

		ProfileRenderHelper profileRenderer = new ProfileRenderHelper();

		#region UI Bound Properties
		/// <summary>
		/// PositionStart and PositionEnd hold the horizontal ruler span in the measurement unit's
		/// large unit. RangeStart and RangeEnd hold the gradient bounds. UpdateRulers sets all
		/// four.
		/// </summary>
		private double positionStart = 0;
		public double PositionStart
		{
			get { return positionStart; }
			set { Set(() => this.PositionStart, ref positionStart, value); }
		}

		private double positionEnd = 100;
		public double PositionEnd
		{
			get { return positionEnd; }
			set { Set(() => this.PositionEnd, ref positionEnd, value); }
		}

		private double rangeStart = 0;
		public double RangeStart
		{
			get { return rangeStart; }
			set { Set(() => this.RangeStart, ref rangeStart, value); }
		}

		public double rangeEnd = 100;
		public double RangeEnd
		{
			get { return rangeEnd; }
			set { Set(() => this.RangeEnd, ref rangeEnd, value); }
		}
		#endregion
		#endregion

		#region Constructors and Helpers
		public ProfileViewerViewModel(LayoutManager layoutManager, SectionShape sectionShape)
		{
			this.layoutManager = layoutManager;
			this.sectionShape = sectionShape;

			ConfigureWindow();

			CreateStatusBar();
			SubscribeEvents();

			PinColor = Brushes.White;
			BackgroundVisible = true;
		}
		#endregion

		#region Window Configuration
		private void SetWindowTitle()
		{
			// The direct cast throws if Entity is not a BScan. A null entity or an empty name
			// keeps the plain title.
			BScan bscan = (BScan)this.sectionShape.Entity;
			Title = "Profile Viewer";
			if (bscan != null && bscan.Name != null && bscan.Name.Length > 0)
			{
				Title = "Profile Viewer: " + bscan.Name;
			}
		}

		private void ConfigureWindow()
		{
			SetWindowTitle();
			// The window opens floating, in the "FLOATING" dock group.
			DefaultDock = DockLocation.Floating;
			DockGroup = "FLOATING";
		}
		#endregion

		#region Statusbar Helpers
		private void CreateStatusBar()
		{
			StatusBar = new StatusBarViewModel();
			StatusBar.StatusText = TranslationManager.Instance.Translate("Ready");
		}

		#endregion

		#region Event Configuration and Handlers
		private void SubscribeEvents()
		{
			var eventAggregator = ServiceManager.GetService<IEventAggregator>();

			eventAggregator.GetEvent<ToolItemActivatedEvent>().Subscribe(OnToolItemActivated);
			eventAggregator.GetEvent<ToolItemClosingEvent>().Subscribe(OnToolItemClosing);
			eventAggregator.GetEvent<GradientDataChangedEvent>().Subscribe(OnGradientDataChanged);
			eventAggregator.GetEvent<FilterPipelineChangedEvent>().Subscribe(OnFilterPipelineChanged);
			eventAggregator.GetEvent<FilterPipelineFilterChangedEvent>().Subscribe(OnFilterPipelineFilterChanged);
			eventAggregator.GetEvent<MeasurementUnitChangedEvent>().Subscribe(OnMeasurementUnitActivated);
			eventAggregator.GetEvent<PropertyEditorPropertyChangedEvent>().Subscribe(OnPropertyChanged);
		}

		/// <summary>
		/// Mirrors SubscribeEvents handler for handler. It is called only when this view model's
		/// own closing event arrives.
		/// </summary>
		private void UnsubscribeEvents()
		{
			var eventAggregator = ServiceManager.GetService<IEventAggregator>();

			eventAggregator.GetEvent<ToolItemActivatedEvent>().Unsubscribe(OnToolItemActivated);
			eventAggregator.GetEvent<ToolItemClosingEvent>().Unsubscribe(OnToolItemClosing);
			eventAggregator.GetEvent<GradientDataChangedEvent>().Unsubscribe(OnGradientDataChanged);
			eventAggregator.GetEvent<FilterPipelineChangedEvent>().Unsubscribe(OnFilterPipelineChanged);
			eventAggregator.GetEvent<FilterPipelineFilterChangedEvent>().Unsubscribe(OnFilterPipelineFilterChanged);
			eventAggregator.GetEvent<MeasurementUnitChangedEvent>().Unsubscribe(OnMeasurementUnitActivated);
			eventAggregator.GetEvent<PropertyEditorPropertyChangedEvent>().Unsubscribe(OnPropertyChanged);
		}

		/// <summary>
		/// The event argument is not read. UpdateRulers picks up the newly chosen unit from the
		/// layout manager, and the scan length is recomputed for the conversion.
		/// </summary>
		private void OnMeasurementUnitActivated(MeasurementUnitEventArgs obj)
		{
			Vector2 start = new Vector2((float)bscan.StartX, (float)bscan.StartY);
			Vector2 end = new Vector2((float)bscan.EndX, (float)bscan.EndY);
			// Euclidean length, so start (0,0) and end (3,4) give 5.
			float length = (end - start).Length();

			UpdateRulers(length);
		}

		private void OnFilterPipelineFilterChanged(FilterChangedEventArgs obj)
		{
			// Ignores pipelines belonging to other renderers. Intermediate events are skipped, so
			// the refresh happens only for final filter values.
			if (obj.FilterPipeline == this.layoutManager.Renderer.FilterPipeline)
			{
				if (sectionShape.IsActiveInView(sectionShape.LayoutManager.Renderer.ActiveView))
				{
					if (!obj.IsIntermediateEvent)
						sectionShape.RefreshContentWindow();
				}
			}
		}

		private void OnFilterPipelineChanged(FilterPipelineEventArgs obj)
		{
			if (obj.FilterPipeline == this.layoutManager.Renderer.FilterPipeline)
			{
				if (sectionShape.IsActiveInView(sectionShape.LayoutManager.Renderer.ActiveView))
				{
					sectionShape.RefreshContentWindow();
				}
			}
		}

		private void OnGradientDataChanged(GradientDataEventArgs obj)
		{
			if (obj.GradientData == this.layoutManager.Renderer.GradientData)
			{
				if (sectionShape.IsActiveInView(sectionShape.LayoutManager.Renderer.ActiveView))
				{
					if (!obj.IsIntermediateEvent)
						sectionShape.RefreshContentWindow();
				}
			}
		}

		private void OnToolItemClosing(ToolItemEventArgs obj)
		{
			// Events for other tool items are ignored. The shape's ContentViewModel is cleared
			// before unsubscribing, so the shape no longer refers to this closed window.
			if (obj.ViewModel == this)
			{
				sectionShape.ContentViewModel = null;
				UnsubscribeEvents();
			}
		}

		private void OnToolItemActivated(ToolItemEventArgs obj)
		{
			if (obj.ViewModel == this)
			{
				var windowManager = ServiceManager.GetService<IWindowManagerService>();
				windowManager.SetStatusBar(StatusBar);
			}
		}

		private void OnPropertyChanged(PropertyEditorPropertyChangedEventArgs obj)
		{
			// The event is not matched to this view's entity, so a Name change on any object
			// recomputes the title.
			if (obj.PropertyName == "Name")
			{
				SetWindowTitle();
			}
		}
		#endregion

		#region Rendering


		private void UpdateRulers(float length)
		{

			// Falls back to metric when no unit is set. Length is treated as millimetres and
			// converted to the unit's large unit for the ruler end.
			MeasurementUnit measurementUnit = layoutManager.MeasurementUnit;
			if (measurementUnit == null) measurementUnit = MeasurementUnit.Metric;

			this.PositionStart = 0;
			PositionEnd = measurementUnit.ToLargeUnitFromMM(length);
			RangeStart = this.layoutManager.Renderer.GradientData.LowerBound;
			RangeEnd = this.layoutManager.Renderer.GradientData.UpperBound;
		}

		#region Rendering Helper
		const double IMAGE_DPI = 96;
		const float GRADIENT_SIZE = 2048;
		const int BSCAN_HEIGHT = 100;

		private BScan bscan;
		public BScan BScan
		{ 
			get
			{
				return bscan;
			}
			set
			{
				// The bitmap is regenerated only when Set reports that the scan changed.
				if (Set(() => BScan, ref bscan, value))
				{
					RegenerateBitmap();
				}
			}
		}

		private WriteableBitmap bscanImage;
		public WriteableBitmap BScanImage
		{
			get { return bscanImage; }
			set { Set(() => BScanImage, ref bscanImage, value); }
		}

		private bool isLoadingVisible;
		public bool IsLoadingVisible
		{
			get { return isLoadingVisible; }
			set { Set(() => IsLoadingVisible, ref isLoadingVisible, value); }
		}

		private int regenerateVersion;

		/// <summary>
		/// Each call takes a new version number. After the await, its image is applied only if no
		/// newer call has started. For example, if call 1 finishes after call 2 has begun, version
		/// 1 differs from 2 and its image is discarded, leaving the loading indicator to call 2. A
		/// render exception produces a null image. When the shape is not active in the view, the
		/// image is cleared without rendering.
		/// </summary>
		public async void RegenerateBitmap()
		{
			if (sectionShape.IsActiveInView(layoutManager.Renderer.ActiveView))
			{
				var version = ++regenerateVersion;
				IsLoadingVisible = true;
				Vector2 start = new Vector2((float)bscan.StartX, (float)bscan.StartY);
				Vector2 end = new Vector2((float)bscan.EndX, (float)bscan.EndY);
				float length = (end - start).Length();

				UpdateRulers(length);

				WriteableBitmap image;
				try
				{
					// BSCAN_HEIGHT is passed as the render height, together with the current scan
					// and the layout manager's renderer.
					image = await profileRenderer.GenerateBitmap(BSCAN_HEIGHT, BScan, layoutManager.Renderer, false);
				}
				catch(Exception)
				{
					image = null;
				}

				if (version != regenerateVersion)
					return;

				BScanImage = image;
				IsLoadingVisible = false;
			}
			else
			{
				BScanImage = null;
			}
		}

		public void ClearContent()
		{
			BScanImage = null;
		}

		#endregion
		#endregion
	}
}
