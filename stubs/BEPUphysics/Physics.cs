/*
 * Stand-in for BEPUphysics (a physics engine, not rebuilt here): a Space holding bodies that fall
 * under its gravity when they have mass. No collisions and no rotation.
 */
using System.Collections.Generic;
using BEPUutilities;

namespace BEPUphysics
{
    public class ForceUpdater
    {
        public Vector3 Gravity { get; set; }
    }

    public class Space
    {
        private readonly List<Entities.Entity> entities = new List<Entities.Entity>();

        public ForceUpdater ForceUpdater { get; } = new ForceUpdater();

        public IList<Entities.Entity> Entities { get { return entities.AsReadOnly(); } }

        public void Add(Entities.Entity entity)
        {
            entities.Add(entity);
        }

        public void Remove(Entities.Entity entity)
        {
            entities.Remove(entity);
        }

        /// <summary>
        /// Advances every body with mass by dt seconds of free fall.
        /// </summary>
        public void Update(float dt)
        {
            foreach (Entities.Entity entity in entities)
            {
                if (entity.Mass > 0)
                {
                    entity.LinearVelocity = entity.LinearVelocity + ForceUpdater.Gravity * dt;
                    entity.Position = entity.Position + entity.LinearVelocity * dt;
                }
            }
        }
    }
}

namespace BEPUphysics.Entities
{
    public class Entity
    {
        public Vector3 Position { get; set; }
        public Quaternion Orientation { get; set; } = Quaternion.Identity;
        public Vector3 LinearVelocity { get; set; }
        public float Mass { get; set; }
    }
}

namespace BEPUphysics.Entities.Prefabs
{
    public class Box : Entity
    {
        public Box(Vector3 position, float width, float height, float length, float mass)
        {
            Position = position;
            Width = width;
            Height = height;
            Length = length;
            Mass = mass;
        }

        public float Width { get; set; }
        public float Height { get; set; }
        public float Length { get; set; }
    }
}

namespace BEPUphysics.BroadPhaseEntries.MobileCollidables
{
    internal static class NamespaceMarker
    {
    }
}
