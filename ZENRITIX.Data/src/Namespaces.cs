// Namespaces that this assembly's files name only in using directives. A namespace reaches other assemblies only
// through a type, so each holds one internal marker.
namespace ZENRITIX.Core.Media.Imaging { internal static class NamespaceMarker { } }
namespace ZENRITIX.Helpers { internal static class NamespaceMarker { } }
