using System.Globalization;

namespace Milabex.WPF.Localization
{
    /// <summary>
    /// Looks up the text of a key in a language.
    /// </summary>
    public interface ITranslationProvider
    {
        /// <summary>
        /// Returns the text of the key, or null when the provider has none.
        /// </summary>
        string Translate(string key, CultureInfo culture);
    }
}
