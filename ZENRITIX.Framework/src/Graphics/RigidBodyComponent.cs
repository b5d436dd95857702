/*
 * Pooled component wrapping a BEPUphysics body. Each new instance gets a 1 x 1 x 1 box of mass 1
 * at the origin, which callers can replace through RigidBody.
 */
using BEPUphysics;
using BEPUphysics.BroadPhaseEntries.MobileCollidables;
using BEPUphysics.Entities.Prefabs;
using ZENRITIX.Framework.Graphics.Interface;
using BEPUutilities;

namespace ZENRITIX.Framework.Graphics
{
    [ComponentPool(InitialSize = 5, IsResizable = true, ResizeSize = 20, IsSupportMultiThread = false)]
    public class RigidBodyComponent : ComponentPoolable
    {
        public BEPUphysics.Entities.Entity RigidBody { get; set; }

        public RigidBodyComponent()
        {
            RigidBody = new Box(BEPUutilities.Vector3.Zero, 1.0f, 1.0f, 1.0f, 1.0f);
        }
    }
}
