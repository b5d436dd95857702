/*
 * Tags a class with a template name. Several tags may sit on one class, so a class can be known
 * under several names.
 */
using System;

namespace ZENRITIX.Framework.Graphics
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public sealed class EntityTemplateAttribute : Attribute
    {
        public EntityTemplateAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
