using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Milabex.WPF.Services;

namespace Milabex.WPF.Bootstrap
{
    /// <summary>
    /// Finds the <see cref="IModule"/> types in the assemblies of a folder, creates and initializes them,
    /// and loads them when the application starts.
    /// </summary>
    public class ModuleLoader
    {
        private readonly List<IModule> modules = new List<IModule>();

        /// <summary>
        /// Creates every public, non-abstract <see cref="IModule"/> type found in the *.dll and *.exe files of the folder
        /// (and of its subfolders when <paramref name="recursive"/> is set) and calls its Initialize().
        /// Files that are no .NET assembly are skipped.
        /// </summary>
        public void LoadModulesFromDirectory(string directory, bool recursive)
        {
            var option = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            var files = Directory.GetFiles(directory, "*.dll", option).Concat(Directory.GetFiles(directory, "*.exe", option));

            foreach (var file in files.OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.LoadFrom(file);
                }
                catch (Exception e) when (e is BadImageFormatException || e is FileLoadException)
                {
                    continue;
                }

                foreach (var type in GetLoadableTypes(assembly))
                {
                    if (!type.IsPublic || !type.IsClass || type.IsAbstract || !typeof(IModule).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
                        continue;
                    if (modules.Any(m => m.GetType() == type))
                        continue;

                    var module = (IModule)Activator.CreateInstance(type);
                    module.Initialize();
                    modules.Add(module);
                }
            }
        }

        /// <summary>
        /// Calls Load() of each module, on the UI thread when a dispatcher is registered.
        /// </summary>
        public void Startup()
        {
            foreach (var module in modules)
                RunOnUIThread(module.Load);
        }

        private static void RunOnUIThread(Action action)
        {
            var dispatcher = ServiceManager.GetService<System.Windows.Threading.Dispatcher>();
            if (dispatcher != null && !dispatcher.CheckAccess())
                dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, action);
            else
                action();
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
            catch (Exception)
            {
                return Enumerable.Empty<Type>();
            }
        }
    }
}
