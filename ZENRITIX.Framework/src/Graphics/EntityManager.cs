/*
 * Creates entities and stores their components, one table per component type keyed by entity id.
 */
using System.Collections.Generic;
using System.Linq;
using ZENRITIX.Framework.Graphics.Interface;

namespace ZENRITIX.Framework.Graphics
{
    public sealed class EntityManager
    {
        private readonly EntityWorld entityWorld;
        private readonly Dictionary<int, Entity> activeEntities = new Dictionary<int, Entity>();
        private readonly Dictionary<int, Dictionary<int, IComponent>> componentsByType = new Dictionary<int, Dictionary<int, IComponent>>();
        private int nextEntityId;

        internal EntityManager(EntityWorld entityWorld)
        {
            this.entityWorld = entityWorld;
        }

        public IEnumerable<Entity> ActiveEntities { get { return activeEntities.Values; } }

        internal Entity Create()
        {
            Entity entity = new Entity(entityWorld, nextEntityId++);
            activeEntities.Add(entity.Id, entity);
            return entity;
        }

        /// <summary>
        /// A component of an already held type replaces the old one.
        /// </summary>
        internal void AddComponent(Entity entity, IComponent component, ComponentType componentType)
        {
            Dictionary<int, IComponent> components;
            if (!componentsByType.TryGetValue(componentType.Id, out components))
            {
                components = new Dictionary<int, IComponent>();
                componentsByType.Add(componentType.Id, components);
            }

            components[entity.Id] = component;
            entity.ComponentBits |= componentType.Bit;
            entityWorld.RefreshEntity(entity);
        }

        public IComponent GetComponent(Entity entity, ComponentType componentType)
        {
            Dictionary<int, IComponent> components;
            IComponent component;
            if (componentType != null && componentsByType.TryGetValue(componentType.Id, out components) && components.TryGetValue(entity.Id, out component))
            {
                return component;
            }

            return null;
        }

        public IEnumerable<IComponent> GetComponents(Entity entity)
        {
            foreach (Dictionary<int, IComponent> components in componentsByType.Values)
            {
                IComponent component;
                if (components.TryGetValue(entity.Id, out component))
                {
                    yield return component;
                }
            }
        }

        /// <summary>
        /// Drops the entity and all its components; pooled components go back to their pools.
        /// </summary>
        internal void Remove(Entity entity)
        {
            foreach (IComponent component in GetComponents(entity).ToList())
            {
                ComponentPoolable poolable = component as ComponentPoolable;
                if (poolable != null)
                {
                    entityWorld.ReturnComponentToPool(poolable);
                }
            }

            foreach (Dictionary<int, IComponent> components in componentsByType.Values)
            {
                components.Remove(entity.Id);
            }

            activeEntities.Remove(entity.Id);
            entity.ComponentBits = 0;
        }
    }
}
