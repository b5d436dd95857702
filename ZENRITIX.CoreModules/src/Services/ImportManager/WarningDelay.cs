/*
 * Stages of licence warnings, from none through first and final warning to expired or not valid.
 */
using System.Windows;

namespace ZENRITIX.CoreModules.Services.ImportManager
{
    #region ---=== | Warning Delays |===---

    public enum WarningDelay
    {
        NoWarning = 0,

        FirstWarning = 1,

        FinalWarning = 2,

        Expired = 3,

        NotValid = 4
    }

    #endregion
}
