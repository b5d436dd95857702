// Namespaces of the framework that the project's files name only in using directives.
// A namespace reaches other assemblies only through a type, so each holds one internal marker.
namespace Milabex.WPF.Attributes { internal static class NamespaceMarker { } }
namespace Milabex.WPF.Commands { internal static class NamespaceMarker { } }
namespace Milabex.WPF.Common { internal static class NamespaceMarker { } }
namespace Milabex.WPF.Controls.Graphics.Dataset { internal static class NamespaceMarker { } }
namespace Milabex.WPF.Controls.RenderControl { internal static class NamespaceMarker { } }
namespace Milabex.WPF.Core.Helpers.Commands { internal static class NamespaceMarker { } }
namespace Milabex.WPF.Core.Logging.Performance { internal static class NamespaceMarker { } }
namespace Milabex.WPF.Core.Services { internal static class NamespaceMarker { } }
namespace Milabex.WPF.DataBinding { internal static class NamespaceMarker { } }
namespace Milabex.WPF.Dialogs { internal static class NamespaceMarker { } }
namespace Milabex.WPF.Events { internal static class NamespaceMarker { } }
namespace Milabex.WPF.Graphics.ViewModels { internal static class NamespaceMarker { } }
namespace Milabex.WPF.IO { internal static class NamespaceMarker { } }
namespace Milabex.WPF.Layout { internal static class NamespaceMarker { } }
namespace Milabex.WPF.Local { internal static class NamespaceMarker { } }
namespace Milabex.WPF.Math.Geometry { internal static class NamespaceMarker { } }
namespace Milabex.WPF.Messages { internal static class NamespaceMarker { } }
namespace Milabex.WPF.Messaging { internal static class NamespaceMarker { } }
namespace Milabex.WPF.Mvvm { internal static class NamespaceMarker { } }
namespace Milabex.WPF.Services.Items { internal static class NamespaceMarker { } }
namespace Milabex.WPF.Theming { internal static class NamespaceMarker { } }
namespace Milabex.WPF.UI { internal static class NamespaceMarker { } }
namespace Milabex.WPF.VectorDrawing.UndoRedo { internal static class NamespaceMarker { } }
namespace Milabex.WPF.ViewModels { internal static class NamespaceMarker { } }
namespace Milabex.Wpf.Presentation.Renderers { internal static class NamespaceMarker { } }
namespace Milabex.Controls.Devices.XCeed.UI { internal static class NamespaceMarker { } }
