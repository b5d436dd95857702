/*
 * Declares the shell's window operations and the result type of its information prompt. These
 * cover dialogs and wizards; adding, activating, docking and closing documents and tools;
 * warnings, exceptions, information and confirmations; a wait message with progress and output
 * text; and the main menu, status bar and toolbars.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using ZENRITIX.Core.ViewModels;
using Milabex.WPF.XAML;

namespace ZENRITIX.Core.Services
{
    /// <summary>
    /// Ok is 0 and DoNotShowAgain is 1; Yes shares that value, so the two compare equal and
    /// ToString may return either name.
    /// </summary>
    public enum ShowInfoResult
    {
        Ok,
        DoNotShowAgain,
        // Callers test Yes for "do not show again".
        Yes = DoNotShowAgain
    }

    public interface IWindowManagerService
    {
        string WindowTitle { get; set; }

        BitmapImage WindowIcon { get; set; }

        /// <summary>
        /// Starts up the WPF application and shows the shell window
        /// </summary>
        void LaunchShell();

        ToolItemViewModel FindTool<T>();

        /// <summary>
        /// Dialog and wizard results are nullable booleans, and CloseDialog's result defaults to
        /// null.
        /// </summary>
        bool? ShowDialog(string dialogTitle, string iconUriPath, DialogViewModel dialogViewModel);

        void CloseDialog(bool? dialogResult = null);

        bool? ShowWizard(string dialogTitle, string iconUriPath, DialogViewModel wizardViewModel);

        List<DocumentItemViewModel> ActiveDocuments { get; }

        void AddDocument(DocumentItemViewModel documentItemViewModel);

        void ActivateDocument(DocumentItemViewModel documentItemViewModel);

        void CloseDocument(DocumentItemViewModel documentItemViewModel);

        void RegisterTool(ToolItemViewModel toolItemViewModel, bool openAsFloating);

        void AddTool(ToolItemViewModel toolItemViewModel, bool registerInViewMenu);

        void AddFloatingTool(ToolItemViewModel toolItemViewModel);

        void ActivateTool(ToolItemViewModel toolItemViewModel, bool floating = false);

        void CloseTool(ToolItemViewModel toolItemViewModel);

        bool IsToolActive(ToolItemViewModel toolItemViewModel);

        void ShowWarning(string warningMessage);

        /// <summary>
        /// The two ShowException overloads differ only by the title, and both default verbose to
        /// true.
        /// </summary>
        void ShowException(string title, Exception ex, bool verbose = true);

        void ShowInfo(string infoMessage);

        /// <summary>
        /// This overload returns the chosen ShowInfoResult, with enableDoNotShow defaulting to
        /// false; the single-argument overload returns nothing.
        /// </summary>
        ShowInfoResult ShowInfo(string informationTitle, string informationMessage, bool enableDoNotShow = false);

        bool Confirm(string confirmMessage);

        void ShowException(Exception ex, bool verbose = true);

        IList<MenuItemEx> MainMenu { get; }

        /// <summary>
        /// The wait message is further driven by the calls below: text, progress value, completion,
        /// an output log whose line write has an overwrite flag, and enabling close.
        /// </summary>
        void ShowWaitMessage(string message, bool closeVisible, bool progressMessagesVisible, bool isIndeterminate);

        void HideWaitMessage();

        void SetWaitMessage(string message);

        void SetWaitProgress(double value);

        void SetWaitComplete();

        void ClearWaitOutput();

        void WaitOutputWrite(string message);

        void WaitOutputWriteln(string message, bool overwrite = false);

        void WaitMessageEnableClose(bool enableClose);

        void SetStatusBar(StatusBarViewModel statusBarViewModel);

        void SetToolbars(FrameworkElement toolbarContainer);

        void ClearToolbars();

        void DockTool(DocumentItemViewModel documentItemViewModel, ToolItemViewModel toolItemViewModel);
    }
}
