/*
 * Service whose only member asks for a tutorial refresh.
 */
namespace ZENRITIX.CoreModules.Services
{
    public interface IHelpTutorialService
    {
        void Refresh();
    }
}
