// Stand-in for Actipro's theme manager and theme catalogs (shared WPF library): it keeps the registered
// catalogs and the current theme name; the plain controls of these stand-ins draw with the system theme.
using System;
using System.Collections.Generic;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/shared", "ActiproSoftware.Windows")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/themes", "ActiproSoftware.Windows.Themes")]

namespace ActiproSoftware.Windows.Themes
{
    public enum ThemeName
    {
        ShinyBlue,
        MetroLight,
        MetroDark
    }

    /// <summary>A set of theme resources registered under a name.</summary>
    public class ThemeCatalog
    {
    }

    /// <summary>The Metro themes' catalog.</summary>
    public class ThemesMetroThemeCatalog : ThemeCatalog
    {
        public static void Register()
        {
            ThemeManager.RegisterThemeCatalog(typeof(ThemesMetroThemeCatalog).FullName, new ThemesMetroThemeCatalog());
        }
    }

    public static class ThemeManager
    {
        private static readonly Dictionary<string, ThemeCatalog> catalogs = new Dictionary<string, ThemeCatalog>();

        public static string CurrentTheme { get; set; }

        public static bool AreNativeThemesEnabled { get; set; }

        public static void RegisterThemeCatalog(string name, ThemeCatalog catalog)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            catalogs[name] = catalog ?? throw new ArgumentNullException(nameof(catalog));
        }
    }
}
