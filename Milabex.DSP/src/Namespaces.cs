// Namespaces of the DSP library that the project's files name only in using directives.
// A namespace reaches other assemblies only through a type, so each holds one internal marker.
namespace Milabex.DSP.Cache { internal static class NamespaceMarker { } }
namespace Milabex.DSP.Color { internal static class NamespaceMarker { } }
namespace Milabex.DSP.Dataset { internal static class NamespaceMarker { } }
