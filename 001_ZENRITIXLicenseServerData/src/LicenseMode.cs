/*
 * Names three licence modes: none, service plan and full.
 */
namespace ZENRITIX.LicenseServer.Data
{
    public enum LicenseMode
    {
        None,
        ServicePlan,
        Full
    }
}
