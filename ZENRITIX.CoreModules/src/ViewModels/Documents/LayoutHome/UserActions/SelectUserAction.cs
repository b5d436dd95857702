/*
 * Implements the layout view's default pointer tool. It keeps the cursor readout current as the
 * mouse moves, turns clicks into selection or into a more specific user action, builds the
 * right-click context menu, and zooms on the mouse wheel. Every mouse position is shifted by 20
 * screen pixels on both axes before LayoutManager.Renderer.GetWorldPosition converts it, and
 * GenerateContextMenu treats that same 20-pixel band at the top and left edges separately.
 * MouseDown picks one of several follow-up actions (control-point drag, rotate, scale, selection
 * drag, view drag or rectangle select) and starts it on the view model. UpdateCursorInformation
 * caches the scan under the cursor in currentCursorScan, and the context menu's A-scan entries
 * later read that cache.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.Core.Scripting;
using ZENRITIX.CoreModules.Scripting.Facades;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Devices;
using ZENRITIX.Framework;

using ZENRITIX.Framework.Events;
using ZENRITIX.Data.Model;
using ZENRITIX.Data.Services;
using ZENRITIX.Core.Events;
using SharpDX;
using Milabex.Core;
using Milabex.DSP.UT;
using Milabex.WPF.Core;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Point = System.Windows.Point;
using System.Windows.Controls;

using WPF = System.Windows;
using System.Windows.Input; 
using System.Windows.Media.Imaging;
using Milabex.WPF.Services;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.Data.EF;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.Events;
using System.Windows.Controls.Primitives;
using ZENRITIX.Core.Graphics;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
    /// <summary>
    /// Select-mode tool built on BaseLayoutUserAction, which provides the LayoutManager and
    /// ViewModel used throughout.
    /// </summary>
    public class SelectUserAction : BaseLayoutUserAction
    {
        /// <summary>
        /// Zoom limits applied by MouseWheel. The extended maximum replaces 400 only when the
        /// user's param_EnableExtendedZoom setting is on, which leaves just the 0.0025 lower bound
        /// in force.
        /// </summary>
        private const Double MINIMUM_ZOOM = 0.0025;
        private const Double MAXIMUM_ZOOM = 400.0;
        private const Double MAXIMUM_EXTENDED_ZOOM = double.MaxValue;
        
        public SelectUserAction(LayoutManager layoutManager, LayoutHomeViewModel viewModel)
        : base(layoutManager, viewModel)
        { }

        /// <summary>
        /// Restores the select-mode cursor state: an arrow cursor, no context menu, and cursor
        /// querying switched on.
        /// </summary>
        public override void Start() {
            this.ViewModel.ActiveCursor = Cursors.Arrow;
            this.ViewModel.IsContextMenuVisible = false;
            this.ViewModel.CursorQueryEnabled = true;
            
            // Refreshes the readout at the last known mouse position, so the panel is correct as
            // soon as the tool becomes active, before any mouse move arrives.
            Point mousePos = ViewModel.MousePosition;
            Point worldPos = this.LayoutManager.Renderer.GetWorldPosition(new Point(mousePos.X - 20, mousePos.Y - 20));
            UpdateCursorInformation(worldPos);
        }

        public override void Finish() {
            base.Finish();
        }

        /// <summary>
        /// Select mode takes no action on button release.
        /// </summary>
        public override void MouseUp(MouseButtonEventArgs args) {

        }

        /// <summary>
        /// Zooms proportionally. The step is Delta / MOUSE_WHEEL_SCALE times the current zoom, so
        /// each notch changes zoom by the same fraction at any level. If a notch works out to a
        /// fraction of 0.1 at zoom 2.0, the result is 1.8 normally and 2.2 with
        /// param_InvertScrollWheelZoom, and then it is clamped.
        /// </summary>
        public override void MouseWheel(MouseWheelEventArgs args) {
            var zoom = this.ViewModel.LayoutManager.Settings.DisplayZoom;
            var newZoom = zoom;

            if (ServiceManager.GetService<IConfigurationCache>().GetParameterValue<bool>(Data.Controllers.UserContext.ActiveUser, "param_InvertScrollWheelZoom")) {
                newZoom += args.Delta / MOUSE_WHEEL_SCALE * zoom;
            } else {
                newZoom -= args.Delta / MOUSE_WHEEL_SCALE * zoom;
            }

            // Both branches clamp to the same minimum of 0.0025. Only the upper bound depends on
            // the extended-zoom setting.
            if (ServiceManager.GetService<IConfigurationCache>().GetParameterValue<bool>(Data.Controllers.UserContext.ActiveUser, "param_EnableExtendedZoom")) {
                this.ViewModel.LayoutManager.Settings.DisplayZoom = Milabex.Maths.MathUtil.Clamp(newZoom, MINIMUM_ZOOM, MAXIMUM_EXTENDED_ZOOM);
            } else {
                this.ViewModel.LayoutManager.Settings.DisplayZoom = Milabex.Maths.MathUtil.Clamp(newZoom, MINIMUM_ZOOM, MAXIMUM_ZOOM);
            }
            

            // Marks the wheel event as handled, so later routed-event handlers that skip handled
            // events do not also react to it.
            args.Handled = true;
        }

        /// <summary>
        /// Switches the tool to Drag and forwards this same mouse-down to the new active action so
        /// it sees the press. It also sets DoSelectOnMouseUp on that action. ActiveUserAction has
        /// to be read after DoSetToolMode, because the cast expects that call to have installed a
        /// DragViewUserAction. With forceStartDrag (middle button) the drag starts immediately;
        /// with Ctrl+left, StartDrag is not called here.
        /// </summary>
        private void StartDragMode(MouseButtonEventArgs args, bool forceStartDrag) {
            this.ViewModel.DoSetToolMode("Drag");

            this.ViewModel.ActiveUserAction.MouseDown(args);
            var action = (this.ViewModel.ActiveUserAction as DragViewUserAction);
            
            action.DoSelectOnMouseUp = true;

            if (forceStartDrag) action.StartDrag(args);
        }


        /// <summary>
        /// Same hand-off as StartDragMode, but to the Rectangle select tool. MouseDown uses it when
        /// a left click hits nothing selectable, so the press becomes the start of a rubber-band
        /// selection.
        /// </summary>
        private void StartRectangleSelectMode(MouseButtonEventArgs args) {
            this.ViewModel.DoSetToolMode("Rectangle select");

            this.ViewModel.ActiveUserAction.MouseDown(args);
            var action = (this.ViewModel.ActiveUserAction as RectangleSelectUserAction);
            
            action.DoSelectOnMouseUp = true;
        }

        /// <summary>
        /// Keeps the cursor readout following the mouse, then lets the base class handle the move
        /// as well.
        /// </summary>
        public override void MouseMove(MouseEventArgs args) {

            // Position is taken relative to the element that raised the event, which is the same
            // screen space that GetWorldPosition and the 20-pixel offset expect.
            Point mousePos = args.GetPosition((IInputElement)args.Source);
            Point worldPos = this.LayoutManager.Renderer.GetWorldPosition(new Point(mousePos.X - 20, mousePos.Y - 20));

            UpdateCursorInformation(worldPos);
            base.MouseMove(args);
        }

        /// <summary>
        /// Rebuilds ViewModel.CursorQueryData for one world point: position, measurement,
        /// custom-origin offsets, area statistics, and the scan and device under the cursor. It
        /// then publishes two ScanTargetChangedEvents and raises a single property-change
        /// notification. Start and MouseMove both call it, so it runs on every mouse move and hits
        /// the database only when the scan under the cursor changes.
        /// </summary>
        public void UpdateCursorInformation(Point worldPos) {
            var view = this.ViewModel.ActiveView;

            float height;
            Point coords;
            // Finds the topmost scan at the point for the active view's composition mode. The
            // coords output is passed on unchanged to both published events.
            ScanLayoutInfo primaryScan = LayoutManager.Renderer.ScanManager.GetPrimaryScanAtPoint(worldPos.X, worldPos.Y, (Graphics.BlendMode)this.ViewModel.ActiveView.CompositionMode, out height, out coords) as ScanLayoutInfo;
            float measurement = LayoutManager.Renderer.GetMeasurement(worldPos);

            // GetMeasurement returns float.MinValue or float.MaxValue as sentinels when there is
            // no value, and those are shown as 0 rather than as huge numbers.
            if (measurement == float.MinValue || measurement == float.MaxValue) {
                measurement = 0;
            }

            this.ViewModel.CursorQueryData.TemplateType = "Basic";

            // World coordinates are in millimetres and are converted to the active unit's large
            // unit for display.
            this.ViewModel.CursorQueryData.LayoutXPosition = ViewModel.ActiveMeasurementUnit.ToLargeUnitFromMM(worldPos.X);
            this.ViewModel.CursorQueryData.LayoutYPosition = ViewModel.ActiveMeasurementUnit.ToLargeUnitFromMM(worldPos.Y);
            this.ViewModel.CursorQueryData.PositionUnit = ViewModel.ActiveMeasurementUnit.LargeUnitName;

            // For the mm_in measurement type the value is a length and gets converted to the small
            // unit. Any other type is shown as-is, rounded to two decimals (3.14159 becomes 3.14).
            if ((MeasurementDataTypeUnits)this.ViewModel.ActiveView.MeasurementTypeUnits == MeasurementDataTypeUnits.mm_in) {
                this.ViewModel.CursorQueryData.Measurement = ViewModel.ActiveMeasurementUnit.ToSmallUnitFromMM(measurement);
            } else {
                this.ViewModel.CursorQueryData.Measurement = Math.Round(measurement, 2);
            }
            

            this.ViewModel.CursorQueryData.MeasurementUnit = MeasurementNameProvider.GetMeasurementTypeUnitName((MeasurementDataTypeUnits)this.ViewModel.ActiveView.MeasurementTypeUnits, ViewModel.ActiveMeasurementUnit);

            // An origin of exactly (0, 0) means no custom origin is set. Otherwise the offsets are
            // relative to it; for example, cursor (120, 50) with origin (100, 20) gives (20, 30)
            // mm before unit conversion.
            if (ViewModel.CustomOrigin.X != 0 || ViewModel.CustomOrigin.Y != 0) {
                this.ViewModel.CursorQueryData.CustomOriginEnabled = true;
                this.ViewModel.CursorQueryData.CustomOriginXOffset = ViewModel.ActiveMeasurementUnit.ToLargeUnitFromMM(worldPos.X - ViewModel.CustomOrigin.X);
                this.ViewModel.CursorQueryData.CustomOriginYOffset = ViewModel.ActiveMeasurementUnit.ToLargeUnitFromMM(worldPos.Y - ViewModel.CustomOrigin.Y);
            } else {
                this.ViewModel.CursorQueryData.CustomOriginEnabled = false;
            }

            // Find area

            var shapes = this.LayoutManager.Renderer.ShapeManager.ListShapes(new Rect(worldPos, new Size(1, 1)));
            // The area search uses a 1 x 1 mm rectangle at the cursor. Among the hits, the
            // AreaShape with the lowest ZIndex is used, and only if it is active in the current
            // view.
            if (shapes.Count > 0) {
                var area = shapes.Where(s => s is AreaShape).OrderBy(s => s.ZIndex).FirstOrDefault() as AreaShape;
                if (area != null && area.IsActiveInView(ViewModel.ActiveView)) {
                    this.ViewModel.CursorQueryData.AreaDataEnabled = true;
                    this.ViewModel.CursorQueryData.AreaXPosition = ViewModel.ActiveMeasurementUnit.ToLargeUnitFromMM(worldPos.X - area.X);
                    // The Y offset is negated, so area-relative Y grows in the opposite direction
                    // to world Y.
                    this.ViewModel.CursorQueryData.AreaYPosition = ViewModel.ActiveMeasurementUnit.ToLargeUnitFromMM(-(worldPos.Y - area.Y));
                    // Statistics the area has not calculated show as 0, and so do the maximum and
                    // average below.
                    if (area.Area.CalculatedMinimum.HasValue) {
                        this.ViewModel.CursorQueryData.AreaMinValue = ViewModel.ActiveMeasurementUnit.ToSmallUnitFromMM(area.Area.CalculatedMinimum.Value);
                    } else {
                        this.ViewModel.CursorQueryData.AreaMinValue = 0;
                    }

                    if (area.Area.CalculatedMaximum.HasValue) {
                        this.ViewModel.CursorQueryData.AreaMaxValue = ViewModel.ActiveMeasurementUnit.ToSmallUnitFromMM(area.Area.CalculatedMaximum.Value);
                    } else {
                        this.ViewModel.CursorQueryData.AreaMaxValue = 0;
                    }

                    if (area.Area.CalculatedAverage.HasValue) {
                        this.ViewModel.CursorQueryData.AreaAvgValue = ViewModel.ActiveMeasurementUnit.ToSmallUnitFromMM(area.Area.CalculatedAverage.Value);
                    } else {
                        this.ViewModel.CursorQueryData.AreaAvgValue = 0;
                    }
                } else {
                    this.ViewModel.CursorQueryData.AreaDataEnabled = false;
                }
            } else {
                this.ViewModel.CursorQueryData.AreaDataEnabled = false;
            }


            // The scan record is cached in currentCursorScan. It is reloaded through a short-lived
            // ScanController only when the cursor moves onto a different ScanId. While the ID
            // stays the same, DeviceName and ScanName keep the values set on the earlier load.
            if (primaryScan != null) {
                if (this.currentCursorScan == null || this.currentCursorScan.Id != primaryScan.ScanId) {
                    using (ScanController controller = new ScanController()) {
                        this.currentCursorScan = controller.GetScan(primaryScan.ScanId);

                        // A scan without a DeviceId is labelled "Unknown Device"; otherwise the ID
                        // is cast to DeviceType to look up its name.
                        if (this.currentCursorScan.DeviceId != null) {
                            this.ViewModel.CursorQueryData.DeviceName = DeviceNameProvider.GetDeviceName((Milabex.Core.DeviceType)this.currentCursorScan.DeviceId.Value);
                        } else {
                            this.ViewModel.CursorQueryData.DeviceName = "Unknown Device";
                        }

                        this.ViewModel.CursorQueryData.ScanName = this.currentCursorScan.Name;
                    }
                }
            } else {
                // With no scan under the cursor, the cache is dropped and the scan fields are
                // blanked. AddAScanContextMenuItems then offers no lock item.
                this.currentCursorScan = null;
                this.ViewModel.CursorQueryData.DeviceName = "";
                this.ViewModel.CursorQueryData.ScanName = "";
            }

            // targetScan mirrors currentCursorScan and is the scan sent with both events, even
            // when it is null.
            if (this.targetScan != this.currentCursorScan) {
                this.targetScan = this.currentCursorScan;
            }

            // Publishes the core-modules event with full context (record, layout info, view model,
            // view, scan coordinates and world point) for in-application listeners.
            ServiceManager.GetService<IEventAggregator>().GetEvent<ZENRITIX.CoreModules.Events.ScanTargetChangedEvent>().Publish(new ZENRITIX.CoreModules.Events.ScanTargetEventArgs(this.targetScan, primaryScan, this.ViewModel, this.ViewModel.ActiveView, coords, worldPos));

            // Wraps the same scan in a ScanScriptFacade as a Framework.Scan for the
            // framework-level event, which carries only that wrapper and the coords. This wrapper
            // is built even when targetScan is null.
            var framework_scan = new ZENRITIX.Framework.Scan(new ScanScriptFacade(LayoutManager, this.targetScan));

            ServiceManager.GetService<IEventAggregator>().GetEvent<ZENRITIX.Framework.Events.ScanTargetChangedEvent>().Publish(new ZENRITIX.Framework.Events.ScanTargetEventArgs(framework_scan, coords));

            // Raised once, after every field has been written, so bindings on CursorQueryData
            // re-read all values together.
            ViewModel.RaisePropertyChanged("CursorQueryData");
        }
        /// <summary>
        /// Scan record last loaded for the cursor position. It is compared by Id to avoid
        /// reloading, and AddAScanContextMenuItems checks its AScanId.
        /// </summary>
        private ZENRITIX.Data.EF.Scan currentCursorScan;
        /// <summary>
        /// Scan most recently published as the cursor target; kept equal to currentCursorScan by
        /// UpdateCursorInformation.
        /// </summary>
        private ZENRITIX.Data.EF.Scan targetScan;
        private AScanInfo cursorAScanInfo = new AScanInfo();
        private AScanInfo emptyAScanInfo = new AScanInfo();

        /// <summary>
        /// Left clicks are routed in priority order, and the first match returns. Ctrl starts a
        /// view drag. A control point of a single selected shape starts a point drag. The rotate or
        /// scale handle of the selection starts a rotation or scaling. A click inside the selection
        /// bounds starts a selection drag. Otherwise the method hit-tests for a new selection,
        /// falling back to rectangle select. Right clicks build the context menu, and middle clicks
        /// force a view drag.
        /// </summary>
        public override void MouseDown(MouseButtonEventArgs args) {
            base.MouseDown(args);

            if (args.ChangedButton == MouseButton.Left) {
                
                // Ctrl+left switches to view dragging without starting the drag immediately, and
                // neither the selection nor the readout changes.
                if (IsKeyPressed(Key.LeftCtrl) || IsKeyPressed(Key.RightCtrl)) {
                    StartDragMode(args, false);
                    return;
                }

                Point mousePos = args.GetPosition((IInputElement)args.Source);
                Point worldPos = this.LayoutManager.Renderer.GetWorldPosition(new Point(mousePos.X - 20, mousePos.Y - 20));
                // worldPointRect is a 10 x 10 world-unit box centred on the click.
                // selectionActiveBounds is derived from it by ScaleCenter with the current zoom,
                // and it is the box tested against handles, control points and the selection
                // bounds.
                Rect worldPointRect = new Rect(worldPos.X-5, worldPos.Y-5, 10, 10);

                // At zoom 2, selectionArrowSize is 0.5. The handle offsets below (8 / 0.5 = 16)
                // and handle sizes (5 / 0.5 = 10) therefore grow in world units as zoom rises.
                double selectionArrowSize = 1d / this.ViewModel.LayoutManager.Settings.DisplayZoom;
                Rect selectionActiveBounds = worldPointRect.ScaleCenter(this.ViewModel.LayoutManager.Settings.DisplayZoom);

                // Check to see if we're on a control point
                if (this.LayoutManager.Selection.Count == 1) {
                    // Control points are only offered when exactly one item is selected. A
                    // selected scan uses the shape it is linked to, and a scan without a
                    // LinkedShape is skipped.
                    var select = this.LayoutManager.Selection[0];

                    if (select is IShape || select is ScanLayoutInfo) {

                        var shape = select as IShape;
                        if (shape == null) {
                            shape = (select as ScanLayoutInfo).LinkedShape;
                        }

                        if (shape != null) {
                            foreach (var pt in shape.ControlPoints) {
                                var wm = (shape as BaseShape).WorldMatrix;
                                // Control-point positions have their Y inverted before the world
                                // matrix is applied, and the result is inverted back. This puts
                                // them in the same Y direction as selectionActiveBounds.
                                var rawPt = pt.Position.ToVector2WithInvertedY();
                                var xPt = Matrix3x2.TransformPoint(wm, rawPt);
                                if (selectionActiveBounds.Contains(xPt.InvertY().ToPoint())) {

                                    // The mouse is captured before the action starts so that moves
                                    // outside the element still reach it. The action receives the
                                    // press before StartUserAction, together with a rotation
                                    // matrix from the shape's current rotation.
                                    CaptureMouse(args.Source);
                                    var mat = Matrix3x2.Rotation(((BaseShape)shape).Rotation);
                                    var dragControlAction = new DragControlPointUserAction(this.LayoutManager, this.ViewModel, (ControlPoint)pt, worldPos, mat);
                                    dragControlAction.MouseDown(args);

                                    this.ViewModel.StartUserAction(dragControlAction);

                                    return;
                                }
                            }
                        }
                    }
                }

                // Selection handles and selection dragging are skipped while an A-scan lock is
                // active, when nothing is selected, or when Shift is held. A Shift click always
                // falls through to hit-testing so that it adds to the selection.
                if (!this.LayoutManager.AScanLockActive && this.LayoutManager.Selection.Count >= 1 && !IsKeyPressed(Key.LeftShift) && !IsKeyPressed(Key.RightShift)) {
                    Rect? selectionBounds;
                    // The rotation handle sits blobBorder left of and below the selection's
                    // world-bounds bottom-left corner (offset -border in X, +border in Y), as a
                    // GetCenteredRect box of size blobSize.
                    if (this.LayoutManager.Selection.CanRotate) {
                        selectionBounds = this.LayoutManager.Selection.WorldBounds;
                        var globalMouse = selectionBounds.Value;
                        double blobBorder = 8.0 / selectionArrowSize;
                        var mousePosAdj = new Point(globalMouse.BottomLeft.X - blobBorder, globalMouse.BottomLeft.Y + blobBorder);
                        double blobSize = 5.0 / selectionArrowSize;
                        var rotationBlobRect = PointExtensions.GetCenteredRect(mousePosAdj, blobSize);


                        if (selectionActiveBounds.IntersectsWith(rotationBlobRect)) {
                            
                            // When IsKeyPressed reports Key.System, rotation goes around the
                            // origin instead. In both cases the action is started first and then
                            // given the press, which is the reverse of the control-point order
                            // above.
                            if (IsKeyPressed(Key.System)) {
                                var action = new RotateSelectionAroundOriginUserAction(this.LayoutManager, this.ViewModel, this.LayoutManager.Selection);
                                this.ViewModel.StartUserAction(action);
                                action.MouseDown(args);
                            } else {
                                var action = new RotateSelectionUserAction(this.LayoutManager, this.ViewModel, this.LayoutManager.Selection);
                                this.ViewModel.StartUserAction(action);
                                action.MouseDown(args);
                            }
                            return;

                        }
                    }

                    // The scale handle mirrors the rotation handle at the top-right corner (offset
                    // +border in X, -border in Y). It is only tested when the selection reports
                    // CanScale, and it is checked after the rotation handle, so rotation wins if
                    // both overlap.
                    if (this.LayoutManager.Selection.CanScale) {
                        selectionBounds = this.LayoutManager.Selection.WorldBounds;
                        var globalMouse = selectionBounds.Value;
                        double blobBorder = 8.0 / selectionArrowSize;
                        var mousePosAdj = new Point(globalMouse.TopRight.X + blobBorder, globalMouse.TopRight.Y - blobBorder);
                        double blobSize = 5.0 / selectionArrowSize;
                        var scaleBlobRect = PointExtensions.GetCenteredRect(mousePosAdj, blobSize);


                        if (selectionActiveBounds.IntersectsWith(scaleBlobRect)) {
                            var action = new ScaleSelectionUserAction(this.LayoutManager, this.ViewModel, this.LayoutManager.Selection);
                            this.ViewModel.StartUserAction(action);
                            action.MouseDown(args);
                            return;
                        }
                    }

                    // A press anywhere inside the selection's world bounds drags the whole
                    // selection. It captures the mouse and passes the screen-space mousePos, not
                    // the world point.
                    selectionBounds = this.LayoutManager.Selection.WorldBounds;
                    if (selectionActiveBounds.IntersectsWith(selectionBounds.Value)) {
                        CaptureMouse(args.Source);
                        this.ViewModel.StartUserAction(new DragSelectionUserAction(this.LayoutManager, this.ViewModel, this.LayoutManager.Selection, mousePos));
                        return;
                    }

                }
                // End Selection
                

                if (!IsKeyPressed(Key.LeftShift) && !IsKeyPressed(Key.RightShift)) this.LayoutManager.Selection.Clear();

                

                // Without Shift, the selection was cleared just above, so a click replaces it;
                // with Shift, hits are added. selectables holds only this click's hits and decides
                // which of the fallback passes below still run.
                var selectables = new List<ISelectable>();

                
                
                // Pass 1 covers inspection-layer shapes in the zoom-scaled box. Candidates are
                // ordered by ascending ZIndex, and the first visible ISelectable whose actual
                // bounds contain the click is taken.
                var shapeCollection = this.LayoutManager.Renderer.ShapeManager.ListShapes(selectionActiveBounds).OrderBy(p => p.ZIndex);
                if (shapeCollection.Count() > 0) {
                    foreach (BaseShape shape in shapeCollection) {
                        if (IsVisible(shape)) {
                            if (shape.RenderLayer.HasFlag(RenderLayer.Inspection)) {
                                if (shape is ISelectable) {
                                    if (shape.InActualBounds(worldPos, this.ViewModel.LayoutManager.Settings.DisplayZoom)) {

                                        if (shape is ISelectable selectableShape) {
                                            var parent = selectableShape;
                                            // Climbs GroupId links to the outermost group, so
                                            // clicking a grouped item selects its group. A GroupId
                                            // that names no existing group is reset to 0 on the
                                            // item, which removes the dangling link and ends the
                                            // loop.
                                            while (parent.GroupId != null && parent.GroupId != 0) {
                                                var candiate = this.LayoutManager.Renderer.ShapeManager.GetGroup(parent.GroupId.Value);
                                                if (candiate != null) {
                                                    parent = candiate;
                                                } else {
                                                    parent.GroupId = 0;
                                                }
                                            }
                                            this.LayoutManager.Selection.Add(parent);
                                            selectables.Add(parent);
                                        } else {
                                            this.LayoutManager.Selection.Add(shape as ISelectable);
                                            selectables.Add(shape as ISelectable);
                                        }
                                         
                                        
                                        // Only one item is selected per click, so the loop stops
                                        // at the first hit.
                                        break;
                                       
                                    }
                                }
                            }
                        }
                    }
                }


                // Pass 2 runs only if pass 1 found nothing. It checks scans in the unscaled 10 x
                // 10 box whose RenderLayer is 0 or 2.
                if (selectables.Count == 0)
                {
                    var scanCollection = this.LayoutManager.Renderer.ScanManager.ListScans(worldPointRect).OrderBy(s => s.ZIndex);
                    if (scanCollection.Count() > 0) {
                        foreach (var scan in scanCollection) {
                            if (IsVisible(scan)) {
                                if (scan.RenderLayer == 0 || scan.RenderLayer == 2) {
                                    // Scans are hit-tested with Y negated and with the renderer's
                                    // DisplayZoom, not the settings value used for shapes.
                                    if (scan.InActualBounds(new Point(worldPos.X, -worldPos.Y), this.LayoutManager.Renderer.DisplayZoom)) {

                                        if (scan is ISelectable selectableShape) {
                                            var parent = selectableShape;
                                            while (parent.GroupId != null && parent.GroupId != 0) {
                                                var candiate = this.LayoutManager.Renderer.ShapeManager.GetGroup(parent.GroupId.Value);
                                                if (candiate != null) {
                                                    parent = candiate;
                                                } else {
                                                    parent.GroupId = 0;
                                                }
                                            }
                                            this.LayoutManager.Selection.Add(parent);
                                            selectables.Add(parent);
                                        } else {
                                            this.LayoutManager.Selection.Add(scan as ISelectable);
                                            selectables.Add(scan as ISelectable);
                                        }

                                        break;
                                    }
                                }
                            }
                        }
                    }
                }


                // 500 is visual marker

                if (selectables.Count == 0) {
                    // Pass 3 covers marker-layer shapes in the unscaled box, excluding group
                    // objects themselves. The group walk still lifts a grouped marker to its
                    // outermost group.
                    shapeCollection = this.LayoutManager.Renderer.ShapeManager.ListShapes(worldPointRect).OrderBy(p => p.ZIndex);
                    if (shapeCollection.Count() > 0) {
                        foreach (BaseShape shape in shapeCollection) {
                            if (IsVisible(shape)) {
                                if (shape.RenderLayer.HasFlag(RenderLayer.Marker)) {
                                    if (shape is ISelectable && shape.InActualBounds(worldPos, this.ViewModel.LayoutManager.Settings.DisplayZoom) && shape.ObjectType != ObjectType.Group) {
                                        if (shape is ISelectable selectableShape) {
                                            var parent = selectableShape;
                                            while (parent.GroupId != null && parent.GroupId != 0) {
                                                var candiate = this.LayoutManager.Renderer.ShapeManager.GetGroup(parent.GroupId.Value);
                                                if (candiate != null) {
                                                    parent = candiate;
                                                } else {
                                                    parent.GroupId = 0;
                                                }
                                            }
                                            this.LayoutManager.Selection.Add(parent);
                                            selectables.Add(parent);
                                        } else {
                                            this.LayoutManager.Selection.Add(shape as ISelectable);
                                            selectables.Add(shape as ISelectable);
                                        }
                                        
                                        
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }


                // Pass 4 is the last fallback, for scans whose RenderLayer is 0 or 1.
                if (selectables.Count == 0)
                {
                    var scanCollection = this.LayoutManager.Renderer.ScanManager.ListScans(worldPointRect).OrderBy(s => s.ZIndex);
                    if (scanCollection.Count() > 0) {
                        foreach (var scan in scanCollection) {
                            if (IsVisible(scan)) {
                                if (scan.RenderLayer == 0 || scan.RenderLayer == 1) {
                                    if (scan.InActualBounds(new Point(worldPos.X, -worldPos.Y), this.LayoutManager.Renderer.DisplayZoom)) {

                                        if (scan is ISelectable selectableShape) {
                                            var parent = selectableShape;
                                            while (parent.GroupId != null && parent.GroupId != 0) {
                                                var candiate = this.LayoutManager.Renderer.ShapeManager.GetGroup(parent.GroupId.Value);
                                                if (candiate != null) {
                                                    parent = candiate;
                                                } else {
                                                    parent.GroupId = 0;
                                                }
                                            }
                                            this.LayoutManager.Selection.Add(parent);
                                            selectables.Add(parent);
                                        } else {
                                            this.LayoutManager.Selection.Add(scan as ISelectable);
                                            selectables.Add(scan as ISelectable);
                                        }

                                        
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // SetTargets runs after hit-testing whichever branch is taken, so the view
                    // model's targets follow the updated selection.
                    ViewModel.SetTargets();
                } else {
                    ViewModel.SetTargets();
                }

                // A click that selects nothing begins a rectangle selection with this same press.
                // Otherwise SelectionCreatedEvent is published with the current selection and the
                // context menu is hidden.
                if (selectables.Count == 0) {
                    StartRectangleSelectMode(args);
                    return;
                } else {
                    ServiceManager.GetService<IEventAggregator>().GetEvent<SelectionCreatedEvent>().Publish(new SelectionEventArgs(this.LayoutManager.Selection));
                    this.ViewModel.IsContextMenuVisible = false;
                }
            }

            

            // The menu is marked visible before it is built. GenerateContextMenu hides it again if
            // it ends up with no items. Right clicks never change the selection.
            if (args.ChangedButton == MouseButton.Right) {
                this.ViewModel.IsContextMenuVisible = true;
                Point mousePos = args.GetPosition((IInputElement)args.Source);
                Point worldPos = this.LayoutManager.Renderer.GetWorldPosition(new Point(mousePos.X - 20, mousePos.Y - 20));

                GenerateContextMenu(mousePos, worldPos);
            }

            // The middle button always starts the view drag immediately, with forceStartDrag set.
            if (args.ChangedButton == MouseButton.Middle) {
                StartDragMode(args, true);
                return;
            }
        }

        /// <summary>
        /// A shape counts as hit-testable only if it is active in the current view. PinShapes are
        /// also excluded while the HideMarkers setting is on.
        /// </summary>
        private bool IsVisible(IShape shape) {
            if (shape is PinShape && this.LayoutManager.Settings.HideMarkers) {
                return false;
            }

            if (!(shape as BaseShape).IsActiveInView(this.ViewModel.ActiveView)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A view with Id 0 shows every scan. In other views, IMAGE-sourced scans are visible only
        /// if one of the view's layers has the gate name "Image"; all other sources are visible.
        /// </summary>
        private bool IsVisible(ScanLayoutInfo scanLayoutInfo) {
            

            if (this.ViewModel.ActiveView.Id == 0) {
                return true;
            }

            if (scanLayoutInfo.SourceType == "IMAGE") {
                foreach (var vl in this.ViewModel.ActiveView.ViewLayers) {
                    if (vl.GateName == "Image") {
                        return true;
                    }
                }
                return false;
            } else {
                return true;
            }
        }

        /// <summary>
        /// Recursive check. A group can be duplicated only if every grouped item is an IShape that
        /// can itself be duplicated, so an empty group passes. Any other shape needs to implement
        /// ICloneable. For example, a group holding a cloneable shape and a nested group of
        /// cloneable shapes passes, but one non-IShape item anywhere fails the whole group.
        /// </summary>
        private bool CanDuplicate(IShape shape) {
            if (shape is GroupShape ) {
                foreach (var item in (shape as GroupShape).GroupedItems) {
                    if (item is IShape) {
                        if (CanDuplicate(item as IShape)) {
                            continue;
                        } else {
                            return false;
                        }
                    } else {
                        return false;
                    }
                }

                return true;
            } else if (shape is ICloneable) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Record where the latest context menu was opened, in screen and world coordinates, and
        /// are set before any menu items are built.
        /// </summary>
        public Point ContextMenuScreenSelectPoint { get; private set; }
        public Point ContextMenuWorldSelectPoint { get; private set; }

        /// <summary>
        /// Rebuilds ViewModel.ContextMenuItems for a right click. The section builders run in a
        /// fixed order and are separated by null entries that act as spacers.
        /// </summary>
        private void GenerateContextMenu(Point screenSelectPoint, Point worldSelectPoint) {
            this.ContextMenuScreenSelectPoint = screenSelectPoint;
            this.ContextMenuWorldSelectPoint = worldSelectPoint;

            // Clicks inside the 20-pixel band along the top or left edge go to
            // GenerateRulerContextMenu instead, and the empty-menu check below is skipped for
            // them.
            if (screenSelectPoint.X <= 20 || screenSelectPoint.Y <= 20) {
                GenerateRulerContextMenu(screenSelectPoint, worldSelectPoint);
                return;
            }

            this.ViewModel.ContextMenuItems.Clear();

            // While an A-scan lock is active, the menu holds only the unlock and move-lock items.
            if (this.LayoutManager.AScanLockActive) {
                AddAScanContextMenuItems();
            }
            else
            {
                // A spacer follows a section only when its builder returns true.
                // AddAScanContextMenuItems always returns true, so a spacer follows it whenever
                // the list already has items. AddSpacerContextMenuItem itself refuses leading or
                // doubled spacers.
                if (AddLayoutContextMenuItems()) AddSpacerContextMenuItem();
                if (AddItemContextMenuItems()) AddSpacerContextMenuItem();
                if (AddAScanContextMenuItems()) AddSpacerContextMenuItem();
                // The spacer after undo/redo is only added when there is a selection, so the
                // Delete item that follows is separated from it.
                if (AddUndoRedoContextMenuItems() && this.LayoutManager.Selection.Count > 0) AddSpacerContextMenuItem();

                // Layout Tools is added only when the script host offers layout extensions. The
                // spacer after it still depends on AddSpacerContextMenuItem's own checks.
                AddLayoutToolsContextMenuItem();
                AddSpacerContextMenuItem();

                AddDeleteContextMenuItems();

            }

            
            

            // Drops a trailing spacer left by the last section that added items.
            if (this.ViewModel.ContextMenuItems.Count > 0 && this.ViewModel.ContextMenuItems[this.ViewModel.ContextMenuItems.Count - 1] == null) {
                this.ViewModel.ContextMenuItems.RemoveAt(this.ViewModel.ContextMenuItems.Count - 1);
            }

            // With no items left, the menu is hidden even though MouseDown marked it visible.
            if (IsEmptyMenu()) {
                this.ViewModel.IsContextMenuVisible = false;
            }
        }

        /// <summary>
        /// GetLayoutToolMenuItems is a lazy iterator. Count() enumerates it once for the check, and
        /// Children receives a fresh call, which queries the extensions again when the menu
        /// enumerates it.
        /// </summary>
        private void AddLayoutToolsContextMenuItem() {
            var children = GetLayoutToolMenuItems();
            if (children != null && children.Count() > 0) {
                var layoutToolsItem = new LayoutContextMenuItem {
                    Header = "Layout Tools",
                    Icon = GetIcon("/Views/Images/Toolbar/bullet_wrench.png"),
                    Children = GetLayoutToolMenuItems()
                };
                this.ViewModel.ContextMenuItems.Add(layoutToolsItem);
            }
        }

        private bool IsEmptyMenu() {
            return this.ViewModel.ContextMenuItems.Count <= 0;
        }

        /// <summary>
        /// Lock_AScan is offered only when the cached cursor scan has a non-empty AScanId and no
        /// lock is active. While a lock is active, the unlock and move-lock items are offered
        /// instead. The method returns true in every case.
        /// </summary>
        private bool AddAScanContextMenuItems() {
            if (!this.LayoutManager.AScanLockActive && this.currentCursorScan != null && !String.IsNullOrEmpty(this.currentCursorScan.AScanId)) {

                this.ViewModel.ContextMenuItems.Add(new LayoutContextMenuItem()
                {
                    Header = TranslationManager.Instance.Translate("Lock_AScan"),
                    Icon = GetIcon("/Views/Images/Toolbar/lock.png"),
                    Command = this.ViewModel.LockAScanCommand
                });



            }
            else if (this.LayoutManager.AScanLockActive) {
                this.ViewModel.ContextMenuItems.Add(new LayoutContextMenuItem() {
                    Header = TranslationManager.Instance.Translate("Unlock_AScan"),
                    Icon = GetIcon("/Views/Images/Toolbar/lock_open.png"),
                    Command = this.ViewModel.UnlockAScanCommand
                });

                this.ViewModel.ContextMenuItems.Add(new LayoutContextMenuItem()
                {
                    Header = TranslationManager.Instance.Translate("Move_lock_location"),
                    Icon = GetIcon("/Views/Images/Toolbar/lock_go.png"),
                    Command = this.ViewModel.MoveLockLocationCommand
                });
                

            }

            return true;
        }

        /// <summary>
        /// Adds type-specific items for a single selected item and returns true only for areas,
        /// sections and pins. Shapes not active in the current view get no items. Nothing is added
        /// when zero or several items are selected.
        /// </summary>
        private bool AddItemContextMenuItems() {
            if (this.LayoutManager.Selection.Count == 1) {
                var selection = this.LayoutManager.Selection.SelectedItems.First();

                if (selection is IShape && !(selection as BaseShape).IsActiveInView(this.ViewModel.ActiveView)) {
                    return false;
                }
                

                // Duplicate and both export items appear together, and only for shapes that pass
                // CanDuplicate.
                if (selection is IShape && CanDuplicate(selection as IShape)) {
                    this.ViewModel.ContextMenuItems.Add(new LayoutContextMenuItem() {
                        Header = TranslationManager.Instance.Translate("Duplicate_shape"),
                        Icon = GetIcon("/Views/Images/Toolbar/duplicate.gif"),
                        Command = this.ViewModel.DuplicateShapeCommand
                    });
                   
                    this.ViewModel.ContextMenuItems.Add(new LayoutContextMenuItem() {
                        Header = TranslationManager.Instance.Translate("Export_XAML"),
                        Icon = GetIcon("/Views/Images/Toolbar/export.png"),
                        Command = this.ViewModel.ExportXAMLCommand
                    });
                    this.ViewModel.ContextMenuItems.Add(new LayoutContextMenuItem() {
                        Header = TranslationManager.Instance.Translate("Export_Mesh"),
                        Icon = GetIcon("/Views/Images/Toolbar/export.png"),
                        Command = this.ViewModel.ExportMeshCommand
                    });
                }

                // Areas get View area, an optional Area Tools submenu built from script
                // extensions, and Edit notes.
                if (selection is AreaShape) {
                    this.ViewModel.ContextMenuItems.Add(new LayoutContextMenuItem() {
                        Header = TranslationManager.Instance.Translate("View_area"),
                        Icon = GetIcon("/Views/Images/Toolbar/table.png"),
                        Command = this.ViewModel.ViewAreaCommand
                    });

                    var children = GetAreaToolMenuItems();
                    if (children != null && children.Count() > 0) {
                        var areaToolsItem = new LayoutContextMenuItem {
                            Header = TranslationManager.Instance.Translate("Area_Tools"),
                            Icon = GetIcon("/Views/Images/Toolbar/bullet_wrench.png"),
                            Children = children
                        };
                        this.ViewModel.ContextMenuItems.Add(areaToolsItem);
                    }

                    this.ViewModel.ContextMenuItems.Add(new LayoutContextMenuItem() {
                        Header = TranslationManager.Instance.Translate("Edit_notes"),
                        Icon = GetIcon("/Views/Images/Toolbar/comment_edit.png"),
                        Command = this.ViewModel.EditAreaNotesCommand
                    });

                    return true;

                }

                // Modification shapes only get a tools submenu. There is no return here, so the
                // checks below continue and the method ends up returning false.
                if (selection is ModificationShape) {
                    var children = GetModificationToolMenuItems();
                    if (children != null & children.Count() > 0) {
                        var areaToolsItem = new LayoutContextMenuItem {
                            Header = TranslationManager.Instance.Translate("Modification_tools"),
                            Icon = GetIcon("/Views/Images/Toolbar/bullet_wrench.png"),
                            Children = children
                        };
                        this.ViewModel.ContextMenuItems.Add(areaToolsItem);
                    }
                }

                // Sections get a profile view for OUTLINE or a B-scan view for BSCAN, both bound
                // to ViewSectionCommand. Other section types get no view item, only Edit notes.
                if (selection is SectionShape) {
                    var section = selection as SectionShape;

                    switch (section.Section.Type) {
                        case SectionTypes.OUTLINE:
                            this.ViewModel.ContextMenuItems.Add(new LayoutContextMenuItem() {
                                Header = TranslationManager.Instance.Translate("View_profile"),
                                Icon = GetIcon("/Views/Images/Toolbar/view_profile.png"),
                                Command = this.ViewModel.ViewSectionCommand
                            });
                            break;
                        case SectionTypes.BSCAN:
                            this.ViewModel.ContextMenuItems.Add(new LayoutContextMenuItem() {
                                Header = TranslationManager.Instance.Translate("View_bscan"),
                                Icon = GetIcon("/Views/Images/Toolbar/view_bscan.png"),
                                Command = this.ViewModel.ViewSectionCommand
                            });
                            break;
                    }

                    

                    this.ViewModel.ContextMenuItems.Add(new LayoutContextMenuItem() {
                        Header = TranslationManager.Instance.Translate("Edit_notes"),
                        Icon = GetIcon("/Views/Images/Toolbar/comment_edit.png"),
                        Command = this.ViewModel.EditSectionNotesCommand
                    });
                    return true;
                }

                // A-scan pins get View A-scan plus A-scan notes. Every other marker type gets Edit
                // notes bound to EditMarkerCommand.
                if (selection is PinShape) {
                    var marker = selection as PinShape;

                    switch (marker.Marker.Type) {
                        case (int)MarkerType.AScanPin:


                            this.ViewModel.ContextMenuItems.Add(new LayoutContextMenuItem() {
                                Header = TranslationManager.Instance.Translate("View_ascan"),
                                Icon = GetIcon("/Views/Images/Toolbar/view_ascan.png"),
                                Command = this.ViewModel.ViewAScanCommand
                            });

                            this.ViewModel.ContextMenuItems.Add(new LayoutContextMenuItem() {
                                Header = TranslationManager.Instance.Translate("Edit_notes"),
                                Icon = GetIcon("/Views/Images/Toolbar/comment_edit.png"),
                                Command = this.ViewModel.EditAScanNotesCommand
                            });


                            break;
                        default:

                            this.ViewModel.ContextMenuItems.Add(new LayoutContextMenuItem() {
                                Header = TranslationManager.Instance.Translate("Edit_notes"),
                                Icon = GetIcon("/Views/Images/Toolbar/comment_edit.png"),
                                Command = this.ViewModel.EditMarkerCommand
                            });
                            break;
                    }

                    return true;
                }

                // Groups whose primary shape is a RectangularPlateShape get a plate-lock item. The
                // method still returns false for groups.
                if (selection is GroupShape) {
                    var group = selection as GroupShape;

                    AddGroupContextMenuItems(group);
                }

                

                return false;
            } 

            return false;
        }

        /// <summary>
        /// Adds the plate-lock item only when the group's primary shape exists and is a
        /// RectangularPlateShape.
        /// </summary>
        private void AddGroupContextMenuItems(GroupShape group) {
            var primaryShape = group.GetPrimaryShape();
            if (primaryShape != null && primaryShape is RectangularPlateShape) {
                
                this.ViewModel.ContextMenuItems.Add(new LayoutContextMenuItem() {
                    Header = TranslationManager.Instance.Translate("Lock plate for editing"),
                    Icon = GetIcon("/Views/Images/Toolbar/export.png"),
                    Command = this.ViewModel.LockPlateForEditingCommand
                });
            }
        }

        /// <summary>
        /// Yields one menu item per area script extension, and nothing when no IScriptHostService
        /// is registered. Extensions are only queried when the sequence is enumerated.
        /// </summary>
        private IEnumerable<LayoutContextMenuItem> GetAreaToolMenuItems() {
            if (!ServiceManager.HasService<IScriptHostService>()) {
                yield break;
            }

            var extensions = ServiceManager.GetService<IScriptHostService>().GetExtensions<ZENRITIX.Framework.Area>();

            if (extensions != null) {
                foreach (var areaExtension in extensions) {
                    yield return new LayoutContextMenuItem {
                        Header = areaExtension.Name,

                        Command = new DelegateCommand(p => {
                            // The selected area is read when the command runs, not when the menu
                            // is built, and the first selected item is cast to AreaShape.
                            var focusArea = (AreaShape)this.LayoutManager.Selection.SelectedItems.First();
                            var host = ServiceManager.GetService<IScriptHostService>().GetApplicationHost();
                            (areaExtension as ZENRITIX.Framework.ScriptExtension<ZENRITIX.Framework.Area>).Execute(host, new ZENRITIX.Framework.Area(new AreaScriptFacade(focusArea, this.LayoutManager)));
                        })

                    };
                }
            }
        }

        /// <summary>
        /// Yields one item per layout-level script extension. Each command runs its extension
        /// against a Layout facade over the whole LayoutManager.
        /// </summary>
        private IEnumerable<LayoutContextMenuItem> GetLayoutToolMenuItems() {
            if (!ServiceManager.HasService<IScriptHostService>()) {
                yield break;
            }

            var extensions = ServiceManager.GetService<IScriptHostService>().GetExtensions<ZENRITIX.Framework.Layout>();

            if (extensions != null) {
                foreach (var layoutExtension in extensions) {
                    yield return new LayoutContextMenuItem {
                        Header = layoutExtension.Name,

                        Command = new DelegateCommand(p => {
                            try {
                                var host = ServiceManager.GetService<IScriptHostService>().GetApplicationHost();
                                (layoutExtension as ZENRITIX.Framework.ScriptExtension<ZENRITIX.Framework.Layout>).Execute(host, new ZENRITIX.Framework.Layout(new LayoutScriptFacade(this.LayoutManager)));
                            }catch (Exception ex) {
                                // Errors from a layout script are reported in a message box. The
                                // area and modification commands do not catch errors this way.
                                MessageBox.Show(ex.Message);
                            }
                        })

                    };
                }
            }
        }

        /// <summary>
        /// Same pattern as the area tools. The selected ModificationShape is read when the command
        /// runs, and the script receives a Modification facade over it.
        /// </summary>
        private IEnumerable<LayoutContextMenuItem> GetModificationToolMenuItems() {
            if (!ServiceManager.HasService<IScriptHostService>()) {
                yield break;
            }

            var extensions = ServiceManager.GetService<IScriptHostService>().GetExtensions<ZENRITIX.Framework.Modification>();

            if (extensions != null) {
                foreach (var modificationExtension in extensions) {
                    yield return new LayoutContextMenuItem {
                        Header = modificationExtension.Name,

                        Command = new DelegateCommand(p => {
                            var focusModification = (ModificationShape)this.LayoutManager.Selection.SelectedItems.First();
                            var host = ServiceManager.GetService<IScriptHostService>().GetApplicationHost();
                            (modificationExtension as ZENRITIX.Framework.ScriptExtension<ZENRITIX.Framework.Modification>).Execute(host, new ZENRITIX.Framework.Modification(new ModificationScriptFacade(focusModification, this.LayoutManager)));
                        })

                    };
                }
            }
        }

        /// <summary>
        /// Z-order items need at least one selected item and more than one shape in the layout,
        /// since with a single shape there is nothing to reorder.
        /// </summary>
        private bool AddLayoutContextMenuItems() {
            
            if (this.LayoutManager.Renderer.ShapeManager.Count > 1 && this.LayoutManager.Selection.Count > 0) {
                this.ViewModel.ContextMenuItems.Add(new LayoutContextMenuItem() {
                    Header = TranslationManager.Instance.Translate("Bring_to_front"),
                    Icon = GetIcon("/Views/Images/Toolbar/bring_front.png"),
                    Command = this.ViewModel.BringToFrontCommand
                });
                this.ViewModel.ContextMenuItems.Add(new LayoutContextMenuItem() {
                    Header = TranslationManager.Instance.Translate("Send_to_back"),
                    Icon = GetIcon("/Views/Images/Toolbar/send_back.png"),
                    Command = this.ViewModel.SendToBackCommand
                });
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds a null spacer only after a real item. This prevents a leading spacer and two
        /// spacers in a row.
        /// </summary>
        private void AddSpacerContextMenuItem() {
            if (this.ViewModel.ContextMenuItems.Count > 0 && this.ViewModel.ContextMenuItems.Last() != null) {
                this.ViewModel.ContextMenuItems.Add(null);
            }
        }

        /// <summary>
        /// Delete is offered whenever anything is selected, whatever its type.
        /// </summary>
        private bool AddDeleteContextMenuItems() {
            if (this.LayoutManager.Selection.Count > 0) {
                this.ViewModel.ContextMenuItems.Add(new LayoutContextMenuItem() {
                    Header = TranslationManager.Instance.Translate("Delete"),
                    Icon = GetIcon("/Views/Images/Toolbar/delete.png"),
                    Command = this.ViewModel.DeleteSelectionCommand
                });
                return true;
            }

            return false;
        }

        /// <summary>
        /// Redo is listed before Undo. Each label is the translated word plus the pending
        /// BaseAction's Name, for example "Undo: " followed by that name.
        /// </summary>
        private bool AddUndoRedoContextMenuItems() {
            bool itemAdded = false;
            if (this.LayoutManager.ActionManager.CanRedo) {
                var name = (this.LayoutManager.ActionManager.RedoAction as BaseAction).Name;
                this.ViewModel.ContextMenuItems.Add(new LayoutContextMenuItem() {
                    Header = TranslationManager.Instance.Translate("Redo") + ": " + name,
                    Icon = GetIcon("/Views/Images/Toolbar/arrow_redo.png"),
                    Command = this.ViewModel.RedoCommand
                });
                itemAdded = true;
            }
            if (this.LayoutManager.ActionManager.CanUndo) {
                var name = (this.LayoutManager.ActionManager.UndoAction as BaseAction).Name;
                this.ViewModel.ContextMenuItems.Add(new LayoutContextMenuItem {
                    Header = TranslationManager.Instance.Translate("Undo") + ": " + name,
                    Icon = GetIcon("/Views/Images/Toolbar/arrow_undo.png"),
                    Command = this.ViewModel.UndoCommand
                });
                itemAdded = true;
            }
            return itemAdded;
        }
        /// <summary>
        /// Empties the menu items for clicks in the 20-pixel edge band.
        /// </summary>
        public void GenerateRulerContextMenu(Point screenSelectPoint, Point worldSelectPoint) {
            this.ViewModel.ContextMenuItems.Clear();
        }

        /// <summary>
        /// Builds a new Image each call from a pack URI, with the given path appended after
        /// "component" inside the ZENRITIX.CoreModules assembly. Paths must therefore start with
        /// "/".
        /// </summary>
        public System.Windows.Controls.Image GetIcon(string path) {

            var image = new System.Windows.Controls.Image() {
                Source = new BitmapImage(new Uri(String.Format("pack://application:,,,/ZENRITIX.CoreModules;component{0}", path), UriKind.Absolute))
            };

            return image;
        }
        public static Dictionary<string, System.Windows.Controls.Image> iconCache = new Dictionary<string, System.Windows.Controls.Image>();
    }
}
