/*
 * Finds entities by a unique tag, such as EntityTags.ActiveCamera.
 */
using System.Collections.Generic;

namespace ZENRITIX.Framework.Graphics
{
    public sealed class TagManager
    {
        private readonly Dictionary<string, Entity> entitiesByTag = new Dictionary<string, Entity>();

        internal TagManager()
        {
        }

        /// <summary>
        /// The entity registered under the tag, or null.
        /// </summary>
        public Entity GetEntity(string tag)
        {
            Entity entity;
            entitiesByTag.TryGetValue(tag, out entity);
            return entity;
        }

        /// <summary>
        /// A later entity registered under the same tag takes it over.
        /// </summary>
        internal void Register(string tag, Entity entity)
        {
            entitiesByTag[tag] = entity;
        }

        internal void Unregister(string tag)
        {
            entitiesByTag.Remove(tag);
        }
    }
}
