/*
 * Base view model for dialogs: DialogResult is a notifying property, closing asks
 * IWindowManagerService to close the dialog with that result, and confirming sets it to true
 * before closing. CloseDialogCommand and OkDialogCommand are plain settable properties that stay
 * null until something assigns them.
 */
using ZENRITIX.Core.Services;
using Milabex.WPF.Commands;
using Milabex.WPF.Core;
using Milabex.WPF.Services;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace ZENRITIX.Core.ViewModels
{
    /// <summary>
    /// This is the base class for the view model classes. This class inherits from ViewModelBase and provides 
    /// properties and methods so that the view model can properly interact with the host window. Note that
    /// ViewModelBase and therefore this class implements INotifyPropertyChanged to support property change notification.
    /// </summary>
    public class DialogViewModel : ViewModelBase
    {
        public BitmapImage DialogIcon { get; set; }

        public bool? DialogResult
        {
            get { return _dialogResult; }
            set { Set(() => DialogResult, ref _dialogResult, value); }
        }
        /// <summary>
        /// Starts false, so a dialog closed without confirming reports false rather than null.
        /// </summary>
        private bool? _dialogResult = false;

        /// <summary>
        /// Constructor for the class.
        /// </summary>
        public DialogViewModel()
        {
        }

        /// <summary>
        /// Command to close a dialog.
        /// </summary>
        public ICommand CloseDialogCommand { get; set; }

        /// <summary>
        /// OnClose method triggered when close command is generated.
        /// </summary>
        public void DoCloseDialog(object parameter)
        {
            // The service is looked up on every close and the parameter is ignored.
            ServiceManager.GetService<IWindowManagerService>().CloseDialog((bool?)DialogResult);
        }

        public void CloseDialog()
        {
            // Lets code close the dialog through the same path as the command handler.
            DoCloseDialog(null);
        }

        /// <summary>
        /// Command to confirm and close a dialog.
        /// </summary>
        public ICommand OkDialogCommand { get; set; }

        /// <summary>
        /// Sets the dialog result to true and closes the dialog.
        /// </summary>
        public void DoOkDialog(object parameter)
        {
            // Set before closing so the window manager receives true.
            DialogResult = true;
            DoCloseDialog(null);
        }
    }
}
