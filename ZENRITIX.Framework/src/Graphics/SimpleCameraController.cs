/*
 * Moves a camera entity along its forward vector with the mouse wheel and turns it with
 * left-button drags, reading the shared mouse state on SceneManager. Initialize must run before
 * Execute, because Execute uses the Camera3DComponent that Initialize caches. Drag rotation adds
 * up yaw and pitch across calls and rebuilds Forward from those totals each time.
 */
using System;
using System.Windows;
using ZENRITIX.Framework.Graphics.Interface;

namespace ZENRITIX.Framework.Graphics
{
    public class SimpleCameraController : Behavior
    {
        private const float CAMERA_MOVE_SPEED = 0.008f;
        private const float MOUSE_HORIZ_ROTATE_SPEED = 0.001f;
        private const float MOUSE_VERT_ROTATE_SPEED = 0.001f;
        private const float VERTICAL_ANGLE_MIN = 0.01f;
        private const float VERTICAL_ANGLE_MAX = (float)(Math.PI - 0.01);

        private SceneManager sceneManager;
        private Camera3DComponent cameraComponent;
        /// <summary>
        /// Running yaw and pitch totals in radians. They start at zero, so the first drag turns
        /// from +Z rather than from whatever Forward held before.
        /// </summary>
        private float cameraHorizontalRotation;
        private float cameraVerticalRotation;
        private Point previousMousePosition;
        private MouseButtonState previousButtonState;

        public SimpleCameraController(SceneManager sceneManager)
        {
            this.sceneManager = sceneManager;
        }

        public override void Initialize(Entity entiy)
        {
            cameraComponent = entiy.GetComponent<Camera3DComponent>();
        }

        public override void Execute(Entity entity)
        {
            ProcessMouseWheel(entity);
            ProcessMouseDrag(entity);
        }

        private void ProcessMouseWheel(Entity entity)
        {
            Vector3 forward = cameraComponent.Forward;
            forward.Normalize();

            // Example: a WheelDelta of 120 moves 4 units along the normalised forward vector, and
            // -120 moves 4 units back. A zero delta leaves the position as it is.
            entity.Transform.Position += forward * (sceneManager.MouseState.WheelDelta / 30.0f);
        }

        private void ProcessMouseDrag(Entity entity)
        {
            MouseButtonState state = sceneManager.MouseState.LeftButton;

            //When the left mouse button is pressed capture the initial position
            if (previousButtonState == MouseButtonState.Up && state == MouseButtonState.Down)
            {
                previousMousePosition = sceneManager.MouseState.Position;
            }

            // For each call while the button is held, the movement since the last call becomes an
            // angle. A 100-pixel move to the right gives -0.1 radians of yaw.
            if (sceneManager.MouseState.LeftButton == MouseButtonState.Down)
            {
                Point currentMousePosition = sceneManager.MouseState.Position;

                double horizDiff = (currentMousePosition.X - previousMousePosition.X);
                double vertDiff = (currentMousePosition.Y - previousMousePosition.Y);

                cameraHorizontalRotation += (float)(-horizDiff * MOUSE_HORIZ_ROTATE_SPEED);
                cameraVerticalRotation += (float)(-vertDiff * MOUSE_VERT_ROTATE_SPEED);
                cameraVerticalRotation = (float)Milabex.Maths.MathUtil.Clamp(cameraVerticalRotation, VERTICAL_ANGLE_MIN - Math.PI / 2, VERTICAL_ANGLE_MAX - Math.PI / 2);

                Vector3 direction = new Vector3(0, 0, 1);
                // Pitch about X is applied first, then yaw about Y, to the +Z axis, which produces
                // the new Forward.
                Matrix rotation = Matrix.RotationX(cameraVerticalRotation) * Matrix.RotationY(cameraHorizontalRotation);
                direction = Vector3.TransformCoordinate(direction, rotation);
                direction.Normalize();

                cameraComponent.Forward = direction;

                // Saved so the next call measures only the new movement, not the distance from the
                // point where the drag started.
                previousMousePosition = sceneManager.MouseState.Position;
            }

            // Remembering the button state lets the next call detect the Up-to-Down edge. Without
            // it, a new drag would measure from a stale position and the camera would jump.
            previousButtonState = sceneManager.MouseState.LeftButton;
        }
    }
}
