namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
    using System.Collections.Generic;
    using System.Windows.Input;
    using Milabex.WPF.Core;
    using ZENRITIX.CoreModules.Graphics.Shapes;
    using System.Linq;
    using System.Windows;
    using Milabex.WPF.XAML;
    using ZENRITIX.Data.Model;

    /// <summary>
    /// Provides a base implmementation of a user action interface.
    /// </summary>
    public class BaseLayoutUserAction : IUserAction
    {
        /// <summary>
        /// The hit-box size of the selection rectangle.
        /// </summary>
        protected const double SELECT_RECT_SIZE = 10d;

        /// <summary>
        /// A scale factor to adjust the speed of mouse wheel zoom interaction
        /// </summary>
        protected const double MOUSE_WHEEL_SCALE = 1000d;

        /// <summary>
        /// Determines which key must be held down to lock aspect ratio during transformations.
        /// </summary>
        protected const Key ALT_BEHAVIOR_KEY = Key.System;

        /// <summary>
        /// Gets the layout home view model for this user action.
        /// </summary>
        protected LayoutHomeViewModel ViewModel { get; private set; }

        /// <summary>
        /// Gets the layout manager for this user action.
        /// </summary>
        protected LayoutManager LayoutManager { get; private set; }

        private Dictionary<Key, bool> keyStates = new Dictionary<Key, bool>();

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseLayoutUserAction"/> class.
        /// </summary>
        /// <param name="layoutManager">The layout manager.</param>
        /// <param name="viewModel">The layout home view model.</param>
        public BaseLayoutUserAction(LayoutManager layoutManager, LayoutHomeViewModel viewModel)
        {
            this.LayoutManager = layoutManager;
            this.ViewModel = viewModel;
        }

        /// <summary>
        /// Handles the mouse-down event.
        /// </summary>
        /// <param name="args">The mouse event arguments.</param>
        public virtual void MouseDown(System.Windows.Input.MouseButtonEventArgs args)
        {
        }

        /// <summary>
        /// Handles the mouse-up event.
        /// </summary>
        /// <param name="args">The mouse event arguments.</param>
        public virtual void MouseUp(System.Windows.Input.MouseButtonEventArgs args)
        {
        }

        /// <summary>
        /// Handles the mouse-wheel event.
        /// </summary>
        /// <param name="args">The mouse wheel event arguments.</param>
        public virtual void MouseWheel(System.Windows.Input.MouseWheelEventArgs args)
        {
        }

        /// <summary>
        /// Handles the mouse-leave event.
        /// </summary>
        /// <param name="args">The mouse event arguments.</param>
        public virtual void MouseLeave(System.Windows.Input.MouseEventArgs args)
        {
        }

        /// <summary>
        /// Handles the mouse-move event.
        /// </summary>
        /// <param name="args">The mouse event arguments</param>
        public virtual void MouseMove(System.Windows.Input.MouseEventArgs args)
        {
        }

        /// <summary>
        /// Handles the key state changed event.
        /// </summary>
        /// <param name="keystate">The new key state.</param>
        public virtual void KeyStateChanged(Keystate keystate)
        {
            keyStates[keystate.Key] = keystate.State;
        }

        /// <summary>
        /// Determines whether the specified key is pressed.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <returns>True if the key is pressed, otherwise false.</returns>
        public bool IsKeyPressed(Key key)
        {
            return keyStates.ContainsKey(key) && keyStates[key];
        }

        /// <summary>
        /// Handles the start event.
        /// </summary>
        public virtual void Start()
        {
        }

        /// <summary>
        /// Handles the finish event.
        /// </summary>
        public virtual void Finish()
        {
        }

        /// <summary>
        /// Handles the cancel event.
        /// </summary>
        public virtual void Cancel()
        {
        }

        /// <summary>
        /// Captures the mouse.
        /// </summary>
        /// <param name="source">The mouse source.</param>
        protected void CaptureMouse(object source)
        {
            UIElement element = source as UIElement;

            if (element != null)
            {
                element.CaptureMouse();
            }
        }

        /// <summary>
        /// Releases the mouse.
        /// </summary>
        /// <param name="source">The mouse source.</param>
        protected void ReleaseMouse(object source)
        {
            UIElement element = source as UIElement;

            if (element != null)
            {
                element.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Gets the top shape at the specified world position.
        /// </summary>
        /// <param name="worldPosition">The world position.</param>
        /// <param name="displayZoom">The scale factor for the size of the line.</param>
        /// <returns>The top IShape.</returns>
        public IShape GetTopShape(Point worldPosition, double displayZoom)
        {
             var selectionRect = new Rect(worldPosition.X - 5, worldPosition.Y - 5, SELECT_RECT_SIZE, SELECT_RECT_SIZE);

            var queryIntersections = this.LayoutManager.Renderer.ShapeManager.ListShapes(selectionRect);

            foreach (var shape in queryIntersections.OrderBy(x => x.ZIndex).ToList())
            {
                if (shape.InActualBounds(worldPosition, displayZoom))
                {
                    return shape;
                }
            }

            return null;
        }
    }
}
