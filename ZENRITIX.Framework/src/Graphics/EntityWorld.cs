/*
 * The scene: its entities (EntityManager), tags (TagManager) and systems (SystemManager).
 * Component changes and deletions are applied at the start of each Update and Draw, so systems
 * never see their entity lists change while they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZENRITIX.Framework.Graphics.Systems;

namespace ZENRITIX.Framework.Graphics
{
    public sealed class EntityWorld
    {
        private readonly List<Entity> changed = new List<Entity>();
        private readonly List<Entity> deleted = new List<Entity>();
        private readonly Dictionary<Type, ComponentPool> pools = new Dictionary<Type, ComponentPool>();

        /// <param name="isSortedEntities">Systems hand their entities to ProcessEntities in id order.</param>
        /// <param name="processAttributes">Makes a pool for each class carrying ComponentPoolAttribute.</param>
        /// <param name="initializeAll">Calls InitializeAll(processAttributes) at once.</param>
        public EntityWorld(bool isSortedEntities = false, bool processAttributes = true, bool initializeAll = false)
        {
            IsSortedEntities = isSortedEntities;
            EntityManager = new EntityManager(this);
            SystemManager = new SystemManager(this);
            TagManager = new TagManager();

            if (processAttributes)
            {
                foreach (KeyValuePair<Type, List<Attribute>> item in AttributesProcessor.Process(new List<Type> { typeof(ComponentPoolAttribute) }))
                {
                    if (typeof(ComponentPoolable).IsAssignableFrom(item.Key) && !item.Key.IsAbstract)
                    {
                        pools[item.Key] = new ComponentPool(item.Key, (ComponentPoolAttribute)item.Value[0]);
                    }
                }
            }

            if (initializeAll)
            {
                InitializeAll(processAttributes);
            }
        }

        public bool IsSortedEntities { get; private set; }
        public EntityManager EntityManager { get; private set; }
        public SystemManager SystemManager { get; private set; }
        public TagManager TagManager { get; private set; }

        /// <summary>
        /// With processAttributes, sets every EntitySystem class carrying EntitySystemAttribute (and a
        /// parameterless constructor) with the loop, layer and execution the attribute names.
        /// </summary>
        public void InitializeAll(bool processAttributes)
        {
            if (processAttributes)
            {
                foreach (KeyValuePair<Type, List<Attribute>> item in AttributesProcessor.Process(new List<Type> { typeof(EntitySystemAttribute) }))
                {
                    if (typeof(EntitySystem).IsAssignableFrom(item.Key) && !item.Key.IsAbstract && item.Key.GetConstructor(Type.EmptyTypes) != null)
                    {
                        foreach (EntitySystemAttribute attribute in item.Value)
                        {
                            SystemManager.SetSystem((EntitySystem)Activator.CreateInstance(item.Key), attribute.GameLoopType, attribute.Layer, attribute.ExecutionType);
                        }
                    }
                }
            }

            ApplyChanges();
        }

        public Entity CreateEntity()
        {
            return EntityManager.Create();
        }

        /// <summary>
        /// The entity leaves its systems, tag and the world at the start of the next Update or Draw.
        /// </summary>
        public void DeleteEntity(Entity entity)
        {
            if (!deleted.Contains(entity))
            {
                deleted.Add(entity);
            }
        }

        /// <summary>
        /// A component from the pool of T when T has one, else a new T.
        /// </summary>
        public T GetComponentFromPool<T>() where T : ComponentPoolable, new()
        {
            ComponentPool pool;
            if (pools.TryGetValue(typeof(T), out pool))
            {
                return (T)pool.Get();
            }

            return new T();
        }

        internal void ReturnComponentToPool(ComponentPoolable component)
        {
            ComponentPool pool;
            if (pools.TryGetValue(component.GetType(), out pool))
            {
                pool.Return(component);
            }
        }

        internal void RefreshEntity(Entity entity)
        {
            if (!changed.Contains(entity))
            {
                changed.Add(entity);
            }
        }

        public void Update(long elapsedTicks)
        {
            ApplyChanges();
            SystemManager.Run(GameLoopType.Update);
        }

        public void Draw()
        {
            ApplyChanges();
            SystemManager.Run(GameLoopType.Draw);
        }

        private void ApplyChanges()
        {
            foreach (Entity entity in changed.ToList())
            {
                SystemManager.Refresh(entity);
            }

            changed.Clear();

            foreach (Entity entity in deleted.ToList())
            {
                if (entity.Tag != null)
                {
                    entity.Tag = null;
                }

                EntityManager.Remove(entity);
                SystemManager.Refresh(entity);
            }

            deleted.Clear();
        }
    }
}
