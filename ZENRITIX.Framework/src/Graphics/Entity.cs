/*
 * One object of the scene: an id, an optional tag and the components it carries. Adding or
 * removing a component tells the world, which hands the entity to the systems that now want it
 * (or no longer) at the start of its next Update or Draw.
 */
using System.Numerics;
using ZENRITIX.Framework.Graphics.Interface;

namespace ZENRITIX.Framework.Graphics
{
    public sealed class Entity
    {
        private readonly EntityWorld entityWorld;
        private string tag;

        internal Entity(EntityWorld entityWorld, int id)
        {
            this.entityWorld = entityWorld;
            Id = id;
        }

        public int Id { get; private set; }

        /// <summary>
        /// Bits of the component types this entity carries (see ComponentType.Bit).
        /// </summary>
        internal BigInteger ComponentBits { get; set; }

        /// <summary>
        /// Setting a tag registers the entity under it with the world's TagManager; null unregisters it.
        /// </summary>
        public string Tag
        {
            get { return tag; }
            set
            {
                if (tag != null && entityWorld.TagManager.GetEntity(tag) == this)
                {
                    entityWorld.TagManager.Unregister(tag);
                }

                tag = value;

                if (tag != null)
                {
                    entityWorld.TagManager.Register(tag, this);
                }
            }
        }

        public Transform3DComponent Transform
        {
            get { return GetComponent<Transform3DComponent>(); }
        }

        public T AddComponent<T>(T component) where T : IComponent
        {
            entityWorld.EntityManager.AddComponent(this, component, ComponentType<T>.CType);
            return component;
        }

        public T GetComponent<T>() where T : IComponent
        {
            return (T)entityWorld.EntityManager.GetComponent(this, ComponentType<T>.CType);
        }
    }
}
