// Namespaces of the framework that the project's files name only in using directives.
// A namespace reaches other assemblies only through a type, so each holds one internal marker.
namespace Milabex.Core.Application { internal static class NamespaceMarker { } }
namespace Milabex.Core.Commands { internal static class NamespaceMarker { } }
namespace Milabex.Core.Common { internal static class NamespaceMarker { } }
namespace Milabex.Core.Extensions { internal static class NamespaceMarker { } }
namespace Milabex.Core.Graphics.OpenGL { internal static class NamespaceMarker { } }
namespace Milabex.Core.IdentityStore { internal static class NamespaceMarker { } }
namespace Milabex.Core.IO { internal static class NamespaceMarker { } }
namespace Milabex.Core.Logging { internal static class NamespaceMarker { } }
namespace Milabex.Core.Serialization { internal static class NamespaceMarker { } }
namespace Milabex.Core.Util { internal static class NamespaceMarker { } }
namespace Milabex.Core.Xml { internal static class NamespaceMarker { } }
namespace Milabex.Hardware.UltrasonicFlaw.Algorithms { internal static class NamespaceMarker { } }
namespace Milabex.Input { internal static class NamespaceMarker { } }
namespace Milabex.IO { internal static class NamespaceMarker { } }
namespace Milabex.IO.SLP { internal static class NamespaceMarker { } }
namespace Milabex.PDMS { internal static class NamespaceMarker { } }
