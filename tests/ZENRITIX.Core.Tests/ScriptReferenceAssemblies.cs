using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace ZENRITIX.Core.Tests
{
    /// <summary>
    /// The script engine references assemblies that this test run lacks: Mono has no PresentationCore
    /// (WPF), and ZENRITIX.Framework (part 005) is not yet in the build. Small metadata-only stand-ins,
    /// compiled here with the same names, fill those places so the engine's own compile path runs.
    /// </summary>
    internal static class ScriptReferenceAssemblies
    {
        private static bool provided;

        public static void Provide()
        {
            if (provided) return;
            provided = true;
            string folder = AppDomain.CurrentDomain.BaseDirectory;

            if (!File.Exists(Path.Combine(folder, "ZENRITIX.Framework.dll")))
                Compile(Path.Combine(folder, "ZENRITIX.Framework.dll"), "");

            if (Type.GetType("Mono.Runtime") != null)
            {
                string presentationCore = Path.Combine(folder, "PresentationCore.dll");
                if (!File.Exists(presentationCore))
                    Compile(presentationCore,
                        "[assembly: System.Reflection.AssemblyVersion(\"4.0.0.0\")] namespace System.Windows.Input { public static class Cursors { } }");
                AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                    new AssemblyName(args.Name).Name == "PresentationCore" ? Assembly.LoadFrom(presentationCore) : null;
            }
        }

        private static void Compile(string path, string source)
        {
            var compilation = CSharpCompilation.Create(Path.GetFileNameWithoutExtension(path),
                new[] { CSharpSyntaxTree.ParseText(source) },
                new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location) },
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            var result = compilation.Emit(path);
            if (!result.Success)
                throw new InvalidOperationException(string.Join(Environment.NewLine, result.Diagnostics));
        }
    }
}
