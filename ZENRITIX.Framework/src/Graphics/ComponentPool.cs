/*
 * Keeps released ComponentPoolable instances of one class for reuse, sized by the class's
 * ComponentPoolAttribute: InitialSize instances are made up front, ResizeSize more whenever it runs
 * dry (or one at a time when it is not resizable), and a lock guards it when IsSupportMultiThread
 * is set.
 */
using System;
using System.Collections.Generic;

namespace ZENRITIX.Framework.Graphics
{
    internal sealed class ComponentPool
    {
        private readonly Type componentType;
        private readonly ComponentPoolAttribute settings;
        private readonly Stack<ComponentPoolable> items = new Stack<ComponentPoolable>();
        private int nextPoolId;

        public ComponentPool(Type componentType, ComponentPoolAttribute settings)
        {
            this.componentType = componentType;
            this.settings = settings;
            Fill(settings.InitialSize);
        }

        public int Count { get { return items.Count; } }

        public ComponentPoolable Get()
        {
            if (settings.IsSupportMultiThread)
            {
                lock (items)
                {
                    return Take();
                }
            }

            return Take();
        }

        public void Return(ComponentPoolable component)
        {
            component.CleanUp();

            if (settings.IsSupportMultiThread)
            {
                lock (items)
                {
                    items.Push(component);
                }
            }
            else
            {
                items.Push(component);
            }
        }

        private ComponentPoolable Take()
        {
            if (items.Count == 0)
            {
                Fill(settings.IsResizable ? Math.Max(1, settings.ResizeSize) : 1);
            }

            ComponentPoolable component = items.Pop();
            component.Initialize();
            return component;
        }

        private void Fill(int count)
        {
            for (int i = 0; i < count; i++)
            {
                ComponentPoolable component = (ComponentPoolable)Activator.CreateInstance(componentType);
                component.PoolId = nextPoolId++;
                items.Push(component);
            }
        }
    }
}
