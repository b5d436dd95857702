namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
    using System.Windows.Input;
    using System;
    using System.Windows;
    using Milabex.WPF.Core;
    using Milabex.Maths;
    using ZENRITIX.Core.Services;
    using Milabex.WPF.Services;
    using ZENRITIX.Data.Controllers;

    /// <summary>
    /// Provides a user action that drags the view of the active layout.
    /// </summary>
    public class DragViewUserAction : BaseLayoutUserAction
    {
        /// <summary>
        /// The value of the min zoom level allowed.
        /// </summary>
        private const double MINIMUM_ZOOM = 0.0025;

        /// <summary>
        /// The value of the max zoom level allowed before extended mode.
        /// </summary>
        private const double MAXIMUM_ZOOM = 400;

        /// <summary>
        /// The max zoom level allowable when on extended mode.
        /// </summary>
        private const double MAXIMUM_EXTENDED_ZOOM = double.MaxValue;

        /// <summary>
        /// Determines whether the current drag is active.
        /// </summary>
        public bool IsDragActive;

        /// <summary>
        /// The point at which the drag started.
        /// </summary>
        private Point dragPoint;

        /// <summary>
        /// Gets or sets the grab cursor of the idle state.
        /// </summary>
        /// <value>
        /// The grab cursor.
        /// </value>
        private Cursor GrabCursorInactive { get; set; }

        /// <summary>
        /// Gets or sets the grab cursor of the active state.
        /// </summary>
        /// <value>
        /// The grab cursor.
        /// </value>
        private Cursor GrabCursorActive { get; set; }

        /// <summary>
        /// Determines whether a select action will happen when the mouse is released.
        /// </summary>
        public bool DoSelectOnMouseUp;

        /// <summary>
        /// Initializes a new instance of the <see cref="DragViewUserAction" /> class.
        /// </summary>
        /// <param name="layoutManager">The layout manager.</param>
        /// <param name="viewModel">The layout home view model.</param>
        public DragViewUserAction(LayoutManager layoutManager, LayoutHomeViewModel viewModel)
            : base(layoutManager, viewModel)
        {
            this.CreateCursors();
        }

        /// <summary>
        /// Handles the start event.
        /// </summary>
        public override void Start()
        {
            this.ViewModel.ActiveCursor = this.GrabCursorInactive;
            this.ViewModel.IsContextMenuVisible = false;
            this.ViewModel.CursorQueryEnabled = false;
        }

        /// <summary>
        /// Handles the mouse-wheel event.
        /// </summary>
        /// <param name="args">The mouse wheel event arguments.</param>
        public override void MouseWheel(MouseWheelEventArgs args)
        {
            var originalZoom = this.ViewModel.LayoutManager.Settings.DisplayZoom;

            var newZoom = originalZoom;

            if (ServiceManager.GetService<IConfigurationCache>().GetParameterValue<bool>(Data.Controllers.UserContext.ActiveUser, "param_InvertScrollWheelZoom"))
            {
                newZoom += (args.Delta / MOUSE_WHEEL_SCALE * originalZoom);
            }
            else
            {
                newZoom -= (args.Delta / MOUSE_WHEEL_SCALE * originalZoom);
            }

            // Look at config
            bool enableExtendedZoom = ServiceManager.GetService<IConfigurationCache>().GetParameterValue<bool>(Data.Controllers.UserContext.ActiveUser, "param_EnableExtendedZoom");

            if (enableExtendedZoom)
            {
                this.ViewModel.LayoutManager.Settings.DisplayZoom = MathUtil.Clamp(newZoom, MINIMUM_ZOOM, MAXIMUM_EXTENDED_ZOOM);
            }
            else
            {
                this.ViewModel.LayoutManager.Settings.DisplayZoom = MathUtil.Clamp(newZoom, MINIMUM_ZOOM, MAXIMUM_ZOOM);
            }

            args.Handled = true;
        }

        /// <summary>
        /// Handles the mouse down event.
        /// </summary>
        /// <param name="args">The mouse event arguments.</param>
        public override void MouseDown(MouseButtonEventArgs args)
        {
            if (args.ChangedButton == MouseButton.Left)
            {
                this.StartDrag(args);
            }
            else if (args.ChangedButton == MouseButton.Right)
            {
                this.ViewModel.DoSetToolMode("Select");
            }
        }

        /// <summary>
        /// Starts the drag action.
        /// </summary>
        /// <param name="args">The mouse event arguments.</param>
        public void StartDrag(MouseButtonEventArgs args)
        {
            this.CaptureMouse(args.Source);

            this.IsDragActive = true;

            this.ViewModel.ActiveCursor = this.GrabCursorActive;

            this.dragPoint = args.GetPosition((IInputElement)args.Source);
        }

        /// <summary>
        /// Handles the mouse up event.
        /// </summary>
        /// <param name="args">The mouse event arguments.</param>
        public override void MouseUp(MouseButtonEventArgs args)
        {
            this.ReleaseMouse(args.Source);

            this.IsDragActive = false;

            this.ViewModel.ActiveCursor = this.GrabCursorInactive;

            if (this.DoSelectOnMouseUp)
            {
                this.ViewModel.DoSetToolMode("Select");
                this.DoSelectOnMouseUp = false;
            }
        }

        /// <summary>
        /// Handles the mouse move event.
        /// </summary>
        /// <param name="args">The mouse event arguments.</param>
        public override void MouseMove(MouseEventArgs args)
        {
            if (this.IsDragActive)
            {
                var position = args.GetPosition((IInputElement)args.Source);

                double newX = position.X - this.dragPoint.X;
                double newY = position.Y - this.dragPoint.Y;

                this.dragPoint = position;

                var scale = this.ViewModel.LayoutManager.Settings.DisplayZoom;

                Point difference = new Point(-newX * scale, -newY * scale);

                Point existingPoint = this.ViewModel.LayoutManager.Settings.DisplayCenter;

                this.ViewModel.LayoutManager.Settings.DisplayCenter = new Point(existingPoint.X + difference.X, existingPoint.Y + difference.Y);
            }
        }

        /// <summary>
        /// Creates the cursors.
        /// </summary>
        private void CreateCursors()
        {
            this.GrabCursorInactive = new Cursor(Application.GetResourceStream(new Uri("/ZENRITIX.CoreModules;component/Views/Images/Cursors/grab_inactive.cur", UriKind.Relative)).Stream);
            this.GrabCursorActive = new Cursor(Application.GetResourceStream(new Uri("/ZENRITIX.CoreModules;component/Views/Images/Cursors/grab_active.cur", UriKind.Relative)).Stream);
        }
    }
}
