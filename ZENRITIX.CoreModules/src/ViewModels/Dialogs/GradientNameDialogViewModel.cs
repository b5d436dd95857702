/*
 * Backs a dialog that asks for a gradient name: GradientName is bound to the input, and DoOk
 * either accepts it by setting DialogResult to true and closing the dialog, or keeps the dialog
 * open.
 */
using ZENRITIX.Core.ViewModels;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using System.Windows.Input;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    public class GradientNameDialogViewModel : DialogViewModel
    {
        private string gradientName;

        public GradientNameDialogViewModel()
        {

        }

        public string GradientName
        {
            get { return gradientName; }
            set { Set(() => GradientName, ref gradientName, value); }
        }

        public ICommand OkCommand { get; private set; }

        private void DoOk(object param)
        {
            // Blank or whitespace-only names show a warning and return without closing.
            if (string.IsNullOrWhiteSpace(GradientName))
            {
                Milabex.WPF.Services.ServiceManager.GetService<ZENRITIX.Core.Services.IWindowManagerService>().ShowWarning("No name entered");
                return;
            }
            DialogResult = true;
            CloseDialog();
        }
    }
}
