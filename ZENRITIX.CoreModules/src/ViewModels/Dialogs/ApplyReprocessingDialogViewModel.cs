/*
 * Offers three scopes for applying reprocessing (this scan, all scans in the data group, or
 * data-group scans in the selection) and holds the chosen one, which starts as the first scope.
 */
using ZENRITIX.CoreModules.Reanalysis;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Data.Model;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    /// <summary>
    /// View model for dialog for applying reprocessing.
    /// </summary>
    public class ApplyReprocessingDialogViewModel : DialogViewModel
    {
        /// <summary>
        /// The options are built per instance, and SelectedReanalysisOption holds one of these same
        /// objects.
        /// </summary>
        public ReanalysisOption[] ApplyReanalysisOptions { get; } = new ReanalysisOption[] {
            new ReanalysisOption() { ReanalysisOptionType = ReanalysisOptionType.JustThisScan, Name = "Just this scan"},
            new ReanalysisOption() { ReanalysisOptionType = ReanalysisOptionType.AllScansInGroup, Name = "All scans in data group"},
            new ReanalysisOption() { ReanalysisOptionType = ReanalysisOptionType.GroupScansInSelection, Name = "All data group scans in selection"},
        };

        private ReanalysisOption selectedReanalysisOption;

        public ReanalysisOption SelectedReanalysisOption
        {
            get
            {
                return selectedReanalysisOption;
            }
            set
            {
                Set(() => SelectedReanalysisOption, ref selectedReanalysisOption, value);
            }
        }

        public ApplyReprocessingDialogViewModel()
        {
            // Without this default the selection would start as null; index 0 is the JustThisScan
            // option.
            SelectedReanalysisOption = ApplyReanalysisOptions[0];
        }
    }
}
