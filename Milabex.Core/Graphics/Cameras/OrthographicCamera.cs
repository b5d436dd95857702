using SharpDX;

namespace Milabex.Graphics.Cameras
{
    /// <summary>
    /// A 2-D camera for the compositors: looks down the Z axis at the origin, which it shows in the middle of a
    /// Width x Height view (x to the right, y up, one unit a pixel).
    /// </summary>
    public class OrthographicCamera
    {
        public OrthographicCamera(float width, float height)
        {
            Width = width;
            Height = height;
            Update();
        }

        public float Width { get; set; }

        public float Height { get; set; }

        public Matrix View { get; private set; }

        public Matrix Projection { get; private set; }

        /// <summary>
        /// Recomputes View and Projection from the size.
        /// </summary>
        public void Update()
        {
            View = Matrix.LookAtLH(new Vector3(0, 0, -1), Vector3.Zero, Vector3.UnitY);
            Projection = Matrix.OrthoLH(Width, Height, 0.0f, 100.0f);
        }
    }
}
