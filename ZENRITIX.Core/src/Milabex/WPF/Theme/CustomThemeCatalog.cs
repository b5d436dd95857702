using ActiproSoftware.Windows.Themes;

namespace Milabex.WPF.Theme
{
    /// <summary>
    /// The shell's own theme catalog, registered beside the Metro catalog; it adds no resources of
    /// its own, so the current theme's look applies.
    /// </summary>
    public class CustomThemeCatalog : ThemeCatalog
    {
    }
}
