/*
 * Service that hosts the prefab picker tool window; callers reach it through the service manager only.
 */
namespace ZENRITIX.CoreModules.Services
{
    public interface IPrefabPickerService
    {
    }
}
