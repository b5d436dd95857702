/*
 * Compiles a script package into an in-memory assembly with Roslyn and runs it. C# files become
 * syntax trees and XAML files become embedded resources. References come from the runtime and
 * program assemblies, plus DLLs stored in the package. After a successful emit, the assembly is
 * loaded from bytes, and the first type implementing IScriptPackage that can be created and
 * installed is returned. Compilation failures and exceptions are shown through the window manager
 * service and give null. The constructor hooks AssemblyResolve so that package DLLs loaded from
 * bytes can be found by full name.
 */
using ZENRITIX.Core.Controls;
using ZENRITIX.Core.Graphics;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.WPF;
using ZENRITIX.Framework;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;

namespace ZENRITIX.Core.Scripting
{
    public class PackageScriptEngine
    {
        private IApplicationHost applicationHost;
        /// <summary>
        /// Keyed by assembly full name. It is filled while CreateEmbeddedReferences is enumerated
        /// and read by the resolve handler.
        /// </summary>
        private Dictionary<string, Assembly> loadedAssemblies = new Dictionary<string, Assembly>();

        public PackageScriptEngine(IApplicationHost applicationHost)
        {
            this.applicationHost = applicationHost;
            // Each engine adds its own handler to the AppDomain, so package DLLs can be resolved
            // when the compiled script asks for them.
            AppDomain.CurrentDomain.AssemblyResolve +=CurrentDomain_AssemblyResolve;
        }

        /// <summary>
        /// Returns the matching package assembly, or null so the runtime goes on with its other
        /// resolution steps.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (loadedAssemblies.ContainsKey(args.Name))
            {
                return loadedAssemblies[args.Name];
            }
            return null;
        }

        public IScriptPackage ExecutePackage(InternalScriptPackage package)
        {
            ResourceDescription[] resourceDescriptions = CreateXAMLResources(package);

            List<SyntaxTree> syntaxTrees = CreateSyntaxTrees(package);
            List<MetadataReference> references = CreateCoreReferences(package);
            // AddRange enumerates the lazy iterator here, so embedded assemblies are loaded and
            // registered before the emit and before the compiled assembly is loaded.
            references.AddRange(CreateEmbeddedReferences(package));

            // For example, an AssemblyName of "Tools" gives "Tools.dll".
            string assemblyName = string.Format("{0}.dll", package.AssemblyName);
            // Overflow checking makes integer overflow in scripts throw OverflowException at run
            // time.
            CSharpCompilationOptions options = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary)
                .WithOverflowChecks(true)
                .WithOptimizationLevel(OptimizationLevel.Release)
                .WithUsings("System");

            CSharpCompilation compilation = CSharpCompilation.Create(assemblyName, syntaxTrees, references, options);
            MemoryStream ms = new MemoryStream();
            // Emits into memory with no PDB and attaches the XAML resources.
            var result = compilation.Emit(ms, (Stream)null, null, null, resourceDescriptions);

