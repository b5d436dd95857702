/*
 * Holds the display settings of one layout. Some are kept in fields or auto-properties here, and
 * the rest are read from and written straight through to the layout manager's renderer, grid
 * manager and DXF renderer. Properties marked with UserSettingAttribute are persisted by Save and
 * restored by Load through reflection: global ones are stored per layout, the others per active
 * user and layout. Colours travel to storage as #AARRGGBB hex strings. Several setters publish a
 * LayoutSettingChangedEvent carrying the layout and the changed setting's name, so listeners can
 * react to zoom, centre and background changes.
 */
using ZENRITIX.CoreModules.Events;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.WPF.Services;
using System;
using System.Linq;
using System.Windows;

namespace ZENRITIX.CoreModules.Services
{
    public class LayoutSettings
    {
        /// <summary>
        /// Default fill colours as #AARRGGBB strings, parsed once by the colour property
        /// initialisers below.
        /// </summary>
        const string DEFAULT_PLATE_FILL_COLOR = "#FF323232";
        const string DEFAULT_SCAN_FILL_COLOR = "#FF7F7F7F";
        /// <summary>
        /// Held only here; setting ImageAlpha changes this field and publishes no event.
        /// </summary>
        float imageAlpha = 1.0f;
        LayoutManager layoutManager;
        bool invertBackground;
        bool backgroundVisible = true;

        [UserSetting("Image opacity")]
        public float ImageAlpha
        {
            get { return imageAlpha; }
            set
            {
                imageAlpha = value;
            }
        }

        [UserSetting("Invert background")]
        public bool InvertBackground
        {
            get { return invertBackground; }
            set
            {
                // Only a real change reaches the renderer and raises LayoutSettingChangedEvent
                // named InvertBackground; assigning the current value again does nothing.
                if (invertBackground != value)
                {
                    invertBackground = value;
                    if (layoutManager != null)
                    {
                        layoutManager.Renderer.InvertBackground = value;
                    }
                    // The DXF renderer gets its background state by reading back the value just
                    // written to the renderer.
                    layoutManager.Renderer.DXFRenderer.SetBackgroundState(layoutManager.Renderer.InvertBackground);
                    ServiceManager.GetService<ZENRITIX.Core.Events.IEventAggregator>().GetEvent<LayoutSettingChangedEvent>().Publish(new LayoutSettingChangedEventArgs(layoutManager.Layout, "InvertBackground"));
                }
            }
        }

        [UserSetting("Background visible")]
        public bool BackgroundVisible
        {
            get { return backgroundVisible; }
            set
            {
                // Only stores the flag and publishes the event; nothing on the renderer is set
                // here, unlike InvertBackground.
                if (backgroundVisible != value)
                {
                    backgroundVisible = value;
                    ServiceManager.GetService<ZENRITIX.Core.Events.IEventAggregator>().GetEvent<LayoutSettingChangedEvent>().Publish(new LayoutSettingChangedEventArgs(layoutManager.Layout, "BackgroundVisible"));
                }
            }
        }

        /// <summary>
        /// Plain flags held on this object with no event; the initial values are what Load falls
        /// back to when nothing is stored for the user and layout.
        /// </summary>
        [UserSetting("Hide markers")]
        public bool HideMarkers { get; set; }

        [UserSetting("Hide plates")]
        public bool HidePlates { get; set; }

        [UserSetting("Hide missing outlines")]
        public bool HideMissingOutlines { get; set; }

        [UserSetting("Hide labels")]
        public bool HideLabels { get; set; }

        [UserSetting("Hide scan outlines")]
        public bool HideScanOutlines { get; set; }

        [UserSetting("Hide reference indicators")]
        public bool HidePlateReferenceIndicators { get; set; }

        /// <summary>
        /// This and the next three flags start as true, so on a layout with no stored value those
        /// items are hidden.
        /// </summary>
        [UserSetting("Hide scan reference idicators")]
        public bool HideScanReferenceIndicators { get; set; } = true;

        [UserSetting("Hide group outlines")]
        public bool HideGroupOutlines { get; set; } = true;

        [UserSetting("Hide track indicators")]
        public bool HideTrackIndicators { get; set; } = true;

        [UserSetting("Hide scan backgrounds")]
        public bool HideScanBackgrounds { get; set; } = true;

        [UserSetting("Hide plate backgrounds")]
        public bool HidePlateBackgrounds { get; set; }

        [UserSetting("Hide plate outlines")]
        public bool HidePlateOutlines { get; set; }

        [UserSetting("Hide images")]
        public bool HideImages { get; set; }

        [UserSetting("Hide modifications")]
        public bool HideModifications { get; set; }

        [UserSetting("Hide modification outlines")]
        public bool HideModificationOutlines { get; set; }

