/*
 * Typed shortcut for reading one component type from entities. The constructor caches the world's
 * EntityManager and the ComponentType registered for T. Get passes both to
 * EntityManager.GetComponent and casts the result to T.
 */
using System;
using ZENRITIX.Framework.Graphics.Interface;

namespace ZENRITIX.Framework.Graphics
{
    /// <summary>
    /// Use to quickly access components of an entity.
    /// </summary>
    /// <typeparam name="T">Component type this mapper should support.</typeparam>
    [Obsolete("This ComponetMapper and the GetComponent method of the Entity have the same performance cost now, prefer using the GetComponent<> method from Entity", false)]
    public sealed class ComponentMapper<T>
        where T : IComponent
    {
        private readonly EntityManager entityManager;
        private readonly ComponentType componentType;

        public ComponentMapper(EntityWorld entityWorld)
        {
            entityManager = entityWorld.EntityManager;

            // Looked up once here, so Get does no type lookup per call.
            componentType = ComponentTypeManager.GetTypeFor<T>();
        }

        /// <summary>
        /// The argument's value is ignored; only its static type TK chooses the mapper, and each
        /// call builds a new one.
        /// </summary>
        public static ComponentMapper<TK> GetComponentMapperFor<TK>(TK type, EntityWorld entityWorld)
            where TK : IComponent
        {
            return new ComponentMapper<TK>(entityWorld);
        }

        /// <summary>
        /// Fetch the component of the specified entity.
        /// </summary>
        /// <param name="entity">Entity to fetch component from.</param>
        /// <returns>Component from entity.</returns>
        public T Get(Entity entity)
        {
            // Returns whatever EntityManager stores for this entity under the cached component
            // type, cast to T.
            return (T)entityManager.GetComponent(entity, componentType);
        }
    }
}
