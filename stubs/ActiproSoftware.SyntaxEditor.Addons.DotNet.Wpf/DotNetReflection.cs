// Stand-in for Actipro's .NET reflection model (.NET languages add-on): a project assembly keeps the
// assemblies that its code refers to; the repository is where reflection data would be cached.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ActiproSoftware.Text.Languages.DotNet.Reflection
{
    /// <summary>The assembly that a language's documents make up, with its references.</summary>
    public interface IProjectAssembly
    {
        IAssemblyReferenceCollection AssemblyReferences { get; }
    }

    public interface IAssemblyReferenceCollection : IEnumerable<AssemblyName>
    {
        /// <summary>Adds the core library (mscorlib).</summary>
        void AddMsCorLib();

        /// <summary>Adds an assembly by name; a name that can't be loaded is kept unresolved.</summary>
        void Add(string assemblyName);

        void Add(Assembly assembly);
    }

    public interface IAssemblyRepository
    {
        /// <summary>Removes cached data that is no longer needed.</summary>
        void PruneCache();
    }

    /// <summary>The repository that languages use, set by the application.</summary>
    public static class AmbientAssemblyRepositoryProvider
    {
        public static IAssemblyRepository Repository { get; set; }
    }
}

namespace ActiproSoftware.Text.Languages.DotNet.Reflection.Implementation
{
    using ActiproSoftware.Text.Languages.DotNet.Reflection;

    /// <summary>
    /// A repository that caches in a folder. This stand-in reads references through .NET reflection and
    /// writes no cache files, so there is nothing to prune.
    /// </summary>
    public class FileBasedAssemblyRepository : IAssemblyRepository
    {
        private readonly string cachePath;

        public FileBasedAssemblyRepository(string cachePath)
        {
            this.cachePath = cachePath ?? throw new ArgumentNullException(nameof(cachePath));
        }

        public void PruneCache()
        {
        }
    }

    /// <summary>A project assembly whose references are loaded through .NET reflection.</summary>
    public class ProjectAssembly : IProjectAssembly
    {
        public IAssemblyReferenceCollection AssemblyReferences { get; } = new AssemblyReferenceCollection();

        private class AssemblyReferenceCollection : IAssemblyReferenceCollection
        {
            private readonly List<AssemblyName> names = new List<AssemblyName>();
            private readonly object sync = new object();

            public void AddMsCorLib()
            {
                Add(typeof(object).Assembly);
            }

            public void Add(string assemblyName)
            {
                if (string.IsNullOrEmpty(assemblyName))
                    throw new ArgumentNullException(nameof(assemblyName));
                Assembly loaded = AppDomain.CurrentDomain.GetAssemblies()
                    .FirstOrDefault(a => string.Equals(a.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase));
                if (loaded == null)
                {
                    try
                    {
                        loaded = Assembly.Load(assemblyName);
                    }
                    catch (IOException)
                    {
                    }
                    catch (BadImageFormatException)
                    {
                    }
                }
                AddName(loaded != null ? loaded.GetName() : new AssemblyName(assemblyName));
            }

            public void Add(Assembly assembly)
            {
                if (assembly == null)
                    throw new ArgumentNullException(nameof(assembly));
                AddName(assembly.GetName());
            }

            private void AddName(AssemblyName name)
            {
                lock (sync)
                {
                    names.RemoveAll(n => string.Equals(n.Name, name.Name, StringComparison.OrdinalIgnoreCase));
                    names.Add(name);
                }
            }

            public IEnumerator<AssemblyName> GetEnumerator()
            {
                lock (sync)
                    return names.ToList().GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
