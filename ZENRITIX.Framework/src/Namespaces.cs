// Namespaces that 005 names only in using directives and that no referenced assembly declares.
namespace ZENRITIX.Core.MefServices
{
    internal static class FrameworkNamespaceMarker
    {
    }
}

namespace ZENRITIX.Core.Utility
{
    internal static class FrameworkNamespaceMarker
    {
    }
}
