/*
 * Two export destinations: the clipboard or a file.
 */
namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
    public enum ExportTarget { Clipboard, File }
}
