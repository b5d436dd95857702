using ActiproSoftware.Windows.Controls.Docking;
using Milabex.WPF.Core;

namespace ZENRITIX.Core.WPF
{
    /// <summary>
    /// Maps a tool's <see cref="DockLocation"/> to the dock site's side. RightOf docks on the right;
    /// Floating has no side (the caller floats the window instead).
    /// </summary>
    public static class DockConverter
    {
        public static Direction ConvertFromDockLocation(DockLocation dockLocation)
        {
            switch (dockLocation)
            {
                case DockLocation.Left:
                    return Direction.Left;
                case DockLocation.Top:
                    return Direction.Top;
                case DockLocation.Bottom:
                    return Direction.Bottom;
                case DockLocation.Right:
                case DockLocation.RightOf:
                    return Direction.Right;
                default:
                    return Direction.None;
            }
        }
    }
}
