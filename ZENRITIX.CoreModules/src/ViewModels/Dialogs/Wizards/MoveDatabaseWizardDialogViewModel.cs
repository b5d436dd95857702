/*
 * Dialog view model for moving the database; it only supplies a window title, translated from the
 * "Move_database" key when constructed.
 */
using ZENRITIX.Core.ViewModels;
using Milabex.WPF.Localization;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards
{
	public class MoveDatabaseWizardDialogViewModel : DialogViewModel
	{
		public string WindowTitle { get; private set; }
		public MoveDatabaseWizardDialogViewModel()
		{
			WindowTitle = TranslationManager.Instance.Translate("Move_database");
		}
	}
}
