using System.Text.RegularExpressions;

namespace Milabex.Text
{
    /// <summary>Checks of text the user types.</summary>
    public static class Validate
    {
        private static readonly Regex EmailAddress = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        private static readonly Regex LicenseKey = new Regex(@"^[A-Z0-9]{4}(-[A-Z0-9]{4}){4}$", RegexOptions.IgnoreCase);

        public static bool AsEmailAddress(string text)
        {
            return text != null && EmailAddress.IsMatch(text.Trim());
        }

        /// <summary>A licence key in the form XXXX-XXXX-XXXX-XXXX-XXXX.</summary>
        public static bool AsLicenseKey(string text)
        {
            return text != null && LicenseKey.IsMatch(text.Trim());
        }
    }
}
