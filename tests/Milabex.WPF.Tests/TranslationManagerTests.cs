using System.Globalization;
using Milabex.WPF.Localization;
using Xunit;

namespace Milabex.WPF.Tests
{
    public class TranslationManagerTests
    {
        [Fact]
        public void KeysAreTranslatedFromTheResourceSetsOfTheLoadedAssemblies()
        {
            // As the bootstrapper sets it up; this assembly embeds Milabex.WPF.Tests.Resources.language.
            TranslationManager.Instance.TranslationProvider = new ResxTranslationProvider();
            TranslationManager.Instance.CurrentLanguage = CultureInfo.GetCultureInfo("en-GB");
            var translator = TranslationManager.Instance;

            Assert.Equal("Edit property", translator.Translate("Milabex.WPF.Tests::Edit_property"));
            Assert.Equal("Edit property", translator.Translate("Edit_property"));
            // A key without text, or asked of another assembly's set, comes back as the key.
            Assert.Equal("Move Database", translator.Translate("Milabex.WPF.Tests::Move Database"));
            Assert.Equal("Edit_property", translator.Translate("ZENRITIX.CoreModules::Edit_property"));
            Assert.Equal("Import_failed", translator.Translate("Import_failed"));
        }
    }
}
