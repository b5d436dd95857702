/*
 * Turns the entity's transform by a fixed yaw, pitch and roll on every Execute. The spin rate is
 * therefore per call, not per second.
 */
using System;
using ZENRITIX.Framework.Graphics.Interface;

namespace ZENRITIX.Framework.Graphics
{
    public class SpinBehavior : Behavior
    {
        private static readonly Random r = new Random();

        private Vector3 velocity;

        public SpinBehavior(Vector3 velocity)
        {
            this.velocity = velocity;
        }

        public override void Initialize(Entity entiy)
        {
        }

        public override void Execute(Entity entity)
        {
            Transform3DComponent transform = entity.GetComponent<Transform3DComponent>();
            // velocity.Y is yaw, X is pitch and Z is roll, in radians per call, composed onto the
            // current orientation. With (0, 0.01, 0), each call adds 0.01 radians of yaw.
            Quaternion rotation = Quaternion.RotationYawPitchRoll(velocity.Y, velocity.X, velocity.Z);
            transform.Orientation = transform.Orientation * rotation;
        }
    }
}
