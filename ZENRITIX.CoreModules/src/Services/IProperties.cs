/*
 * An object whose shown properties can be refreshed on request.
 */
namespace ZENRITIX.CoreModules.Services
{
    public interface IProperties
    {
        void Refresh();
    }
}
