/*
 * View model for the scene document that owns a DirectX image source and a SceneManager built over
 * the given GraphicsDevice. The mouse handlers only record the position, button states and wheel
 * delta on SceneManager.MouseState, and nothing acts on them until Render runs. Render recreates
 * the render targets when the size changed, calls Update then Draw, and clears the wheel delta.
 * Camera behaviours read the same shared mouse state through the SceneManager.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ZENRITIX.Core.MefServices;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Framework.Graphics;
using Milabex.Graphics.DirectX;
using Milabex.WPF.Core.Helpers.Commands;
using MouseButtonState = ZENRITIX.Framework.Graphics.MouseButtonState;

namespace ZENRITIX.Framework.Documents.SceneRenderer
{
    /// <summary>
    /// Interaction logic for SceneRendererView.xaml
    /// </summary>
    public partial class SceneRendererView : UserControl
    {
        private readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        private long lastTicks;

        public SceneRendererView()
        {
            InitializeComponent();

            // The host's mouse input goes to the view model's commands, and while the view is shown
            // each WPF frame asks it for a frame (when AutoRefresh is on).
            dxHost.MouseMove += (s, e) => Execute(vm => vm.MouseMoveCommand, e);
            dxHost.MouseDown += (s, e) => Execute(vm => vm.MouseDownCommand, e);
            dxHost.MouseUp += (s, e) => Execute(vm => vm.MouseUpCommand, e);
            dxHost.MouseWheel += (s, e) => Execute(vm => vm.MouseWheelCommand, e);
            Loaded += (s, e) => System.Windows.Media.CompositionTarget.Rendering += OnRendering;
            Unloaded += (s, e) => System.Windows.Media.CompositionTarget.Rendering -= OnRendering;
        }

        private void OnRendering(object sender, System.EventArgs e)
        {
            SceneRendererViewModel viewModel = DataContext as SceneRendererViewModel;
            long ticks = clock.Elapsed.Ticks;
            if (viewModel != null && viewModel.AutoRefresh)
            {
                Execute(vm => vm.RenderCommand, new RenderParams(dxHost.RenderSize, ticks, ticks - lastTicks));
            }

            lastTicks = ticks;
        }

        private void Execute(System.Func<SceneRendererViewModel, ICommand> command, object parameter)
        {
            SceneRendererViewModel viewModel = DataContext as SceneRendererViewModel;
            if (viewModel != null && command(viewModel) != null)
            {
                command(viewModel).Execute(parameter);
            }
        }
    }

    public class SceneRendererViewModel : DocumentItemViewModel
    {
        private DXImageSource dxImageSource;

        public DXImageSource DXImageSource
        {
            get { return dxImageSource; }
            set { Set(() => this.DXImageSource, ref dxImageSource, value); }
        }

        private bool autoRefresh = true;

        public bool AutoRefresh
        {
            get { return autoRefresh; }
            set { Set(() => this.AutoRefresh, ref autoRefresh, value); }
        }



        public ICommand RenderCommand { get; private set; }

        private void DoRender(object param)
        {
            // The parameter must be a RenderParams; any other type makes the cast throw
            // InvalidCastException.
            RenderParams renderParams = (RenderParams)param;
            Render(renderParams);
        }

        public ICommand MouseMoveCommand { get; private set; }

        private void DoMouseMove(object param)
        {
            MouseEventArgs e = (MouseEventArgs)param;

            // The position is measured relative to the element that raised the event, not the
            // window.
            Point p = e.GetPosition((IInputElement)e.Source);
            SceneManager.MouseState.Position = p;
        }

        public ICommand MouseDownCommand { get; private set; }

        private void DoMouseDown(object param)
        {
            MouseButtonEventArgs e = (MouseButtonEventArgs)param;

            // Buttons other than left, middle and right, such as the extra X buttons, leave the
            // mouse state unchanged.
            switch (e.ChangedButton)
            {
                case MouseButton.Left:
                    SceneManager.MouseState.LeftButton = MouseButtonState.Down;
                    break;
                case MouseButton.Middle:
                    SceneManager.MouseState.MiddleButton = MouseButtonState.Down;
                    break;
                case MouseButton.Right:
                    SceneManager.MouseState.RightButton = MouseButtonState.Down;
                    break;
            }
        }

        public ICommand MouseWheelCommand { get; private set; }

        public void DoMouseWheel(object param)
        {
            MouseWheelEventArgs e = (MouseWheelEventArgs)param;
            // The delta is stored, not added. If several wheel events arrive before a frame, only
            // the last one counts (a standard notch is 120), and it is cleared after each drawn
            // frame.
            SceneManager.MouseState.WheelDelta = e.Delta;
        }

        public ICommand MouseUpCommand { get; private set; }

        private void DoMouseUp(object param)
        {
            MouseButtonEventArgs e = (MouseButtonEventArgs)param;

            switch (e.ChangedButton)
            {
                case MouseButton.Left:
                    SceneManager.MouseState.LeftButton = MouseButtonState.Up;
                    break;
                case MouseButton.Middle:
                    SceneManager.MouseState.MiddleButton = MouseButtonState.Up;
                    break;
                case MouseButton.Right:
                    SceneManager.MouseState.RightButton = MouseButtonState.Up;
                    break;
            }

        }

        private GraphicsDevice graphicsDevice;

        public SceneRendererViewModel(GraphicsDevice graphicsDevice)
        {
            this.Title = "Scene Renderer";

            this.graphicsDevice = graphicsDevice;
            // The image source is created first because the SceneManager is constructed with it as
            // its output target.
            DXImageSource = new DXImageSource(this.graphicsDevice.DX9Device);
            SceneManager = new SceneManager(this.graphicsDevice, DXImageSource);
        }

        public SceneManager SceneManager { get; set; }

        public void Render(RenderParams renderParams)
        {
            // Frames with a zero width or height are skipped entirely. The wheel delta then
            // survives until the next non-empty frame.
            if (!IsZeroSize(renderParams.RenderSize))
            {
                // Targets are rebuilt only when the size differs from the current one, for example
                // going from 800x600 to 800x601, not on every frame.
                if (SceneManager.RenderTargetSize != renderParams.RenderSize)
                {
                    SceneManager.CreateRenderTargets(renderParams.RenderSize);
                }

                RenderTime renderTime = new RenderTime(renderParams.TotalTicks, renderParams.ElapsedTicks);

                // Update runs before Draw so that the frame drawn reflects the input and behaviour
                // changes of this same frame.
                SceneManager.Update(renderParams);
                SceneManager.Draw(renderParams);

                // Clearing the wheel delta after drawing makes one wheel event move the camera for
                // exactly one frame, not on every later frame.
                SceneManager.MouseState.WheelDelta = 0;
            }
        }

        /// <summary>
        /// True when either dimension is zero, such as 0x600.
        /// </summary>
        private bool IsZeroSize(Size size)
        {
            return (size.Width == 0 || size.Height == 0);
        }
    }
}
