using System.Windows.Input;
using ZENRITIX.Core.Scripting;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Framework.Scripting;

namespace ZENRITIX.Framework
{
    /// <summary>
    /// Enables other objects to access some aspects of the ZENRITIX Operator Shell
    /// </summary>
    public interface IApplicationHost
    {
        /// <summary>
        /// Shows a busy cursor and displays the provided messages in a non-modal window
        /// </summary>
        /// <param name="message"></param>
        void ShowMessage(string message);

        /// <summary>
        /// Shows a tool view
        /// </summary>
        /// <param name="toolItemViewModel">The <see cref="ToolItemViewModel"/> to show</param>
        /// <param name="floating">Whether the tool should be docked or floating</param>
        void ShowTool(ToolItemViewModel toolItemViewModel, bool floating = false);

        /// <summary>
        /// Shows a document view
        /// </summary>
        /// <param name="documentItemViewModel">The <see cref="DocumentItemViewModel"/> to show</param>
        void ShowDocument(DocumentItemViewModel documentItemViewModel);

        /// <summary>
        /// Gets a <see cref="ScriptEventBase"/> instance from the service locator
        /// CAUTION: Only classes which have been registered with the service locator can be resolved
        /// </summary>
        /// <typeparam name="T">The type to resolve</typeparam>
        /// <returns>A instance of the resolved type</returns>
        T GetEvent<T>() where T : ScriptEventBase, new();

        /// <summary>
        /// Shows a Windows.Forms based progress dialog box
        /// </summary>
        /// <param name="title">The title of the dialog box</param>
        void ShowProgressDialog(string title);

        /// <summary>
        /// Writes a message in the progress dialog box
        /// </summary>
        /// <param name="message">The message to write</param>
        void WriteProgressMessage(string message);

        /// <summary>
        /// Sets the progress value of the progress bar in the progress dialog
        /// </summary>
        /// <param name="progress">The value to set to the progress bar</param>
        void SetProgress(double progress);

        void SetCursor(Cursor cursor);

        void RegisterExtension<T>(ScriptExtension<T> extension) where T : IExtensible;

        T GetItem<T>(string path) where T : IFrameworkItem;

        IConsole Output { get; }
    }
}
