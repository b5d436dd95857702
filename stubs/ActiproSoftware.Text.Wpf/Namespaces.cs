// Stand-in for Actipro's text library: namespaces that the code names in `using` lines only.
namespace ActiproSoftware.Text.Lexing { internal static class NamespaceMarker { } }
namespace ActiproSoftware.Text.Utility { internal static class NamespaceMarker { } }
