using System.Globalization;

namespace Milabex.WPF.Localization
{
    /// <summary>
    /// The application's translator: hands keys to the translation provider in the current language.
    /// A key is "Key" (searched in every resource set) or "Assembly::Key" (searched in that assembly's set).
    /// </summary>
    public class TranslationManager
    {
        private static readonly TranslationManager instance = new TranslationManager();

        public static TranslationManager Instance
        {
            get { return instance; }
        }

        public ITranslationProvider TranslationProvider { get; set; }

        public CultureInfo CurrentLanguage { get; set; }

        /// <summary>
        /// Returns the text of the key in the current language; a key without text comes back as it is
        /// (without its "Assembly::" part).
        /// </summary>
        public string Translate(string key)
        {
            if (string.IsNullOrEmpty(key))
                return key;

            var provider = TranslationProvider;
            string text = provider == null ? null : provider.Translate(key, CurrentLanguage ?? CultureInfo.CurrentUICulture);
            if (text != null)
                return text;

            int separator = key.IndexOf(ResxTranslationProvider.AssemblySeparator);
            return separator < 0 ? key : key.Substring(separator + ResxTranslationProvider.AssemblySeparator.Length);
        }
    }
}
