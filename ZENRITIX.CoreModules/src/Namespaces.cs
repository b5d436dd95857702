// Namespaces that files name in a using directive but that hold no type of their own in this assembly.
namespace ZENRITIX.CoreModules.BLL
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Commands
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Ctrls
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Graphics.DXF
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Graphics.Layouts
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Graphics.Loaders
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Graphics.Measurements
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Graphics.Overlays
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Graphics.Renderers
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Graphics.Renderers.SharpDX
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Graphics.Renderers.Tools
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Graphics.Scans.Items
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Graphics.Shapes.Canvas
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Graphics.Shapes.Handles
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Helpers
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Infrastructure
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Localization
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.ManualInspection
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Messages
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Rendering
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Services.Attributes
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Services.ExportManager
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Services.Logbook
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Utilities
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.EventManagement
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Maths
{
    internal static class NamespaceMarker { }
}

namespace ZENRITIX.CoreModules.Services.ImportExport
{
    internal static class NamespaceMarker { }
}

// Namespaces of other parts and of the framework that files here name only in using directives.
namespace ZENRITIX.Core.Context { internal static class NamespaceMarker { } }
namespace ZENRITIX.Core.Data { internal static class NamespaceMarker { } }
namespace ZENRITIX.Core.Dialogs { internal static class NamespaceMarker { } }
namespace ZENRITIX.Core.Models { internal static class NamespaceMarker { } }
namespace ZENRITIX.Core.Utils { internal static class NamespaceMarker { } }
namespace ZENRITIX.Core.ViewModels.Area3DViewer { internal static class NamespaceMarker { } }
namespace ZENRITIX.Data.Esent { internal static class NamespaceMarker { } }
namespace ZENRITIX.Data.Helpers { internal static class NamespaceMarker { } }
namespace ZENRITIX.Data.IO { internal static class NamespaceMarker { } }
namespace ZENRITIX.Data.PropertyDescriptors { internal static class NamespaceMarker { } }
namespace ZENRITIX.Data.Model.Colors { internal static class NamespaceMarker { } }
namespace ZENRITIX.Data.Model.Scan.Rendering { internal static class NamespaceMarker { } }
namespace ZENRITIX.Devices { internal static class NamespaceMarker { } }
namespace ZENRITIX.Modules { internal static class NamespaceMarker { } }
namespace ZENRITIX.VectorMath { internal static class NamespaceMarker { } }
namespace ZENRITIX.Framework.Scripting.Facades { internal static class NamespaceMarker { } }
namespace ZENRITIX.Framework.Reporting { internal static class NamespaceMarker { } }
namespace ZENRITIX.Framework.Serialization { internal static class NamespaceMarker { } }
namespace ZENRITIX.Framework.Services { internal static class NamespaceMarker { } }
namespace ZENRITIX.Framework.Math { internal static class NamespaceMarker { } }
namespace ZENRITIX.Framework.Graphics.Surfaces { internal static class NamespaceMarker { } }
namespace Milabex.IO.Delphi { internal static class NamespaceMarker { } }
namespace Milabex.IO.THS { internal static class NamespaceMarker { } }
namespace Milabex.Graphics.Direct3D { internal static class NamespaceMarker { } }
namespace Milabex.Graphics.Direct2D.DirectWrite { internal static class NamespaceMarker { } }
namespace ZENRITIX.CoreModules.Controls.LayoutView { internal static class NamespaceMarker { } }
namespace ZENRITIX.CoreModules.Controls.LayoutView.LayoutManager { internal static class NamespaceMarker { } }
namespace ZENRITIX.CoreModules.Controls.Tools.DXFLibrary { internal static class NamespaceMarker { } }
namespace ZENRITIX.Framework.Lib { internal static class NamespaceMarker { } }
