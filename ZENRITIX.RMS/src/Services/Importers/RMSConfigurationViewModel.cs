/*
 * Holds the two RMS import choices for the import wizard page: whether to import A-scan data and
 * whether to keep the file-derived scan name. RMSImportService.ImportFiles casts its custom
 * options to this type and copies both values before importing.
 */
using Milabex.WPF.Core;
using ZENRITIX.CoreModules.Services.Importers;
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using System.Runtime.CompilerServices;
using Milabex.WPF.Services;
using ZENRITIX.CoreModules.Services;

namespace ZENRITIX.RMS.Services.Importers
{
    public class RMSConfigurationViewModel : ViewModelBase, ICustomImportOptions
    {
        ImportDataWizardDialogViewModel importDataWizardDialogViewModel;
        private bool importAScan = true;
        public bool useFilenameAsScanName;

        public RMSConfigurationViewModel(ImportDataWizardDialogViewModel importDataWizardDialogViewModel)
        {
            this.importDataWizardDialogViewModel = importDataWizardDialogViewModel;
            // Marks the wizard step complete straight away, so the wizard can go on even if
            // neither default is changed.
            this.importDataWizardDialogViewModel.ImporterConfigurationComplete = true;
        }

        public bool ImportAScan
        {
            get { return importAScan; }
            set { Set(() => ImportAScan, ref importAScan, value); }
        }

        public bool UseFilenameAsScanName
        {
            get { return useFilenameAsScanName; }
            set { Set(() => UseFilenameAsScanName, ref useFilenameAsScanName, value); }
        }

        /// <summary>
        /// Restores the defaults: A-scan import on, and the scan name from the details file allowed
        /// to replace the file-derived name.
        /// </summary>
        public void Reset()
        {
            ImportAScan = true;
            UseFilenameAsScanName = false;
        }
    }
}
