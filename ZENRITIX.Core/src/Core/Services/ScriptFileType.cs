/*
 * Lists script file kinds: C#, XAML, Reference and Unknown.
 */
namespace ZENRITIX.Core.Services
{
    public enum ScriptFileType
    {
        CSharp,
        XAML,
        Reference,
        Unknown
    }
}
