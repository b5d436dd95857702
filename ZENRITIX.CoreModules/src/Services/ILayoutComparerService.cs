/*
 * Service that hosts the layout comparer tool window; callers reach it through the service manager only.
 */
namespace ZENRITIX.CoreModules.Services
{
    public interface ILayoutComparerService
    {
    }
}
