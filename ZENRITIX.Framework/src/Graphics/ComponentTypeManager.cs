/*
 * Registry of the ComponentType of each component class, so that every use of a class shares one
 * Id and one bit.
 */
using System;
using System.Collections.Generic;
using ZENRITIX.Framework.Graphics.Interface;

namespace ZENRITIX.Framework.Graphics
{
    public static class ComponentTypeManager
    {
        private static readonly Dictionary<Type, ComponentType> componentTypes = new Dictionary<Type, ComponentType>();

        /// <summary>
        /// The registered type of T, or null when T has none yet.
        /// </summary>
        public static ComponentType GetTypeFor<T>() where T : IComponent
        {
            lock (componentTypes)
            {
                ComponentType componentType;
                componentTypes.TryGetValue(typeof(T), out componentType);
                return componentType;
            }
        }

        public static void SetTypeFor<T>(ComponentType componentType) where T : IComponent
        {
            lock (componentTypes)
            {
                componentTypes[typeof(T)] = componentType;
            }
        }
    }
}
