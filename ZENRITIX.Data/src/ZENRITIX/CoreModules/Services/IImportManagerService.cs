/*
 * Imports data into an inspection's layout, either through a wizard or directly.
 */
using ZENRITIX.Data.EF;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.Services
{
    public interface IImportManagerService
    {
        void StartImportWizard(Inspection inspection, Layout layout);
        void ImportData(Inspection inspection, Layout layout);
    }
}