        [UserSetting("Lock Scans")]
        public bool LockScans { get; set; }

        [UserSetting("Tank North")]
        public double TankNorth { get; set; }

        /// <summary>
        /// The true argument makes this a global setting stored per layout rather than per user.
        /// The value lives in the renderer, and every assignment publishes DisplayZoom, even when
        /// the value is unchanged.
        /// </summary>
        [UserSetting("DisplayZoom", true)]
        public double DisplayZoom
        {
            get { return layoutManager.Renderer.DisplayZoom; }
            set
            {
                layoutManager.Renderer.DisplayZoom = value;
                ServiceManager.GetService<ZENRITIX.Core.Events.IEventAggregator>().GetEvent<LayoutSettingChangedEvent>().Publish(new LayoutSettingChangedEventArgs(layoutManager.Layout, "DisplayZoom"));
            }
        }

        /// <summary>
        /// Each axis setter rebuilds the renderer's centre point while keeping the other axis, and
        /// publishes nothing; Load restores the centre through these two properties.
        /// </summary>
        [UserSetting("DisplayCenterX", true)]
        public double DisplayCenterX
        {
            get { return layoutManager.Renderer.DisplayCenter.X; }
            set { layoutManager.Renderer.DisplayCenter = new Point(value, layoutManager.Renderer.DisplayCenter.Y); }
        }

        [UserSetting("DisplayCenterY", true)]
        public double DisplayCenterY
        {
            get { return layoutManager.Renderer.DisplayCenter.Y; }
            set { layoutManager.Renderer.DisplayCenter = new Point(layoutManager.Renderer.DisplayCenter.X, value); }
        }

        /// <summary>
        /// Not persisted itself. Setting it applies X then Y through the axis properties and then
        /// publishes a single DisplayCenter event after both are in place.
        /// </summary>
        public Point DisplayCenter
        {
            get { return new Point(DisplayCenterX, DisplayCenterY); }
            set 
            { 
                DisplayCenterX = value.X;
                DisplayCenterY = value.Y;
                ServiceManager.GetService<ZENRITIX.Core.Events.IEventAggregator>().GetEvent<LayoutSettingChangedEvent>().Publish(new LayoutSettingChangedEventArgs(layoutManager.Layout, "DisplayCenter"));
            }
        }

        /// <summary>
        /// Same per-axis pattern as DisplayCenterX and DisplayCenterY, applied to the renderer's
        /// custom origin and without an event.
        /// </summary>
        [UserSetting("CustomOriginX", true)]
        public double CustomOriginX
        {
            get { return layoutManager.Renderer.CustomOrigin.X; }
            set { layoutManager.Renderer.CustomOrigin = new Point(value, layoutManager.Renderer.CustomOrigin.Y); }
        }

        [UserSetting("CustomOriginY", true)]
        public double CustomOriginY
        {
            get { return layoutManager.Renderer.CustomOrigin.Y; }
            set { layoutManager.Renderer.CustomOrigin = new Point(layoutManager.Renderer.CustomOrigin.X, value); }
        }

        /// <summary>
        /// Persisted as the unit's name, and a null unit reads as Metric. On set, null or Metric
        /// selects metric and any other string selects imperial.
        /// </summary>
        [UserSetting("MeasurementUnit", true)]
        public string ActiveMeasurementUnit
        {
            get
            {
                if (layoutManager.MeasurementUnit == null)
                {
                    return "Metric";
                }
                else
                {
                    return layoutManager.MeasurementUnit.Name;
                }
            }
            set
            {
                if(value == null || value == "Metric")
                {
                    layoutManager.MeasurementUnit = MeasurementUnit.Metric;
                }
                else
                {
                    layoutManager.MeasurementUnit = MeasurementUnit.Imperial;
                }
            }
        }

        /// <summary>
        /// Grid and magnet snapping values are owned by the renderer's grid manager; these four
        /// properties only forward to it.
        /// </summary>
        [UserSetting("Grid Snapping Enabled")]
        public bool GridSnappingEnabled
        {
            get { return layoutManager.Renderer.GridManager.GridSnappingEnabled; }
            set { layoutManager.Renderer.GridManager.GridSnappingEnabled = value; }
        }

        [UserSetting("Grid Size")]
        public double GridSize
        {
            get { return layoutManager.Renderer.GridManager.GridSize; }
            set { layoutManager.Renderer.GridManager.GridSize = value; }
        }

        [UserSetting("Magnet Snapping Enabled")]
        public bool MagnetSnappingEnabled
        {
            get { return layoutManager.Renderer.GridManager.MagnetSnappingEnabled; }
            set { layoutManager.Renderer.GridManager.MagnetSnappingEnabled = value; }
        }

