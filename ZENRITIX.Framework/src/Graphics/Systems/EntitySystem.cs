/*
 * Base of the world's systems. A system wants the entities that carry all of its component types;
 * the world offers it each entity whose components changed, and Process hands the wanted ones to
 * ProcessEntities.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace ZENRITIX.Framework.Graphics.Systems
{
    public abstract class EntitySystem
    {
        private readonly BigInteger aspect;
        private IDictionary<int, Entity> actives;

        protected EntitySystem(params ComponentType[] requiredTypes)
        {
            aspect = requiredTypes.Aggregate(BigInteger.Zero, (bits, type) => bits | type.Bit);
        }

        public EntityWorld EntityWorld { get; internal set; }

        /// <summary>
        /// The entities this system holds, by id.
        /// </summary>
        public IDictionary<int, Entity> ActiveEntities
        {
            get
            {
                if (actives == null)
                {
                    actives = EntityWorld != null && EntityWorld.IsSortedEntities ? (IDictionary<int, Entity>)new SortedDictionary<int, Entity>() : new Dictionary<int, Entity>();
                }

                return actives;
            }
        }

        public virtual void OnAdded(Entity entity)
        {
        }

        public virtual void OnRemoved(Entity entity)
        {
        }

        public virtual void Process()
        {
            ProcessEntities(ActiveEntities);
        }

        protected virtual void ProcessEntities(IDictionary<int, Entity> entities)
        {
        }

        internal void OnChange(Entity entity)
        {
            bool wanted = (entity.ComponentBits & aspect) == aspect && entity.ComponentBits != BigInteger.Zero;
            bool held = ActiveEntities.ContainsKey(entity.Id);

            if (wanted && !held)
            {
                ActiveEntities.Add(entity.Id, entity);
                OnAdded(entity);
            }
            else if (!wanted && held)
            {
                ActiveEntities.Remove(entity.Id);
                OnRemoved(entity);
            }
        }
    }
}
