// The scene-graph namespace of the Direct2D framework: named by the layout's using directives only.
namespace Milabex.Graphics.Direct2D.SceneGraph { internal static class NamespaceMarker { } }
