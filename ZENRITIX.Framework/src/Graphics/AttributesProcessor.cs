/*
 * Scans assemblies by reflection and groups, for each type, the instances of the supported
 * attribute classes declared on that type. The result holds only types that have at least one such
 * attribute. Each type maps to its attributes in the order reflection returns them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ZENRITIX.Framework.Graphics
{
    public class AttributesProcessor
    {
        /// <summary>
        /// Default list to pass to Process. Matching compares exact attribute types, so only these
        /// four classes are recognised.
        /// </summary>
        public static readonly List<Type> SupportedAttributes = new List<Type>()
            {
                typeof(EntitySystemAttribute),
                typeof(EntityTemplateAttribute),
                typeof(ComponentPoolAttribute),
                typeof(ComponentCreateAttribute)
            };

        public static IDictionary<Type, List<Attribute>> Process(List<Type> supportedAttributes)
        {
            // Uses every assembly loaded in the current AppDomain at call time; assemblies loaded
            // afterwards are not scanned.
            return Process(supportedAttributes, AppDomain.CurrentDomain.GetAssemblies());
        }

        public static IDictionary<Type, List<Attribute>> Process(List<Type> supportedAttributes, IEnumerable<Assembly> assembliesToScan)
        {
            IDictionary<Type, List<Attribute>> mapping = new Dictionary<Type, List<Attribute>>();

            // A null assembly list returns an empty dictionary instead of throwing.
            if (assembliesToScan != null)
            {
                foreach (Assembly assembly in assembliesToScan)
                {
                    // GetTypes throws ReflectionTypeLoadException when an assembly has types that
                    // fail to load, and that stops the whole scan.
                    foreach (Type type in assembly.GetTypes())
                    {
                        // Passing false leaves out attributes inherited from base classes; only
                        // those declared on the type itself are read.
                        foreach (Object o in type.GetCustomAttributes(false))
                        {
                            if (supportedAttributes.Contains(o.GetType()))
                            {
                                // The list is created on the first match, which is why types
                                // without any supported attribute never appear as keys.
                                if (!mapping.ContainsKey(type))
                                {
                                    mapping[type] = new List<Attribute>();
                                }

                                mapping[type].Add((Attribute)o);
                            }
                        }
                    }
                }
            }

            return mapping;
        }
    }
}
