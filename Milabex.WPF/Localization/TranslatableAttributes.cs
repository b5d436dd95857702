using System;
using System.ComponentModel;

namespace Milabex.WPF.Localization
{
    /// <summary>
    /// A display name given as a translation key ("Assembly::Key").
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event)]
    public class TranslatableDisplayName : DisplayNameAttribute
    {
        public TranslatableDisplayName(string key) : base(key)
        {
        }

        public override string DisplayName
        {
            get { return TranslationManager.Instance.Translate(DisplayNameValue); }
        }
    }

    /// <summary>
    /// A category given as a translation key ("Assembly::Key").
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class TranslatableCategoryAttribute : CategoryAttribute
    {
        public TranslatableCategoryAttribute(string key) : base(key)
        {
        }

        protected override string GetLocalizedString(string value)
        {
            return TranslationManager.Instance.Translate(value);
        }
    }

    /// <summary>
    /// A description given as a translation key ("Assembly::Key").
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class TranslatableDescription : DescriptionAttribute
    {
        public TranslatableDescription(string key) : base(key)
        {
        }

        public override string Description
        {
            get { return TranslationManager.Instance.Translate(DescriptionValue); }
        }
    }
}
