/*
 * Holds the text edited in a notes dialog: DoApply marks the dialog accepted and closes it, and
 * the caller then reads Notes, while the constructor calls the inherited BindCommands.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using Milabex.WPF.Core;
using Milabex.WPF.Services;
using System.Windows.Input;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    public class NoteEditorDialogViewModel : DialogViewModel
    {
        private string notes;

        public string Notes
        {
            get { return notes; }
            set { Set(() => Notes, ref notes, value); }
        }

        public ICommand ApplyCommand { get; set; }

        public void DoApply(object parameter)
        {
            DialogResult = true;
            CloseDialog();
        }

        public NoteEditorDialogViewModel()
        {
            BindCommands();
        }
    }
}
