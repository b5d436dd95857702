using System.Collections.Generic;
using System.Threading;
using Xunit;
using ZENRITIX.Framework.Graphics;
using ZENRITIX.Framework.Graphics.Systems;
using ZENRITIX.Framework.Systems;

namespace ZENRITIX.Framework.Tests
{
    public class SceneTests
    {
        // The update systems SceneManager sets (its draw systems need Direct3D).
        private static EntityWorld CreateScene()
        {
            EntityWorld scene = new EntityWorld(false, false, false);
            scene.SystemManager.SetSystem(new PhysicsProcessingSystem(), GameLoopType.Update, 0, ExecutionType.Synchronous);
            scene.SystemManager.SetSystem(new BehaviorProcessingSystem(), GameLoopType.Update, 0, ExecutionType.Synchronous);
            scene.InitializeAll(false);
            return scene;
        }

        [Fact]
        public void Scene_update_lets_a_rigid_body_fall_and_runs_its_behaviours()
        {
            EntityWorld scene = CreateScene();
            Entity box = scene.CreateEntity();
            box.AddComponent(new Transform3DComponent(new Vector3(0, 10, 0), Quaternion.Identity, 1));
            box.AddComponent(new RigidBodyComponent());
            Entity spinner = scene.CreateEntity();
            spinner.AddComponent(new Transform3DComponent());
            BehaviorHostComponent behaviors = new BehaviorHostComponent();
            behaviors.Behaviors.Add(new SpinBehavior(new Vector3(0, 0.5f, 0)));
            spinner.AddComponent(behaviors);

            scene.Update(0);
            Thread.Sleep(50);
            scene.Update(0);

            Assert.True(box.Transform.Position.Y < 10);
            Quaternion expected = Quaternion.RotationYawPitchRoll(0.5f, 0, 0) * Quaternion.RotationYawPitchRoll(0.5f, 0, 0);
            Assert.Equal(expected.Y, spinner.Transform.Orientation.Y, 3);
        }

        [Fact]
        public void Deleted_entity_leaves_the_physics_world()
        {
            EntityWorld scene = CreateScene();
            Entity box = scene.CreateEntity();
            box.AddComponent(new Transform3DComponent(new Vector3(0, 10, 0), Quaternion.Identity, 1));
            RigidBodyComponent rigidBody = box.AddComponent(new RigidBodyComponent());
            scene.Update(0);

            scene.DeleteEntity(box);
            scene.Update(0);
            float y = rigidBody.RigidBody.Position.Y;
            Thread.Sleep(50);
            scene.Update(0);

            Assert.Equal(y, rigidBody.RigidBody.Position.Y);
        }

        private class CountingSystem : EntityComponentProcessingSystem<Transform3DComponent, MeshHostComponent>
        {
            public readonly List<int> Processed = new List<int>();
            public readonly List<int> Removed = new List<int>();

            public override void Process(Entity entity, Transform3DComponent transform, MeshHostComponent mesh)
            {
                Processed.Add(entity.Id);
            }

            public override void OnRemoved(Entity entity)
            {
                Removed.Add(entity.Id);
            }
        }

        [Fact]
        public void Systems_get_only_entities_with_all_their_components_until_deleted()
        {
            EntityWorld scene = new EntityWorld(false, false, false);
            CountingSystem system = scene.SystemManager.SetSystem(new CountingSystem(), GameLoopType.Draw, 0, ExecutionType.Synchronous);
            Entity both = scene.CreateEntity();
            both.AddComponent(new Transform3DComponent());
            both.AddComponent(new MeshHostComponent());
            both.Tag = EntityTags.ActiveCamera;
            Entity transformOnly = scene.CreateEntity();
            transformOnly.AddComponent(new Transform3DComponent());

            scene.Update(0);
            Assert.Empty(system.Processed);
            scene.Draw();
            Assert.Equal(new[] { both.Id }, system.Processed);
            Assert.Same(both, scene.TagManager.GetEntity(EntityTags.ActiveCamera));

            scene.DeleteEntity(both);
            scene.Draw();
            Assert.Equal(new[] { both.Id }, system.Processed);
            Assert.Equal(new[] { both.Id }, system.Removed);
            Assert.Null(scene.TagManager.GetEntity(EntityTags.ActiveCamera));
            Assert.Null(scene.EntityManager.GetComponent(both, ComponentTypeManager.GetTypeFor<MeshHostComponent>()));
        }
    }
}
