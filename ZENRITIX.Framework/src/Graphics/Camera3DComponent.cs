/*
 * Pooled data holder for a camera's view and render settings. The defaults give a field of view of
 * 60, near and far planes at 0.1 and 1000, a view down +Z with +Y up, and a cornflower-blue
 * background.
 */
using ZENRITIX.Framework.Graphics.Interface;

namespace ZENRITIX.Framework.Graphics
{
    [ComponentPool(InitialSize = 5, IsResizable = true, ResizeSize = 20, IsSupportMultiThread = false)]
    public class Camera3DComponent : ComponentPoolable
    {
        public CameraClearFlags ClearFlags { get; set; }

        public float FieldOfView { get; set; } = 60.0f;

        public float NearPlane { get; set; } = 0.1f;

        public float FarPlane { get; set; } = 1000.0f;

        /// <summary>
        /// SimpleCameraController overwrites this on every left-button drag frame.
        /// </summary>
        public Vector3 Forward { get; set; } = new Vector3(0, 0, 1);

        public Vector3 Up { get; set; } = new Vector3(0, 1, 0);

        public bool Wireframe { get; set; }

        public Color Background { get; set; } = Color.CornflowerBlue;

        public CameraCullMode CullMode { get; set; } = CameraCullMode.AntiClockwise;
    }
}
