/*
 * Marker attribute with no data, allowed once on a method and not inherited.
 */
using System;

namespace ZENRITIX.Framework.Graphics
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public sealed class ComponentCreateAttribute : Attribute
    {
        public ComponentCreateAttribute()
        {
        }
    }
}
