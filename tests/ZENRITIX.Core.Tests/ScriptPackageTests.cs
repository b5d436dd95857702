using System;
using System.IO;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Xunit;
using ZENRITIX.Core.Scripting;
using ZENRITIX.Core.Services;

namespace ZENRITIX.Core.Tests
{
    public class ScriptPackageTests : IDisposable
    {
        private const string PackageSource =
            "using ZENRITIX.Core.Scripting;\r\n" +
            "using ZENRITIX.Framework;\r\n" +
            "public class HelloPackage : IScriptPackage\r\n" +
            "{\r\n" +
            "    public void Install(IApplicationHost applicationHost) { }\r\n" +
            "}\r\n";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "cpk-" + Guid.NewGuid().ToString("N"));

        public ScriptPackageTests()
        {
            Directory.CreateDirectory(folder);
            ScriptReferenceAssemblies.Provide();
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private InternalScriptPackage CreateSavedPackage(string source)
        {
            var package = new InternalScriptPackage(Path.Combine(folder, "Hello.cpk"));
            var script = new ScriptFile(package, new Uri("/Scripts/HelloPackage.cs", UriKind.Relative), ScriptFileType.CSharp);
            package.AddNewScript(script);
            script.Text = source;
            package.Save();
            return package;
        }

        [Fact]
        public void PackageSavedLoadedAndBuiltFindsItsScriptPackage()
        {
            CreateSavedPackage(PackageSource);

            InternalScriptPackage loaded = PackageLoader.EnumeratePackages(folder).Single();

            ScriptFile script = loaded.ScriptFiles.Single();
            Assert.Equal(ScriptFileType.CSharp, script.FileType);
            Assert.Equal(PackageSource, script.Text);
            Assert.True(loaded.Build(null));
        }

        [Fact]
        public void XamlFileIsEmbeddedWithItsAccentedText()
        {
            const string xaml = "<TextBlock Text=\"Épaisseur résiduelle\" />";
            InternalScriptPackage package = CreateSavedPackage(PackageSource.Replace("{ }",
                "{ using (var r = new System.IO.StreamReader(GetType().Assembly.GetManifestResourceStream(\"/VIEWS/NOTE.XAML\"))) System.AppDomain.CurrentDomain.SetData(\"xaml\", r.ReadToEnd()); }"));
            var view = new ScriptFile(package, new Uri("/Views/Note.xaml", UriKind.Relative), ScriptFileType.XAML);
            package.AddNewScript(view);
            view.Text = xaml;
            package.Save();

            Assert.True(PackageLoader.LoadPackage(Path.Combine(folder, "Hello.cpk")).Build(null));
            Assert.Equal(xaml, AppDomain.CurrentDomain.GetData("xaml"));
        }

        /// <summary>
        /// The engine hands these diagnostics to IWindowManagerService.ShowWarning, whose WPF
        /// signatures Mono cannot load; the compile and the message are checked here instead.
        /// </summary>
        [Fact]
        public void CompileErrorDiagnosticsNameTheError()
        {
            CreateSavedPackage(PackageSource.Replace("{ }", "{ undefinedName++; }"));
            InternalScriptPackage loaded = PackageLoader.LoadPackage(Path.Combine(folder, "Hello.cpk"));
            var engine = new PackageScriptEngine(null);

            var compilation = CSharpCompilation.Create("Hello.dll",
                loaded.ScriptFiles.Select(f => CSharpSyntaxTree.ParseText(f.Text)),
                engine.CreateCoreReferences(loaded).Concat(engine.CreateEmbeddedReferences(loaded)),
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            var result = compilation.Emit(new MemoryStream());

            Assert.False(result.Success);
            string message = DiagnosticsHelper.GetDiagnosticsMessage(result);
            Assert.Contains("error CS0103", message);
            Assert.Contains("undefinedName", message);
        }
    }
}
