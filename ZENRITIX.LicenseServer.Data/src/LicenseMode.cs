/*
 * Names the licence modes: none, service plan and full, and the modes ZENRITIX Reporting sets
 * from a licence: time limited, standard and professional.
 */
namespace ZENRITIX.LicenseServer.Data
{
    public enum LicenseMode
    {
        None,
        ServicePlan,
        Full,
        TimeLimited,
        Standard,
        Professional
    }
}
