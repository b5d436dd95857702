// Stand-in for Actipro's C# syntax language (.NET languages add-on): a language holding a project assembly.
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Languages.DotNet.Reflection.Implementation;

namespace ActiproSoftware.Text.Languages.CSharp.Implementation
{
    public class CSharpSyntaxLanguage : SyntaxLanguage
    {
        public CSharpSyntaxLanguage()
        {
            RegisterService(new ProjectAssembly());
        }
    }
}

namespace ActiproSoftware.Text.Languages.CSharp
{
    // Named by a `using` line only.
    internal static class NamespaceMarker { }
}
