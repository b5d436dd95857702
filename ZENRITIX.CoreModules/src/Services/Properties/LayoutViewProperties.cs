/*
 * Exposes a layout's view settings to a property grid as properties that read and write straight
 * through to the LayoutManager's Settings object and its renderer's grid manager, keeping no
 * copies of their own. Most toggles are phrased positively as Show... over negative Hide... flags
 * stored in Settings, so each getter and setter inverts the flag. Setters that change how the
 * layout looks call ForceDraw after the write so the repaint sees the new value. The boolean
 * display setters first compare with the current value and skip both the write and the redraw when
 * nothing changes. Grid size and image opacity are converted between the units the user sees and
 * the units stored.
 */
using SharpDX;
using Milabex.Core;
using Milabex.WPF.Localization;
using Milabex.WPF.PropertyGrid;
using System.ComponentModel;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace ZENRITIX.CoreModules.Services.Properties
{
	/// <summary>
	/// Built around a single LayoutManager: the base class receives that manager's Layout, and
	/// every property below reaches the live settings through the stored manager.
	/// </summary>
	public class LayoutViewProperties : LayoutProperties
	{
		/// <summary>
		/// All property reads and writes go through this reference, so the grid shows current
		/// settings rather than a snapshot taken at construction.
		/// </summary>
		private LayoutManager layoutManager;

		/// <summary>
		/// layoutManager.Layout is read in the base call before the field is assigned, so a null
		/// manager throws there rather than later.
		/// </summary>
		public LayoutViewProperties(LayoutManager layoutManager)
			: base(layoutManager.Layout)
		{
			this.layoutManager = layoutManager;
		}

		/// <summary>
		/// The setter writes and redraws only when the flag actually changes; setting true while it
		/// is already true does nothing.
		/// </summary>
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Display"), TranslatableDisplayName("ZENRITIX.CoreModules::Enable_antialiasing"), TranslatableDescription("ZENRITIX.CoreModules::Enable_antialiasing_description")]
		public bool EnableAntialiasing
		{
			get { return layoutManager.Settings.EnableAntialiasing; }
			set
			{
				// The equality check keeps repeated sets from the grid from triggering a full
				// redraw.
				if (layoutManager.Settings.EnableAntialiasing != value)
				{
					layoutManager.Settings.EnableAntialiasing = value;
					layoutManager.ForceDraw();
				}
			}
		}

		/// <summary>
		/// Unlike the Show... properties below, this maps directly to Settings.HideZeroValues with
		/// no inversion, and it redraws only on change.
		/// </summary>
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Display"), TranslatableDisplayName("ZENRITIX.CoreModules::Hide_zero"), TranslatableDescription("ZENRITIX.CoreModules::Hide_zero_description")]
		public bool Hide0Values
		{
			get { return layoutManager.Settings.HideZeroValues; }
			set
			{
				if (layoutManager.Settings.HideZeroValues != value)
				{
					layoutManager.Settings.HideZeroValues = value;
					layoutManager.ForceDraw();
				}
			}
		}

		/// <summary>
		/// Lives on the renderer's GridManager rather than on Settings; the setter writes without
		/// comparing and calls no ForceDraw.
		/// </summary>
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Layout"), TranslatableDisplayName("ZENRITIX.CoreModules::Grid_Snapping_Enabled"), TranslatableDescription("ZENRITIX.CoreModules::Grid_Snapping_Enabled_description")]
		public bool GridSnappingEnabled
		{
			get { return layoutManager.Renderer.GridManager.GridSnappingEnabled; }
			set
			{
				layoutManager.Renderer.GridManager.GridSnappingEnabled = value;
			}
		}

		/// <summary>
		/// Written straight into Settings with no change check and no ForceDraw call.
		/// </summary>
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Layout"), TranslatableDisplayName("ZENRITIX.CoreModules::Lock_Scans"), TranslatableDescription("ZENRITIX.CoreModules::Lock_Scans_description")]
		public bool LockScans
		{
			get { return layoutManager.Settings.LockScans; }
			set
			{
				layoutManager.Settings.LockScans = value;
			}
		}

		/// <summary>
		/// GridManager holds the size in millimetres, while the grid shows it in the layout's
		/// current small unit, so the value is converted on every read and converted back to
		/// millimetres before it is stored.
		/// </summary>
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Layout"), TranslatableDisplayName("ZENRITIX.CoreModules::Grid_Snapping_Size"), TranslatableDescription("ZENRITIX.CoreModules::Grid_Snapping_Size_description")]
		public double GridSize
		{
			get { return layoutManager.MeasurementUnit.ToSmallUnitFromMM(layoutManager.Renderer.GridManager.GridSize, 0); }
			set
			{
				layoutManager.Renderer.GridManager.GridSize = layoutManager.MeasurementUnit.ToMMFromSmallUnit(value);

			}
		}

		//Show Markers
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Show"), TranslatableDisplayName("ZENRITIX.CoreModules::Show_markers"), TranslatableDescription("ZENRITIX.CoreModules::Show_markers_description")]
		public bool ShowMarkers
		{
			// Settings stores the negative flag HideMarkers, so the visible value is its inverse;
			// every Show... property below follows this pattern.
			get { return !layoutManager.Settings.HideMarkers; }
			set
			{
				// Compares the stored Hide flag with the inverted input: with HideMarkers false,
				// setting true gives false != false and nothing happens, while setting false gives
				// false != true, so HideMarkers becomes true and the layout is redrawn.
				if (layoutManager.Settings.HideMarkers != !value)
				{
					layoutManager.Settings.HideMarkers = !value;
					layoutManager.ForceDraw();
				}
			}
		}

		// Show Track Indicators
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Show"), TranslatableDisplayName("ZENRITIX.CoreModules::Show_Tracks"), TranslatableDescription("ZENRITIX.CoreModules::Show_Tracks_description")]
		public bool ShowTrackIndicators
		{
			// Same inversion over HideTrackIndicators; a set that changes nothing neither writes
			// nor redraws.
			get { return !layoutManager.Settings.HideTrackIndicators; }
			set
			{
				if (layoutManager.Settings.HideTrackIndicators != !value)
				{
					layoutManager.Settings.HideTrackIndicators = !value;
					layoutManager.ForceDraw();
				}
			}
		}

		// Show Modifications
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Show"), TranslatableDisplayName("ZENRITIX.CoreModules::Show_Modifiations"), TranslatableDescription("ZENRITIX.CoreModules::Show_Modifications_description")]
		public bool ShowModifications
		{
			// Backed by HideModifications, which is separate from the outline flag in the next
			// property, so modifications and their outlines toggle independently.
			get { return !layoutManager.Settings.HideModifications; }
			set
			{
				if (layoutManager.Settings.HideModifications != !value)
				{
					layoutManager.Settings.HideModifications = !value;
					layoutManager.ForceDraw();
				}
			}
		}

		// Show Modifiation Outlines
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Show"), TranslatableDisplayName("ZENRITIX.CoreModules::Show_ModifiationOutlines"), TranslatableDescription("ZENRITIX.CoreModules::Show_ModificationOutlines_description")]
		public bool ShowModificationOutlines
		{
			get { return !layoutManager.Settings.HideModificationOutlines; }
			set
			{
				if (layoutManager.Settings.HideModificationOutlines != !value)
				{
					layoutManager.Settings.HideModificationOutlines = !value;
					layoutManager.ForceDraw();
				}
			}
		}

		// Show Missing Outlines
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Show"), TranslatableDisplayName("ZENRITIX.CoreModules::Show_Missing_Outlines"), TranslatableDescription("ZENRITIX.CoreModules::Show_Missing_Outlines_description")]
		public bool ShowMissingOutlines
		{
			// HideMissingOutlines is inverted in the same way, and a redraw happens only when the
			// flag flips.
			get { return !layoutManager.Settings.HideMissingOutlines; }
			set
			{
				if (layoutManager.Settings.HideMissingOutlines != !value)
				{
					layoutManager.Settings.HideMissingOutlines = !value;
					layoutManager.ForceDraw();
				}
			}
		}

		// Show Scaned Images
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Show"), TranslatableDisplayName("ZENRITIX.CoreModules::Show_Images"), TranslatableDescription("ZENRITIX.CoreModules::Show_Images_description")]
		public bool ShowImages
		{
			get { return !layoutManager.Settings.HideImages; }
			set
			{
				if (layoutManager.Settings.HideImages != !value)
				{
					layoutManager.Settings.HideImages = !value;
					layoutManager.ForceDraw();
				}
			}
		}

		// Show Plate Reference Indicators
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Show"), TranslatableDisplayName("ZENRITIX.CoreModules::Show_Reference_Indicators"), TranslatableDescription("ZENRITIX.CoreModules::Show_Reference_Indicator_description")]
		public bool ShowReferenceIndicators
		{
			// Maps to HidePlateReferenceIndicators, while the next property uses the separate
			// HideScanReferenceIndicators, so plate and scan indicators are shown or hidden
			// independently.
			get { return !layoutManager.Settings.HidePlateReferenceIndicators; }
			set
			{
				if (layoutManager.Settings.HidePlateReferenceIndicators != !value)
				{
					layoutManager.Settings.HidePlateReferenceIndicators = !value;
					layoutManager.ForceDraw();
				}
			}
		}

		// Show Scan Reference Indicators
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Show"), TranslatableDisplayName("ZENRITIX.CoreModules::Show_Scan_Reference_Indicators"), TranslatableDescription("ZENRITIX.CoreModules::Show_Scan_Reference_Indicator_description")]
		public bool ShowScanReferenceIndicators
		{
			get { return !layoutManager.Settings.HideScanReferenceIndicators; }
			set
			{
				if (layoutManager.Settings.HideScanReferenceIndicators != !value)
				{
					layoutManager.Settings.HideScanReferenceIndicators = !value;
					layoutManager.ForceDraw();
				}
			}
		}

		// Show Plate Labels
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Show"), TranslatableDisplayName("ZENRITIX.CoreModules::Show_Labels"), TranslatableDescription("ZENRITIX.CoreModules::Show_Labels_description")]
		public bool ShowPlateLabels
		{
			// The property is named for plate labels, but it is backed by the general HideLabels
			// flag in Settings.
			get { return !layoutManager.Settings.HideLabels; }
			set
			{
				if (layoutManager.Settings.HideLabels != !value)
				{
					layoutManager.Settings.HideLabels = !value;
					layoutManager.ForceDraw();
				}
			}
		}

		// Show Scaned Outlines
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Show"), TranslatableDisplayName("ZENRITIX.CoreModules::Show_scan_outlines"), TranslatableDescription("ZENRITIX.CoreModules::Show_scan_outlines_description")]
		public bool ShowScanOutlines
		{
			get { return !layoutManager.Settings.HideScanOutlines; }
			set
			{
				if (layoutManager.Settings.HideScanOutlines != !value)
				{
					layoutManager.Settings.HideScanOutlines = !value;
					layoutManager.ForceDraw();
				}
			}
		}

		// Show Group Outlines
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Show"), TranslatableDisplayName("ZENRITIX.CoreModules::Show_group_outlines"), TranslatableDescription("ZENRITIX.CoreModules::Show_group_outlines_description")]
		public bool ShowGroupOutlines
		{
			get { return !layoutManager.Settings.HideGroupOutlines; }
			set
			{
				if (layoutManager.Settings.HideGroupOutlines != !value)
				{
					layoutManager.Settings.HideGroupOutlines = !value;
					layoutManager.ForceDraw();
				}
			}
		}

		// Show Plate Outlines
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Show"), TranslatableDisplayName("ZENRITIX.CoreModules::Show_plates"), TranslatableDescription("ZENRITIX.CoreModules::Show_plates_description")]
		public bool ShowPlatesOutlines
		{
			get { return !layoutManager.Settings.HidePlateOutlines; }
			set
			{
				if (layoutManager.Settings.HidePlateOutlines != !value)
				{
					layoutManager.Settings.HidePlateOutlines = !value;
					layoutManager.ForceDraw();
				}
			}
		}

		// Show Scan Background
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Show"), TranslatableDisplayName("ZENRITIX.CoreModules::Show_scan_backgrounds"), TranslatableDescription("ZENRITIX.CoreModules::Show_scan_backgrounds_description")]
		public bool ShowScanBackgrounds
		{
			// Scan and plate backgrounds have separate hide flags here and separate colours
			// further down, so each can be shown and coloured on its own.
			get { return !layoutManager.Settings.HideScanBackgrounds; }
			set
			{
				if (layoutManager.Settings.HideScanBackgrounds != !value)
				{
					layoutManager.Settings.HideScanBackgrounds = !value;
					layoutManager.ForceDraw();
				}
			}
		}

		// Show Plate Background
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Show"), TranslatableDisplayName("ZENRITIX.CoreModules::Show_plate_backgrounds"), TranslatableDescription("ZENRITIX.CoreModules::Show_plate_backgrounds_description")]
		public bool ShowPlateBackgrounds
		{
			get { return !layoutManager.Settings.HidePlateBackgrounds; }
			set
			{
				if (layoutManager.Settings.HidePlateBackgrounds != !value)
				{
					layoutManager.Settings.HidePlateBackgrounds = !value;
					layoutManager.ForceDraw();
				}
			}
		}

		// Invert Background
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Display"), TranslatableDisplayName("ZENRITIX.CoreModules::Invert_layout_background"), TranslatableDescription("ZENRITIX.CoreModules::Invert_layout_background_description")]
		public bool InvertLayoutBackground
		{
			// Not inverted: InvertBackground is stored exactly as given, and a redraw happens only
			// on change.
			get { return layoutManager.Settings.InvertBackground; }
			set
			{
				if (layoutManager.Settings.InvertBackground != value)
				{
					layoutManager.Settings.InvertBackground = value;
					layoutManager.ForceDraw();
				}
			}
		}

		//Show Background
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Show"), TranslatableDisplayName("ZENRITIX.CoreModules::Show_layout_grid"), TranslatableDescription("ZENRITIX.CoreModules::Show_layout_grid_description")]
		public bool ShowLayoutGrid
		{
			// Although it sits among the Show... properties, it is backed by
			// Settings.BackgroundVisible directly, without inversion.
			get { return layoutManager.Settings.BackgroundVisible; }
			set
			{
				if (layoutManager.Settings.BackgroundVisible != value)
				{
					layoutManager.Settings.BackgroundVisible = value;
					layoutManager.ForceDraw();
				}
			}
		}

		// Plate Background COlor
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Display"), TranslatableDisplayName("ZENRITIX.CoreModules::Plate_background_color"), TranslatableDescription("ZENRITIX.CoreModules::Plate_background_color_description"), Editor(typeof(ColorPickerTypeEditor), typeof(ColorPickerTypeEditor))]
		public Color PlateBackgroundColor
		{
			// Settings keeps a SharpDX colour; the getter converts it to a WPF Color for the
			// ColorPickerTypeEditor named in the attributes.
			get { return layoutManager.Settings.PlateBackgroundColor.ToWpfColor(); }
			set
			{
				// The WPF colour is converted to a four-component SharpDX colour and then cast to
				// SharpDX.Color for storage. There is no change check, so every set triggers a
				// redraw, even when the colour is the same.
				layoutManager.Settings.PlateBackgroundColor = (SharpDX.Color)value.ToSharpDXColor4();
				layoutManager.ForceDraw();
			}
		}

		// Scan Background Color
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Display"), TranslatableDisplayName("ZENRITIX.CoreModules::Scan_background_color"), TranslatableDescription("ZENRITIX.CoreModules::Scan_background_color_description"), Editor(typeof(ColorPickerTypeEditor), typeof(ColorPickerTypeEditor))]
		public Color ScanBackgroundColor
		{
			get { return layoutManager.Settings.ScanBackgroundColor.ToWpfColor(); }
			set
			{
				// Uses the same conversion and unconditional redraw as PlateBackgroundColor, but
				// stores into ScanBackgroundColor.
				layoutManager.Settings.ScanBackgroundColor = (SharpDX.Color)value.ToSharpDXColor4();
				layoutManager.ForceDraw();
			}
		}

		// Image Opacity
		[TranslatableCategory("ZENRITIX.CoreModules::Category_Display"), TranslatableDisplayName("ZENRITIX.CoreModules::Image_opacity"), TranslatableDescription("ZENRITIX.CoreModules::Image_opacity_description")]
		public float ImageOpacity
		{
			// Settings stores alpha as a fraction while the grid shows a percentage, so an
			// ImageAlpha of 0.4 reads as 40.
			get { return layoutManager.Settings.ImageAlpha * 100; }
			set
			{
				// Clamps the input to 0..100 before dividing, so 150 stores alpha 1 and -5 stores
				// alpha 0; the clamped value is what gets reused below.
				value = MathUtil.Clamp(value, 0, 100);
				// A float divided by the int 100 stays a float, so 40 becomes 0.4.
				layoutManager.Settings.ImageAlpha = value / 100;
				layoutManager.ForceDraw();
			}
		}


		/// <summary>
		/// Read-only and taken from the layout itself rather than from Settings; it uses the plain
		/// Category attribute instead of the translatable ones above.
		/// </summary>
		[Category("General")]
		public string Name
		{
			get { return layoutManager.Layout.Name; }
		}

	}
}
