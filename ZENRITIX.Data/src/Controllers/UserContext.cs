/*
 * Holds the logged-in user in one process-wide static property; Clear resets it to null.
 */
using ZENRITIX.Data.EF;
using Milabex.WPF.Localization;

namespace ZENRITIX.Data.Controllers
{
    public static class UserContext
    {
        public static User ActiveUser { get; set; }

        public static void Clear()
        {
            ActiveUser = null;
        }
    }
}
