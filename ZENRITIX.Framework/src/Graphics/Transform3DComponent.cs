/*
 * Pooled position, orientation and uniform scale of an entity, combined into a world matrix when
 * it is requested. Default construction gives the origin, no rotation and scale 1. The
 * three-argument constructor takes all three values as given.
 */
using System.ComponentModel;
using ZENRITIX.Framework.Graphics.Interface;

namespace ZENRITIX.Framework.Graphics
{
    [ComponentPool(InitialSize = 5, IsResizable = true, ResizeSize = 20, IsSupportMultiThread = false)]
    public class Transform3DComponent : ComponentPoolable
    {
        private Transform3DComponent parentTransform;
        private Quaternion rotation;

        public Transform3DComponent ParentTransform
        {
            get { return parentTransform; }
            set { parentTransform = value; }
        }
        public Vector3 Position { get; set; }

        [Browsable(false)]
        public Quaternion Orientation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        public float Scale { get; set; }

        public Transform3DComponent()
        {
            Position = Vector3.Zero;
            // Zero yaw, pitch and roll give the identity rotation.
            Orientation = Quaternion.RotationYawPitchRoll(0, 0, 0);
            Scale = 1;
        }

        public Transform3DComponent(Vector3 position, Quaternion rotation, float scale)
        {
            this.Position = position;
            this.Orientation = rotation;
            this.Scale = scale;
        }

        /// <summary>
        /// On cleanup only Position returns to zero; Orientation, Scale and ParentTransform keep
        /// their previous values.
        /// </summary>
        public override void CleanUp()
        {
            Position = Vector3.Zero;
        }

        [Browsable(false)]
        public Matrix WorldMatrix
        {
            get
            {
                // Multiplied left to right, a point is scaled, then rotated, then moved. For
                // example, Scale 2 with no rotation and Position (1,0,0) maps (1,0,0) to (3,0,0).
                return Matrix.Scaling(Scale) * Matrix.RotationQuaternion(Orientation) * Matrix.Translation(Position);
            }
        }
    }
}
