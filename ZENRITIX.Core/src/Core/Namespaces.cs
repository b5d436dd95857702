// Namespaces that the files name in `using` lines only; declaring them is all they need.
namespace ZENRITIX.Core.Graphics { internal static class NamespaceMarker { } }
namespace ZENRITIX.Core.Graphics.HLSL { internal static class NamespaceMarker { } }
namespace ZENRITIX.Core.HLSL { internal static class NamespaceMarker { } }
namespace ZENRITIX.Core.VolumeInspector { internal static class NamespaceMarker { } }
namespace ZENRITIX.Core.Extensions { internal static class NamespaceMarker { } }
