/*
 * Contract for custom import options, which exposes only a parameterless Reset method.
 */
using ZENRITIX.CoreModules.Graphics.Rendering;
using ZENRITIX.Data.EF;
using ZENRITIX.Devices;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards
{
    public interface ICustomImportOptions
    {
        void Reset();
    }
}
