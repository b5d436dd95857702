using Milabex.Devices.Windows;
using System.Windows;

namespace ZENRITIX.CoreModules.Services.ImportManager
{
    #region ---===| Possible License Expiration Types |===---

    /// <summary>
    /// Defines possible license expiration types
    /// </summary>
    public enum LicenseExpirationType
    {
        /// <summary>
        /// Unknown Expiration type
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// License does not expire
        /// </summary>
        Unlimited = 1,

        /// <summary>
        /// License will expire when the maintenance duration ends
        /// </summary>
        Maintenance = 2,

        /// <summary>
        /// License will expire on a given date
        /// </summary>
        Date = 3
    }
    #endregion
}
