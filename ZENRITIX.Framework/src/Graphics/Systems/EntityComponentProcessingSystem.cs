/*
 * Systems that process each of their entities with the components they select, one, two or three
 * types. ProcessEntities calls Process(entity, components...) for every entity held.
 */
using System.Collections.Generic;
using ZENRITIX.Framework.Graphics.Interface;

namespace ZENRITIX.Framework.Graphics.Systems
{
    public abstract class EntityComponentProcessingSystem<T1> : EntitySystem
        where T1 : IComponent
    {
        protected EntityComponentProcessingSystem()
            : base(ComponentType<T1>.CType)
        {
        }

        public abstract void Process(Entity entity, T1 component1);

        protected override void ProcessEntities(IDictionary<int, Entity> entities)
        {
            foreach (Entity entity in entities.Values)
            {
                Process(entity, entity.GetComponent<T1>());
            }
        }
    }

    public abstract class EntityComponentProcessingSystem<T1, T2> : EntitySystem
        where T1 : IComponent
        where T2 : IComponent
    {
        protected EntityComponentProcessingSystem()
            : base(ComponentType<T1>.CType, ComponentType<T2>.CType)
        {
        }

        public abstract void Process(Entity entity, T1 component1, T2 component2);

        protected override void ProcessEntities(IDictionary<int, Entity> entities)
        {
            foreach (Entity entity in entities.Values)
            {
                Process(entity, entity.GetComponent<T1>(), entity.GetComponent<T2>());
            }
        }
    }

    public abstract class EntityComponentProcessingSystem<T1, T2, T3> : EntitySystem
        where T1 : IComponent
        where T2 : IComponent
        where T3 : IComponent
    {
        protected EntityComponentProcessingSystem()
            : base(ComponentType<T1>.CType, ComponentType<T2>.CType, ComponentType<T3>.CType)
        {
        }

        public abstract void Process(Entity entity, T1 component1, T2 component2, T3 component3);

        protected override void ProcessEntities(IDictionary<int, Entity> entities)
        {
            foreach (Entity entity in entities.Values)
            {
                Process(entity, entity.GetComponent<T1>(), entity.GetComponent<T2>(), entity.GetComponent<T3>());
            }
        }
    }
}
