// Stand-in for Actipro's shared WPF library: namespaces that the code names in `using` lines only.
namespace ActiproSoftware.Shared { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Windows.Data { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Windows.Serialization { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Windows.Shapes { internal static class NamespaceMarker { } }
