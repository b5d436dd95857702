/*
 * Two B-scan kinds, profile and amplitude, valued 1 and 2.
 */
namespace ZENRITIX.Data.Model
{
    public enum BScanType
    {
        Profile = 1,
        Amplitude = 2
    }
}