            if (result.Success)
            {
                try
                {
                    // Load the compiled assembly and execute the package.
                    Assembly assembly = Assembly.Load(ms.ToArray());
                    // The assembly is loaded from bytes, so it has no file on disk. Any exception
                    // while loading or installing it is shown, and null is returned.
                    return ExecutePackageAssembly(assembly);
                }
                catch (Exception ex)
                {
                    ServiceManager.GetService<IWindowManagerService>().ShowException(ex, true);
                }
            }
            else
            {
                string diagnostics = DiagnosticsHelper.GetDiagnosticsMessage(result);
                ServiceManager.GetService<IWindowManagerService>().ShowWarning(string.Format("Compilation failed.\r\n{0}", diagnostics));
            }
            return null;
        }

        private IScriptPackage ExecutePackageAssembly(Assembly assembly)
        {
            // GetTypes can throw when some types fail to load; ExecutePackage catches and shows
            // that exception.
            Type[] types = assembly.GetTypes();
            Type pkgType = typeof(IScriptPackage);
            foreach (Type t in types)
            {
                // Types are tried in order. A type that cannot be created or installed, such as an
                // abstract one, is reported, and the next type is tried.
                if (pkgType.IsAssignableFrom(t))
                {
                    try
                    {
                        // Needs a public parameterless constructor.
                        IScriptPackage pkg = (IScriptPackage)Activator.CreateInstance(t);
                        pkg.Install(applicationHost);
                        return pkg;
                    }
                    catch (Exception ex)
                    {
                        ServiceManager.GetService<IWindowManagerService>().ShowException("Package Error", ex);
                    }
                }
            }
            return null;
        }

        private List<SyntaxTree> CreateSyntaxTrees(InternalScriptPackage package)
        {
            List<SyntaxTree> syntaxTreeList = new List<SyntaxTree>();
            foreach (ScriptFile scriptFile in package.ScriptFiles)
            {
                // Only add C# files.
                if (scriptFile.FileType == ScriptFileType.CSharp && scriptFile.Text != null)
                {
                    var syntaxTree = CSharpSyntaxTree.ParseText(scriptFile.Text);
                    syntaxTreeList.Add(syntaxTree);
                }
            }
            return syntaxTreeList;
        }

        private ResourceDescription[] CreateXAMLResources(InternalScriptPackage package) {

            var resourceDescriptions = new List<ResourceDescription>();           
            foreach (ScriptFile scriptFile in package.ScriptFiles)
            {
                // Only add XAML files.
                if (scriptFile.FileType == ScriptFileType.XAML && scriptFile.Text != null)
                {
                    resourceDescriptions.Add(new ResourceDescription(scriptFile.Uri.OriginalString.ToUpper(), () =>
                    {
                        return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(scriptFile.Text));
                    }, true));
                }
            }
            return resourceDescriptions.ToArray();
        }

        public List<MetadataReference> CreateCoreReferences(InternalScriptPackage package)
        {
            // References the core library, the program assemblies beside the executable, and the
            // WPF, data and LINQ assemblies.
            return new List<MetadataReference>()
            {
                MetadataReference.CreateFromFile(typeof(object).Assembly.Location),
                MetadataReference.CreateFromFile(ProgramFile("ZENRITIX.Core.dll")),
                MetadataReference.CreateFromFile(ProgramFile("ZENRITIX.Framework.dll")),
                MetadataReference.CreateFromFile(ProgramFile("Milabex.Devices.dll")),
                MetadataReference.CreateFromFile(ProgramFile("OxyPlot.dll")),
                MetadataReference.CreateFromFile(ProgramFile("OxyPlot.Wpf.dll")),
                MetadataReference.CreateFromFile(typeof(System.Windows.Point).Assembly.Location),
                MetadataReference.CreateFromFile(typeof(System.Data.DataTable).Assembly.Location),
                MetadataReference.CreateFromFile(typeof(System.Windows.Input.Cursors).Assembly.Location),
                MetadataReference.CreateFromFile(typeof(System.Linq.Enumerable).Assembly.Location),
                MetadataReference.CreateFromFile(typeof(System.Windows.Input.ICommand).Assembly.Location),                
            };
        }

        /// <summary>
        /// The assemblies that scripts reference lie beside the program, whatever the current directory.
        /// </summary>
        private static string ProgramFile(string fileName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }

        /// <summary>
        /// A lazy iterator: each reference is read from the package file, loaded into the AppDomain
        /// and registered by full name before its metadata is yielded. Dictionary.Add throws when a
        /// full name is already present, as with two copies of one DLL or a second ExecutePackage
        /// on the same engine.
        /// </summary>
        public IEnumerable<MetadataReference> CreateEmbeddedReferences(InternalScriptPackage package)
        {
            foreach (ScriptFile sf in package.ScriptFiles)
            {
                // Only embedded references.
                if (sf.FileType == ScriptFileType.Reference)
                {
                    byte[] data = package.GetAssemblyData(sf);
                    MemoryStream ms = new MemoryStream(data);
                    Assembly assembly = Assembly.Load(data);
                    loadedAssemblies.Add(assembly.FullName, assembly);
                    yield return MetadataReference.CreateFromStream(ms);
                }
            }
        }


    }

}
