/*
 * Declares an empty reporting class with no members.
 */
namespace ZENRITIX.CoreModules.Reporting
{
    public class LocationSort
    {
    }
}