        [UserSetting("Magnet Snapping Range")]
        public double MagnetSnappingRange
        {
            get { return layoutManager.Renderer.GridManager.MagnetSnapRange; }
            set { layoutManager.Renderer.GridManager.MagnetSnapRange = value; }
        }

        /// <summary>
        /// Forwards to the renderer's Hide0Values flag.
        /// </summary>
        [UserSetting("Hide 0 Values")]
        public bool HideZeroValues
        {
            get { return layoutManager.Renderer.Hide0Values; }
            set { layoutManager.Renderer.Hide0Values = value; }
        }

        [UserSetting("Enable antialiasing")]
        public bool EnableAntialiasing { get; set; } = true;

        /// <summary>
        /// The default is built by parsing the hex constant into a WPF colour and converting it to
        /// SharpDX; Save and Load turn the value into a hex string and back.
        /// </summary>
        [UserSetting("Scan background colour")]
        public SharpDX.Color ScanBackgroundColor { get; set; } = (SharpDX.Color)((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(DEFAULT_SCAN_FILL_COLOR)).ToSharpDXColor4();

        [UserSetting("Plate background colour")]
        public SharpDX.Color PlateBackgroundColor { get; set; } = (SharpDX.Color)((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(DEFAULT_PLATE_FILL_COLOR)).ToSharpDXColor4();

        [UserSetting("DXFAttachmentID", true)]
        public int DXFAttachmentId { get; set; }

        /// <summary>
        /// The DXF scale and offsets belong to the renderer's DXF renderer and are saved globally
        /// per layout.
        /// </summary>
        [UserSetting("DXFScale", true)]
        public double DXFScale
        {
            get { return layoutManager.Renderer.DXFRenderer.Scale; }
            set { layoutManager.Renderer.DXFRenderer.Scale = value; }
        }

        [UserSetting("DXFXOffset", true)]
        public double DXFXOffset
        {
            get { return layoutManager.Renderer.DXFRenderer.XOffset; }
            set { layoutManager.Renderer.DXFRenderer.XOffset = value; }
        }

        [UserSetting("DXFYOffset", true)]
        public double DXFYOffset
        {
            get { return layoutManager.Renderer.DXFRenderer.YOffset; }
            set { layoutManager.Renderer.DXFRenderer.YOffset = value; }
        }

        /// <summary>
        /// Many properties forward to the layout manager, so reading or writing them, including
        /// through Save and Load, needs a non-null layout manager with a renderer.
        /// </summary>
        public LayoutSettings(LayoutManager layoutManager)
        {
            this.layoutManager = layoutManager;
        }

        /// <summary>
        /// Has no UserSettingAttribute, so Save and Load skip it and each new instance starts with
        /// false.
        /// </summary>
        public bool ShowOtherScansWhenReprocessing { get; set; }

        /// <summary>
        /// Walks every public property and writes only those with UserSettingAttribute: global ones
        /// under the layout id alone, the rest also under the active user. Colours are first turned
        /// into a lowercase #aarrggbb string, e.g. A 255, R 16, G 32, B 48 gives #ff102030. Other
        /// values are passed as their boxed property value.
        /// </summary>
        public void Save()
        {
            using (ZENRITIX.Data.Controllers.ConfigurationController controller = new ZENRITIX.Data.Controllers.ConfigurationController())
            {
                foreach (var prop in this.GetType().GetProperties())
                {
                    // The attribute allows only one use per property, so at most one instance is
                    // found and attribute[0] is it.
                    var attribute = prop.GetCustomAttributes(typeof(UserSettingAttribute), false);

                    if (attribute.Any())
                    {
                        var settingName = (attribute[0] as UserSettingAttribute).SettingName;
                        if ((attribute[0] as UserSettingAttribute).IsGlobal)
                        {
                            // Colours are stored as a hex string.
                            if (prop.PropertyType == typeof(SharpDX.Color))
                            {
                                var intColor = (SharpDX.Color)prop.GetValue(this);
                                // x2 writes each byte as two lowercase hex digits, in alpha, red,
                                // green, blue order.
                                var convertedColor = $"#{intColor.A:x2}{intColor.R:x2}{intColor.G:x2}{intColor.B:x2}";
                                controller.SetGlobalSettingValue(settingName, layoutManager.Layout.Id, (int)ObjectType.Layout, convertedColor);
                            }
                            else
                            {
                                controller.SetGlobalSettingValue(settingName, layoutManager.Layout.Id, (int)ObjectType.Layout, prop.GetValue(this));
                            }                            
                        }                        
                        else
                        {
                            // Colours are stored as a hex string.
                            if (prop.PropertyType == typeof(SharpDX.Color))
                            {
                                var intColor = (SharpDX.Color)prop.GetValue(this);
                                var convertedColor = $"#{intColor.A:x2}{intColor.R:x2}{intColor.G:x2}{intColor.B:x2}";
                                controller.SetUserSettingValue(ZENRITIX.Data.Controllers.UserContext.ActiveUser, settingName, layoutManager.Layout.Id, (int)ObjectType.Layout, convertedColor);
                            }
                            else
                            {
                                controller.SetUserSettingValue(ZENRITIX.Data.Controllers.UserContext.ActiveUser, settingName, layoutManager.Layout.Id, (int)ObjectType.Layout, prop.GetValue(this));
                            }                            
                        }
                    }
                }
            }
        }

        public SharpDX.Color ParseSharpDXColor(string color)
        {            
            return SharpDX.Color.Transparent;
        }

        /// <summary>
        /// Mirror of Save: each attributed property is read back with its current value as the
        /// default, so a setting that was never stored keeps its initialiser or renderer value.
        /// </summary>
        public void Load()
        {
            using (ZENRITIX.Data.Controllers.ConfigurationController controller = new ZENRITIX.Data.Controllers.ConfigurationController())
            {
                foreach (var prop in this.GetType().GetProperties())
                {
                    var attribute = prop.GetCustomAttributes(typeof(UserSettingAttribute), false);

                    if (attribute.Any())
                    {
                        var settingName = (attribute[0] as UserSettingAttribute).SettingName;
                        if ((attribute[0] as UserSettingAttribute).IsGlobal)
                        {
                            // Colours are read back from a hex string.
                            if (prop.PropertyType == typeof(SharpDX.Color))
                            {
                                var intColor = (SharpDX.Color)prop.GetValue(this);
                                var hexColor = $"#{intColor.A:x2}{intColor.R:x2}{intColor.G:x2}{intColor.B:x2}";
                                // The default is the current colour as hex, so a missing entry
                                // yields a string that parses back to the same colour.
                                var color = (string)controller.GetGlobalSettingValueOrDefault(settingName, layoutManager.Layout.Id, (int)ObjectType.Layout, typeof(string), hexColor);
                                // A stored value that does not start with # leaves the property
                                // unchanged.
                                if (color.StartsWith("#"))
                                {
                                    var converted = (SharpDX.Color)((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(color)).ToSharpDXColor4();
                                    prop.SetValue(this, converted);
                                }
                            }
                            else
                            {
                                prop.SetValue(this, controller.GetGlobalSettingValueOrDefault(settingName, layoutManager.Layout.Id, (int)ObjectType.Layout, prop.PropertyType, prop.GetValue(this)));
                            }                            
                        }                        
                        else
                        {
                            // Colours are read back from a hex string.
                            if (prop.PropertyType == typeof(SharpDX.Color))
                            {
                                var intColor = (SharpDX.Color)prop.GetValue(this);
                                var hexColor = $"#{intColor.A:x2}{intColor.R:x2}{intColor.G:x2}{intColor.B:x2}";
                                var color = (string)controller.GetUserSettingValueOrDefault(ZENRITIX.Data.Controllers.UserContext.ActiveUser, settingName, layoutManager.Layout.Id, (int)ObjectType.Layout, typeof(string), hexColor);
                                if (color.StartsWith("#"))
                                {
                                    // Short user colours are padded to #AARRGGBB before parsing:
                                    // #102030, seven characters, becomes #FF102030 with full
                                    // alpha. Other short forms are right-padded with zeros, e.g.
                                    // #ABC becomes #ABC00000.
                                    if (color.Length < 9)
                                    {
                                        color = color.Length == 7 ? "#FF" + color.Substring(1) : color.PadRight(9, '0');
                                    }

                                    // A string that ColorConverter cannot parse is ignored, and
                                    // the property keeps its current value.
                                    try
                                    {
                                        var converted = (SharpDX.Color)((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(color)).ToSharpDXColor4();
                                        prop.SetValue(this, converted);
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                            else
                            {
                                // Other types are requested as the property's own type. The
                                // returned object goes straight into SetValue, so it must be of
                                // that type.
                                prop.SetValue(this, controller.GetUserSettingValueOrDefault(ZENRITIX.Data.Controllers.UserContext.ActiveUser, settingName, layoutManager.Layout.Id, (int)ObjectType.Layout, prop.PropertyType, prop.GetValue(this)));
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marks a LayoutSettings property for Save and Load. SettingName is the storage key, and
    /// IsGlobal selects per-layout storage over per-user-and-layout storage.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UserSettingAttribute : Attribute
    {
        public string SettingName { get; private set; }
        public bool IsGlobal { get; private set; }

        public UserSettingAttribute(string settingName, bool isGlobal = false)
        {
            SettingName = settingName;
            IsGlobal = isGlobal;
        }
    }
}
