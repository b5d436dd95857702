/*
 * Direction of a licence state change: a valid licence gained or lost.
 */
namespace ZENRITIX.CoreModules.Events
{
    public enum LicenseChange
    {
        /// <summary>
        /// Desribes a license change from invalid to a valid license
        /// </summary>
        Aquired,

        /// <summary>
        /// Desribes a license change from a valid to an invalid license
        /// </summary>
        Released,
    }
}
