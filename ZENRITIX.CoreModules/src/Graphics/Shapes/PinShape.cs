/*
 * Draws a marker pin on the layout, using one of two fixed XAML outlines chosen by the marker's
 * type, a fill colour set per type and a two-character index label. Pins stay the same size on
 * screen at any zoom, and pins that belong to another view are drawn in disabled colours without a
 * label. An attached A-scan tool window is refreshed whenever the pin moves or rotates, or when
 * the scan under it is reprocessed. The refresh looks up the scan at the pin's position, reads the
 * A-scan samples and gates from the scan's file, and passes them to the viewer. Event
 * subscriptions clear the window reference when that tool closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using Milabex.Core;
using Milabex.DSP.UT;
using Milabex.Graphics.Direct2D;
using SharpDX;
using ZENRITIX.Core.Services;
using Milabex.WPF.Services;
using ZENRITIX.Core.Events;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Controllers;
using ZENRITIX.CoreModules.Services.Properties;
using ZENRITIX.Data.Model;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using ZENRITIX.CoreModules.ViewModels.Tools;
using ZENRITIX.CoreModules.Utils;
using ZENRITIX.Core.Utils;
using ZENRITIX.CoreModules.Controls.GateEditor;
using ZENRITIX.CoreModules.Reanalysis;
using RectExt = Milabex.Core.RectExtensions;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    public class PinShape : PinXAMLShape, IHasAttachments, ISelectable, IRotatable, IHasContent
    {
        /// <summary>
        /// Parsed again on every `Build`, and only the one matching the marker type is assigned to
        /// `Paths`.
        /// </summary>
        private IEnumerable<Milabex.Graphics.Direct2D.Path> notePinGeometryPaths;
        private IEnumerable<Milabex.Graphics.Direct2D.Path> ascanPinGeometryPaths;
        /// <summary>
        /// Kept between frames only so the previous text resources can be disposed at the start of
        /// the next `Draw`.
        /// </summary>
        private TextFormat textFormat;
        private TextLayout textLayout;
        public Marker Marker { get; private set; }

        /// <summary>
        /// Chosen once in the constructor from the marker type. A type not listed in the switch
        /// keeps the default `Color` value.
        /// </summary>
        private Color originalFillColor;
        /// <summary>
        /// A single instance that is filled in again on each successful A-scan lookup and handed to
        /// the viewer.
        /// </summary>
        private AScanInfo pinAScanInfo = new AScanInfo();
        /// <summary>
        /// The scan last loaded from the database. It is reloaded only when the scan under the pin
        /// has a different id.
        /// </summary>
        private Scan currentPinScan;
        /// <summary>
        /// Given to the viewer whenever no A-scan data can be shown at the pin.
        /// </summary>
        private AScanInfo emptyAScanInfo = new AScanInfo();

        public PinShape(Marker shapeEntity, LayoutManager layoutManager) : base(layoutManager)
        {
            RenderLayer = RenderLayer.TopLayer;

            // Must be set before `Build`, because `Build` switches on `Marker.Type`.
            Marker = shapeEntity;
            // Building here parses geometry through `LayoutManager.Renderer`, so the renderer must
            // already exist when a pin is constructed.
            Build();
            Entity = shapeEntity;

            FixedStroke = true;
            FixedZoom = true;
            Scale = new Vector2(0.6f, 0.6f);
            Rotation = 0;
            StrokeOverrideColor = null;

            switch ((MarkerType)shapeEntity.Type)
            {
                case MarkerType.BluePin: originalFillColor = Color.Blue; break;
                case MarkerType.GreenPin: originalFillColor = Color.Green; break;
                case MarkerType.RedPin: originalFillColor = Color.Red; break;
                case MarkerType.YellowPin: originalFillColor = Color.Yellow; break;
                case MarkerType.AScanPin: originalFillColor = Color.White; break;
            }

            SubscribeEvents();
        }

        private void SubscribeEvents()
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<ToolItemClosedEvent>().Subscribe(OnToolItemClosed);
            ServiceManager.GetService<IEventAggregator>().GetEvent<ScanReprocessedEvent>().Subscribe(OnScanReprocessed);
        }

        private void OnScanReprocessed(ScanEventArgs obj)
        {
            // Refreshes only when a window is attached and a scan has already been loaded for this
            // pin, and then only if the ids match.
            if (ContentViewModel != null && currentPinScan != null)
            {
                if(currentPinScan.Id == obj.Scan.Id)
                {
                    RefreshContentWindow();
                }
            }
        }

        /// <summary>
        /// Recomputes the world bounds for the current zoom before raising the change, so listeners
        /// see the zoom-adjusted size.
        /// </summary>
        public void Update(double displayZoom)
        {
            GetScaledWorldBounds(displayZoom);
            CalculateBounds();
            RaiseBoundsChanged();
        }

        public override void CalculateBounds()
        {
            // Unlike the base version, this leaves `WorldBounds` unchanged and sizes `Bounds` from
            // it. That includes the call made by the `Paths` setter during `Build`.
            Bounds = new Rect(0, 0, WorldBounds.Width, WorldBounds.Height);
        }

        private void GetScaledWorldBounds(double displayZoom)
        {
            // The fixed 24 by 40 box is scaled by `displayZoom`. At zoom 2 the bounds are 48 by 80
            // and start at Position.X − 24. A zoom of 0 makes `scale` infinite, so the width and
            // height become 0.
            double scale = 1 / displayZoom;
            Rect newbounds = new Rect(0, 0, 24, 40);
            double width = newbounds.Width / scale;
            double height = newbounds.Height / scale;
            // Centred horizontally on the pin's position, and extending from Position.Y by the
            // scaled height.
            WorldBounds = new Rect(Position.X - width / 2, Position.Y, width, height);
        }
        private void CreateNotePinGeometry()
        {
            notePinGeometryPaths = PathParser.Parse(LayoutManager.Renderer.Direct2DSurface.D2DFactory, notePinXAML);
        }

        private void CreateAScanPinGeometry()
        {
            ascanPinGeometryPaths = PathParser.Parse(LayoutManager.Renderer.Direct2DSurface.D2DFactory, ascanPinXAML);
        }

        public override void Draw(Direct2DSurface surface, double displayZoom, Matrix3x2 globalTransform, RenderLayer renderLayer, bool inverted)
        {
            if (LayoutManager.Settings.HideMarkers) //If markers are to be hidden then return.
                return;

            // Places the pin at its position with Y negated, scaled by zoom times 0.6. This outer
            // transform is popped at the very end, whichever branch runs.
            surface.PushTransform(Matrix3x2.Scaling((float)(displayZoom * 0.6)) * Matrix3x2.Translation(new Vector2((float)Position.X, (float)(-Position.Y))));

            // A ViewId of 0 shows the pin as active in every view. Otherwise it is active only in
            // the view whose id matches.
            if (this.Marker.ViewId == 0 || this.Marker.ViewId == LayoutManager.Renderer.ActiveView.Id)
            {
                surface.PushTransform(globalTransform);
                this.FillOverrideColor = originalFillColor;
                this.StrokeOverrideColor = null;
                base.Draw(surface, displayZoom, globalTransform, renderLayer, inverted);
                
                // A missing index becomes two spaces, and single digits are padded, so "5" becomes
                // "05". Only indexes of three or more characters reach the smaller-font branch.
                String index = this.Marker.Index == null ? "  " : this.Marker.Index.ToString();

                if(index.Length<2)
                 index = "0" + index;

                Vector2 location;
                // The previous frame's layout and format are released before new ones are created,
                // so only one pair is alive at any time.
                if (textLayout != null)
                    textLayout.Dispose();
                if (textFormat != null)
                    textFormat.Dispose();
                if (index.Length > 2)
                {
                    textFormat = new TextFormat(LayoutManager.Renderer.Direct2DSurface.DirectWriteFactory, "Arial", 15f);
                    textLayout = new TextLayout(LayoutManager.Renderer.Direct2DSurface.DirectWriteFactory, index, textFormat, 30, 30);
                    // Longer labels use a 15-point font and a slightly shifted origin so they fit
                    // the 30 by 30 layout box.
                    location = new Vector2(-12,-42);
                }
                else
                {
                    textFormat = new TextFormat(LayoutManager.Renderer.Direct2DSurface.DirectWriteFactory, "Arial", 20f);
                    textLayout = new TextLayout(LayoutManager.Renderer.Direct2DSurface.DirectWriteFactory, index, textFormat, 30, 30);
                    location = new Vector2(-11, -46);
                }

                surface.DrawText(location, textLayout, surface.GetBrush(Color.Black));

                // Matches the `globalTransform` push at the start of this branch.
                surface.PopTransform();

            }
            else
            {
                // Pins from other views get disabled fill and stroke colours and no index label.
                this.FillOverrideColor = this.GetDisabledColor();
                this.StrokeOverrideColor = this.GetDisabledColor();
                base.Draw(surface, displayZoom, globalTransform, renderLayer, inverted);
            }

            surface.PopTransform();
        }

        public override void Build()
        {
            // `AScanPin` uses the A-scan outline. Every other marker type is drawn as a note pin.
            switch ((MarkerType)Marker.Type)
            {
                case MarkerType.AScanPin:
                    base.ObjectType = ObjectType.AScanPin;
                    CreateAScanPinGeometry();
                    Paths = ascanPinGeometryPaths;
                    break;
                default:
                    base.ObjectType = ObjectType.NotePin;
                    CreateNotePinGeometry();
                    Paths = notePinGeometryPaths;
                    break;
            }
        }

        public Int32 Id { get { return Marker.Id; } }

        /// <summary>
        /// Read-only view of the base `ObjectType` that `Build` sets.
        /// </summary>
        public ObjectType ObjectType
        {
            get
            {
                return base.ObjectType;
            }
        }

        public override object GetProperties()
        {
            return new MarkerProperties(this,LayoutManager);
        }

        public override void Move(double dX, double dY)
        {
            // After the base move, the attached window is refreshed so it shows data at the new
            // position.
            base.Move(dX, dY);
            RefreshContentWindow();
        }

        public void Rotate(double deltaAngle, Point center)
        {
            // Only the position orbits the centre, by the negated angle. The pin's own `Rotation`
            // is not changed here, so it stays upright.
            Point newPos = new Point(this.Position.X, this.Position.Y).Rotate(center, -deltaAngle);
            this.Position = newPos.ToVector2();
            RefreshContentWindow();
        }

        public void SetRotation(double angle)
        {
        }
        #region IHasAttachments
        public ToolItemViewModel ContentViewModel { get; set; }

        public void RefreshContentWindow()
        {
            if (ContentViewModel != null)
            {
                SetAScanInfo(new Point(this.Position.X, this.Position.Y));
                // A null index formats as empty text, which gives the title "AScan Pin View []".
                ContentViewModel.Title = String.Format("AScan Pin View [{0}]", Marker.Index);
            }
        }

        public void RemoveContentWindow()
        {
            if (ContentViewModel != null)
            {
                // Closing is queued on the UI thread without waiting. `ContentViewModel` is read
                // when the queued action runs, not when it is queued.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ServiceManager.GetService<IWindowManagerService>().CloseTool(ContentViewModel);
                }));
            }
        }
        #endregion

        public void SetAScanInfo(Point worldPos)
        {
            // Does nothing unless the attached window is an A-scan viewer. For any other content,
            // or no content, it returns before the measurement update.
            var ascanViewerViewModel = ContentViewModel as NewAScanViewerViewModel;
            if (ascanViewerViewModel != null)
            {
                float sampleRate;
                Point dataPosition;
                // Finds the primary scan under the point using the active view's composition mode,
                // and gets the position inside that scan's data for the later read.
                var scanLayoutInfo = LayoutManager.Renderer.ScanManager.GetPrimaryScanAtPoint(worldPos.X, worldPos.Y, (BlendMode)LayoutManager.Renderer.ActiveView.CompositionMode, out sampleRate, out dataPosition);
                if (scanLayoutInfo != null)
                {
                    // Skips the database round trip when the pin is still over the scan that was
                    // loaded last.
                    if(currentPinScan == null || currentPinScan.Id != scanLayoutInfo.ScanId)
                    {
                        using (var scanController = new ScanController())
                        {
                            currentPinScan = scanController.GetScan(scanLayoutInfo.ScanId);
                        }
                    }
                    // The viewer gets empty info unless the scan has an A-scan id and its file
                    // exists at the path from the file manager.
                    if (!String.IsNullOrWhiteSpace(currentPinScan.AScanId))
                    {
                        string ascanPath = ServiceManager.GetService<IFileManagerService>().GetAScanPath(currentPinScan.InspectionId, currentPinScan.AScanId);
                        if (File.Exists(ascanPath))
                        {
                            pinAScanInfo.DeviceId = currentPinScan.DeviceId;
                            pinAScanInfo.InspectionId = currentPinScan.InspectionId;
                            pinAScanInfo.AScanId = currentPinScan.AScanId;
                            pinAScanInfo.DataPosition = dataPosition;
                            pinAScanInfo.DataWidth = (int)(currentPinScan.DataWidth);
                            // Only one sample position is read, so the height and offset are set
                            // to zero.
                            pinAScanInfo.DataHeight = 0;
                            pinAScanInfo.SamplingRateHz = (Double)currentPinScan.SampleRate;
                            pinAScanInfo.DataOffset = 0;
                            pinAScanInfo.MeasurementUnit = LayoutManager.MeasurementUnit;
                            try
                            {
                                ascanViewerViewModel.Scan = currentPinScan;
                                ascanViewerViewModel.ScanLayoutInfo = scanLayoutInfo;
                                ascanViewerViewModel.AScanInfo = pinAScanInfo;
                                // `DeviceId.Value` throws if the scan has no device. Like any
                                // other failure in this block, that ends in the catch.
                                var dataReader = AScanHelper.GetDataReader(currentPinScan.DeviceId.Value);

                                Milabex.DSP.SignalBuffer1D<Byte> scannedData = dataReader.GetAscanBuffer(ascanPath, pinAScanInfo.DataPosition, pinAScanInfo.DataWidth);

                                ascanViewerViewModel.PinMode = true;
                                ascanViewerViewModel.AScanData = scannedData.GetBuffer();

                                float materialVelocity;
                                float sampleRateGate;
                                GateMeasurementInfo gateMeasurementInfo;
                                // Gates come from the A-scan file header, the active view and the
                                // scan. The sample rate and material velocity reported with them
                                // are what the viewer receives below.
                                var gates = GateUtil.LoadGates(dataReader.AScanDataHeader, LayoutManager.Renderer.ActiveView, currentPinScan, out materialVelocity, out sampleRateGate, out gateMeasurementInfo);

                                var ascanData = scannedData.GetBuffer();
                                // Gate results are calculated against the samples just read,
                                // before the viewer's gate list is replaced.
                                GateUtil.CalculateGates(gates, ref ascanData);

                                ascanViewerViewModel.ClearGates();
                                gates.ForEach(g => { ascanViewerViewModel.AddGate(g); });

                                ascanViewerViewModel.SampleRate = sampleRateGate;
                                ascanViewerViewModel.MaterialVelocity = materialVelocity;
                            }
                            catch (Exception e)
                            {
                                // Only `AScanInfo` is reset here. The scan, layout info and any
                                // other values already given to the viewer before the failure stay
                                // in place.
                                ascanViewerViewModel.AScanInfo = emptyAScanInfo;
                            }
                        }
                        else
                        {
                            ascanViewerViewModel.AScanInfo = emptyAScanInfo;
                        }
                    }
                    else
                    {
                        ascanViewerViewModel.AScanInfo = emptyAScanInfo;
                    }
                }
                else
                {
                    ascanViewerViewModel.AScanInfo = emptyAScanInfo;
                }
                // Runs after every branch inside the viewer check, so the measurement readout
                // follows the point even when no A-scan data was found.
                ascanViewerViewModel.SetMeasurementValueFromPoint(worldPos);
            }
        }

        void OnToolItemClosed(ToolItemEventArgs args)
        {
            // Clears the reference only when the closed tool is this pin's own window, so later
            // refreshes skip the closed window.
            if (args.ViewModel == this.ContentViewModel)
            {
                this.ContentViewModel = null;
            }
        }

        public bool AllowRotate()
{
    return true;
}
    
        //Do not make any changes to the following XAML.
        static string notePinXAML = @"<?xml version='1.0' encoding='UTF-8'?>
                                        <Viewbox xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stretch='Uniform'>
                                        <Canvas Name='svg2' Width='744' Height='1052'>
                                        <Canvas.Resources/>
                                        <Canvas Name='layer1'>
                                        <Path xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' Name='path2986' Fill='#FF000000' Stroke='#FF000000'>
                                        <Path.Data>
                                        <PathGeometry Figures='m 16.39 -34.72 c -0.001 -9.051 -7.3359998 -16.388 -16.38599955 -16.388 -9.05299995 0 -16.39100045 7.337 -16.39100045 16.388 0 7.812 12.2080005 28.682 15.55300045 34.251 0.176 0.295 0.494 0.475 0.837 0.475 0.343 0 0.662 -0.18 0.837 -0.474 3.34400005 -5.568 15.54999955 -26.44 15.54999955 -34.252 z'
                                        FillRule='NonZero'/>
                                        </Path.Data>
                                        </Path></Canvas>
                                        </Canvas>
                                        </Viewbox>";

        //Do not make any changes to the following XAML.
        static string ascanPinXAML = @"<?xml version='1.0' encoding='UTF-8'?>
                                        <Viewbox xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stretch='Uniform'>
                                        <Canvas Name='svg2' Width='744' Height='1052'>
                                        <Canvas.Resources/>
                                        <Canvas Name='layer1'>
                                        <Path xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' Name='path2986' Fill='#FF000000' Stroke='#FF000000'>
                                        <Path.Data>
                                        <PathGeometry Figures='m 0,0 L -4,-20 -18,-20 -18,-54 18,-54 18,-20 4,-20 0,0  z'
                                        FillRule='NonZero'/>
                                        </Path.Data>
                                        </Path>

                                        <Path xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' Name='path2987' Fill='#FF000000' Stroke='#C0267F00'>
                                        <Path.Data>
                                        <PathGeometry Figures='m -15,-25 L -13,-45 -11,-25  -9,-40 -7,-25 -5,-25 -3,-30 -1,-25, 2,-28 4,-25 6,-26 8,-25 10,-38 12,-25 14,-30 16,-25'
                                        FillRule='NonZero'/>
                                        </Path.Data>
                                        </Path>

                                        </Canvas>
                                        </Canvas>
                                        </Viewbox>";
    }
}
