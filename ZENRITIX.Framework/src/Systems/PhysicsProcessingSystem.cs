/*
 * Connects entities that have a rigid body and a transform to a BEPUphysics space with gravity of
 * -9.8 along Y. When an entity is added, its transform pose is copied into its body, the body
 * joins the space, and it is recorded by entity id. Each processing pass steps the space by the
 * wall-clock time elapsed since the previous step and then copies body poses back into transforms.
 * After that first copy, the physics side owns the pose. Removal and Clear both take bodies out of
 * the space, and the id map lets removal work after components are gone.
 */
using BEPUphysics;
using BEPUphysics.Entities.Prefabs;
using BEPUutilities;
using ZENRITIX.Framework.Graphics;
using ZENRITIX.Framework.Graphics.Systems;
using System;
using System.Collections.Generic;
using System.Linq;
using BT = BEPUphysics.BroadPhaseEntries;

namespace ZENRITIX.Framework.Systems
{
    public class PhysicsProcessingSystem : EntityComponentProcessingSystem<RigidBodyComponent, Transform3DComponent>
    {
        private Space physicsWorld;
        private DateTime lastStepDateTime;
        /// <summary>
        /// Maps entity id to the body added for it; a second add with the same id overwrites the
        /// entry.
        /// </summary>
        private readonly Dictionary<int, BEPUphysics.Entities.Entity> bodies = new Dictionary<int, BEPUphysics.Entities.Entity>();

        public PhysicsProcessingSystem()
        {
            physicsWorld = new Space();
            physicsWorld.ForceUpdater.Gravity = new BEPUutilities.Vector3(0, -9.8f, 0);
            lastStepDateTime = DateTime.Now;
        }

        public override void OnAdded(Entity entity)
        {
            base.OnAdded(entity);

            RigidBodyComponent rigidBodyComponent = entity.GetComponent<RigidBodyComponent>();
            Transform3DComponent transformComponent = entity.GetComponent<Transform3DComponent>();
           
            // Position and orientation are copied component by component because the framework's
            // vector and quaternion types differ from BEPU's.
            rigidBodyComponent.RigidBody.Position = new BEPUutilities.Vector3(transformComponent.Position.X, transformComponent.Position.Y, transformComponent.Position.Z);
            rigidBodyComponent.RigidBody.Orientation = new BEPUutilities.Quaternion(transformComponent.Orientation.X, transformComponent.Orientation.Y, transformComponent.Orientation.Z, transformComponent.Orientation.W);

            physicsWorld.Add(rigidBodyComponent.RigidBody);
            bodies[entity.Id] = rigidBodyComponent.RigidBody;
        }

        public override void OnRemoved(Entity entity)
        {
            // The entity's components are already gone here, so its body is looked up by id.
            BEPUphysics.Entities.Entity rigidBody;
            if (bodies.TryGetValue(entity.Id, out rigidBody))
            {
                bodies.Remove(entity.Id);
                // Clear removes bodies from the space but leaves this map filled, so the Contains
                // check skips bodies that are already out of the space.
                if (physicsWorld.Entities.Contains(rigidBody))
                    physicsWorld.Remove(rigidBody);
            }

            base.OnRemoved(entity);
        }

        public override void Process(Entity entity, RigidBodyComponent rigidBodyComponent, Transform3DComponent transformComponent)
        {
            // The copy goes one way, from body to transform, so transform edits made after OnAdded
            // are overwritten on the next pass.
            BEPUutilities.Vector3 position = rigidBodyComponent.RigidBody.Position;
            BEPUutilities.Quaternion orientation = rigidBodyComponent.RigidBody.Orientation;

            transformComponent.Position = new Graphics.Vector3(position.X, position.Y, position.Z);
            transformComponent.Orientation = new Graphics.Quaternion(orientation.X, orientation.Y, orientation.Z, orientation.W);
        }

        public override void Process()
        {
            DateTime now = DateTime.Now;
            // The first step measures from construction time. For example, 16 ms between passes
            // gives Update(0.016), so a long pause produces one large step.
            TimeSpan span = now - lastStepDateTime;

            physicsWorld.Update((float)span.TotalSeconds);
            lastStepDateTime = now;
            // The step runs before the base processing, so any per-entity work it triggers sees
            // the updated bodies.
            base.Process();
        }

        public void Clear()
        {
            // The list is a snapshot, because removing from the space while enumerating its live
            // collection would change that collection during the loop.
            foreach (var entity in physicsWorld.Entities.ToList())
            {
                physicsWorld.Remove(entity);
            }
        }
    }
}
