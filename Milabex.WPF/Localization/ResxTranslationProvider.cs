using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Milabex.WPF.Localization
{
    /// <summary>
    /// Translates from the string tables "*.Resources.language" that the loaded assemblies embed
    /// (e.g. ZENRITIX.CoreModules.Resources.language in ZENRITIX.CoreModules).
    /// Assemblies loaded later (modules) are searched as soon as they are loaded.
    /// </summary>
    public class ResxTranslationProvider : ITranslationProvider
    {
        public const string AssemblySeparator = "::";
        private const string ResourceSuffix = ".Resources.language.resources";

        private readonly object sync = new object();
        private readonly HashSet<Assembly> searched = new HashSet<Assembly>();
        private readonly List<KeyValuePair<string, ResourceManager>> resourceSets = new List<KeyValuePair<string, ResourceManager>>();

        public string Translate(string key, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(key))
                return null;

            string assemblyName = null;
            int separator = key.IndexOf(AssemblySeparator, StringComparison.Ordinal);
            if (separator >= 0)
            {
                assemblyName = key.Substring(0, separator);
                key = key.Substring(separator + AssemblySeparator.Length);
            }

            foreach (var set in GetResourceSets())
            {
                if (assemblyName != null && !string.Equals(set.Key, assemblyName, StringComparison.OrdinalIgnoreCase))
                    continue;
                string text = set.Value.GetString(key, culture);
                if (text != null)
                    return text;
            }
            return null;
        }

        private List<KeyValuePair<string, ResourceManager>> GetResourceSets()
        {
            lock (sync)
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (!searched.Add(assembly) || assembly.IsDynamic)
                        continue;

                    string[] names;
                    try
                    {
                        names = assembly.GetManifestResourceNames();
                    }
                    catch (NotSupportedException)
                    {
                        continue;
                    }

                    foreach (var name in names.Where(n => n.EndsWith(ResourceSuffix, StringComparison.Ordinal)))
                    {
                        string baseName = name.Substring(0, name.Length - ".resources".Length);
                        resourceSets.Add(new KeyValuePair<string, ResourceManager>(assembly.GetName().Name, new ResourceManager(baseName, assembly)));
                    }
                }
                return resourceSets.ToList();
            }
        }
    }
}
