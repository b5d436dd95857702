/*
 * Pans and zooms the scan view. MouseDown captures the mouse and starts a drag, MouseMove shifts
 * DisplayCenter by the pointer movement times the zoom, and MouseUp ends the drag. The wheel
 * scales the zoom in proportion to its current value. Every move also maps the pointer to a scan
 * data cell and fills cursorAScanInfo for it. The grab cursors are loaded from assembly resources
 * in the constructor.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.ViewModels.Documents.ScanHome.UserActions;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using Milabex.Core;
using Milabex.DSP.UT;
using Milabex.Maths;
using Milabex.WPF.Services;
using Milabex.WPF.XAML;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace ZENRITIX.CoreModules.ViewModels.Documents.ScanHome.UserActions
{
    public class DragViewUserAction : BaseScanUserAction
    {
        #region Fields

        /// <summary>
        /// The wheel delta divided by this gives the fraction of the zoom to change, so a delta of
        /// 120 changes the zoom by 12%.
        /// </summary>
        private const double MOUSE_WHEEL_SCALE = 1000;

        private bool isDragActive;
        private Point dragPoint;
        private IAScanViewerService ascanViewerService;
        /// <summary>
        /// Reused and overwritten in place. When the pointer leaves the scan or no A-scan file
        /// exists, it keeps its last values.
        /// </summary>
        private Milabex.DSP.UT.AScanInfo cursorAScanInfo = new AScanInfo();
        private Milabex.DSP.UT.AScanInfo emptyAScanInfo = new AScanInfo();


        private Cursor GrabCursorInactive { get; set; }

        private Cursor GrabCursorActive { get; set; }

        #endregion


        #region Constructors

        public DragViewUserAction(ScanHomeViewModel viewModel) : base(viewModel)
        {
            CreateCursors();
            ascanViewerService = ServiceManager.GetService<IAScanViewerService>();
        }

        #endregion


        #region Public Methods

        public override void Start()
        {
            ViewModel.ActiveCursor = GrabCursorInactive;
        }

        /// <summary>
        /// The setting is read on every wheel event for the active user. With zoom 2 and delta 120
        /// the result is 1.76, or 2.24 when inverted, and it is then clamped to the range 0.0025 to
        /// 400. Setting Handled stops the event from routing further.
        /// </summary>
        public override void MouseWheel(MouseWheelEventArgs args)
        {
            var oldScale = ViewModel.DisplayZoom;
            double scale = oldScale;

            bool invertScrollWheelZoom = ServiceManager.GetService<IConfigurationCache>().GetParameterValue<bool>(UserContext.ActiveUser, "param_InvertScrollWheelZoom");

            if (invertScrollWheelZoom)
            {
                scale += ((args.Delta / MOUSE_WHEEL_SCALE) * oldScale);
            }
            else
            {
                scale -= (args.Delta / MOUSE_WHEEL_SCALE) * oldScale;
            }

            ViewModel.DisplayZoom = MathUtil.Clamp(scale, 0.0025, 400.0);

            args.Handled = true;
        }

        public override void MouseDown(MouseButtonEventArgs args)
        {
            CaptureMouse(args.Source);

            isDragActive = true;

            ViewModel.ActiveCursor = GrabCursorActive;

            // The start point is taken relative to the source element, the same space that
            // MouseMove measures in.
            dragPoint = args.GetPosition((System.Windows.IInputElement)args.Source);
        }

        public override void MouseUp(MouseButtonEventArgs args)
        {
            ReleaseMouse(args.Source);

            isDragActive = false;

            ViewModel.ActiveCursor = GrabCursorInactive;
        }

        public override void MouseMove(MouseEventArgs args)
        {
            var currentDragPoint = args.GetPosition((IInputElement)args.Source);

            if (isDragActive)
            {
                // Deltas are in control pixels, and dragPoint is moved each time, so each move
                // adds only the step since the last one. At zoom 0.5, moving 10 pixels right
                // lowers the centre's X by 5, so the content follows the pointer.
                var distanceX = currentDragPoint.X - dragPoint.X;
                var distanceY = currentDragPoint.Y - dragPoint.Y;

                dragPoint = currentDragPoint;

                double scale = ViewModel.DisplayZoom;


                var shift = new Point(-distanceX * scale, -distanceY * scale);
                var originPoint = ViewModel.DisplayCenter;
                ViewModel.DisplayCenter = new Point(originPoint.X + shift.X, originPoint.Y + shift.Y);

            }

            // Runs whether or not a drag is active. The pointer is shifted 20 pixels up and left
            // before conversion to world coordinates.
            var worldPos = ViewModel.GetWorldPosition(new Point(currentDragPoint.X - 20, currentDragPoint.Y - 20));

            if (ViewModel.Scan.DeviceId == 300 || ViewModel.Scan.DeviceId == 301)
            {
                return;
            }

            SetAScanInfo(worldPos);
        }

        private void SetAScanInfo(Point worldPos)
        {
            var scan = ViewModel.Scan;
            var dataPos = new Point(0, 0);
            var fileManager = ServiceManager.GetService<IFileManagerService>();

            // All three conditions must hold: a non-blank AScanId, a pointer inside the scan and
            // an existing A-scan file. Otherwise nothing changes.
            if (!string.IsNullOrWhiteSpace(scan.AScanId) && InScanBounds(scan, worldPos, out dataPos) && File.Exists(fileManager.GetAScanPath(scan)))
            {
                cursorAScanInfo.DeviceId = scan.DeviceId;
                cursorAScanInfo.InspectionId = scan.InspectionId;
                cursorAScanInfo.AScanId = scan.AScanId;
                cursorAScanInfo.DataPosition = dataPos;
                cursorAScanInfo.DataWidth = (int)scan.DataWidth;
                cursorAScanInfo.DataHeight = 0;
                cursorAScanInfo.SamplingRateHz = scan.SampleRate;
                cursorAScanInfo.DataOffset = 0;
                cursorAScanInfo.MeasurementUnit = ViewModel.ActiveMeasurementUnit;
            }
        }

        private bool InScanBounds(Scan scan, Point worldPos, out Point dataPosition)
        {
            // The scan rectangle is centred on the origin. With Width 100 and DataWidth 50 each
            // cell is 2 units wide, so world X 11 gives offset 61 and column 30. Rect.Contains
            // includes the edges, so a point on the right edge gives column DataWidth.
            Rect scanBounds = new Rect(-scan.Width / 2, -scan.Height / 2, scan.Width, scan.Height);

            dataPosition = new Point(0, 0);

            if (scanBounds.Contains(worldPos))
            {
                Point origin = new Point(-scan.Width / 2, -scan.Height / 2);

                Point diff = new Point(worldPos.X - origin.X, worldPos.Y - origin.Y);

                double dataWidth = scan.Width / scan.DataWidth;
                double dataHeight = scan.Height / scan.DataHeight;

                dataPosition.X = (int)(diff.X / dataWidth);
                dataPosition.Y = (int)(diff.Y / dataHeight);

                return true;
            }

            return false;
        }
        #endregion


        #region Private Methods

        private void CreateCursors()
        {
            GrabCursorInactive = new System.Windows.Input.Cursor(Application.GetResourceStream(new System.Uri("/ZENRITIX.CoreModules;component/Views/Images/Cursors/grab_inactive.cur", System.UriKind.Relative)).Stream);
            GrabCursorActive = new System.Windows.Input.Cursor(Application.GetResourceStream(new System.Uri("/ZENRITIX.CoreModules;component/Views/Images/Cursors/grab_active.cur", System.UriKind.Relative)).Stream);
        }

        #endregion

    }
}
