namespace Milabex.WPF.Core
{
    /// <summary>
    /// Where a tool window docks by default.
    /// </summary>
    public enum DockLocation
    {
        Left,
        Right,
        Top,
        Bottom,
        RightOf,
        Floating
    }
}
